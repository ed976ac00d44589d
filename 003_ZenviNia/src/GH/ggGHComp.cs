using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using ZenviNia.Structure;

namespace ZenviNia.GH
{
    /// <summary>
    /// Base of the plug-in's components: mExistData keeps the ids of the model objects the last
    /// solve made, which each component's ClearData hands back to the model.
    /// </summary>
    public abstract class ggGHComp : GH_Component
    {
        protected List<int> mExistData = new List<int>();

        protected ggGHComp(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        /// <summary>
        /// The active document works in inches or feet.
        /// </summary>
        protected bool isActiveRhinoImperial()
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            return doc != null && (doc.ModelUnitSystem == UnitSystem.Inches || doc.ModelUnitSystem == UnitSystem.Feet);
        }
    }

    /// <summary>
    /// Base of the components that make structural elements.
    /// </summary>
    public abstract class ggGHCompStructureElement : ggGHComp
    {
        protected ggGHCompStructureElement(string name, string nickname, string description)
            : base(name, nickname, description, Properties.Resources.Category, Properties.Resources.SubCategory)
        {
        }
    }

    /// <summary>
    /// Base of the components that make attributes (releases, restraints, supports) for others.
    /// </summary>
    public abstract class ggGHCompStructureAttributes : ggGHComp
    {
        protected ggGHCompStructureAttributes(string name, string nickname, string description)
            : base(name, nickname, description, Properties.Resources.Category, Properties.Resources.SubCategory)
        {
        }

        public override bool IsBakeCapable { get { return false; } }
    }

    /// <summary>
    /// Kinds of component the event handler stages in their own solution passes.
    /// </summary>
    public interface ggGHDecomposeComponent
    {
    }

    public interface ggGHImportModel
    {
    }

    public interface ggGHFirstSolve
    {
    }

    public interface ggGHStaged
    {
    }

    public interface ggGHSolveBase
    {
        bool isEnabled();
    }

    public static class ggGHSettingsDocObject
    {
        /// <summary>
        /// Reads the plug-in's saved settings back when a document opens.
        /// </summary>
        public static void FinishOpeningDoc(GH_Document doc)
        {
            ggAssembly.mOptions.Load(GGRhino.MelmeBexOptions.SettingsPath);
        }
    }

    public static class GH_GGBakeStructure
    {
        internal static StructureAnalysisModel.BakeOptions mBake;
    }

    public static class ggGHBasic
    {
        /// <summary>
        /// The enumeration's values as text for a description: " [0:A, 1:B]".
        /// </summary>
        public static string createEnumValueList(string[] names)
        {
            return " [" + string.Join(", ", names.Select((n, i) => i.ToString() + ":" + n)) + "]";
        }

        /// <summary>
        /// Makes an integer input offer the enumeration's values by name.
        /// </summary>
        public static void createEnumInput(Param_Integer param, string[] names)
        {
            if (param == null)
                return;
            for (int i = 0; i < names.Length; i++)
                param.AddNamedValue(names[i], i);
        }
    }
}
