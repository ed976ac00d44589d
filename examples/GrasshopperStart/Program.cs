/*
 * Builds and solves a small Grasshopper definition without a user interface, then prints what each
 * component produced. A headless Rhino document is created first. The plug-in's concrete component
 * classes are then listed by reflection. Six components and their single-value input parameters
 * are added to one GH_Document and wired by input and output index. NewSolution runs the graph, so
 * each output's data and each runtime message can be written to the console.
 */
using System;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using ZenviNia.GH.Structure;

namespace ZenviNia.Examples
{
    /// <summary>
    /// Grasshopper's part: the plug-in's components loaded, a small definition built (points to
    /// a beam and its nodes, a restraint, a support, a load case and a node load), solved, and
    /// each output printed.
    /// </summary>
    internal static class GrasshopperStart
    {
        /// <summary>
        /// Adds a free-standing input parameter that holds one persistent value to the document and
        /// returns it, so a component input can take it as a source. G is the goo type the
        /// parameter stores, as with Param_Integer and GH_Integer.
        /// </summary>
        private static T Input<T, G>(GH_Document doc, G value) where T : GH_PersistentParam<G>, new() where G : class, IGH_Goo
        {
            T p = new T();
            p.SetPersistentData(value);
            doc.AddObject(p, false);
            return p;
        }

        private static void Main()
        {
            RhinoDoc.CreateHeadless(null);
            // A scripted run has nobody to close the licence message box.
            ggGHUtil.LicenseSuppression = true;
            // Only non-abstract GH_Component subclasses count, and only those in the assembly that
            // holds ggGHUtil.
            Type[] kinds = typeof(ggGHUtil).Assembly.GetTypes().Where(t => typeof(GH_Component).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
            Console.WriteLine("Components: " + kinds.Length + " (" + string.Join(", ", kinds.Select(t => t.Name)) + ")");

            GH_Document doc = new GH_Document();
            Instances.DocumentServer.AddDocument(doc);
            ggMidasCreateBeam beam = new ggMidasCreateBeam();
            ggMidasDecomposeBeam parts = new ggMidasDecomposeBeam();
            ggNodeRestraint restraint = new ggNodeRestraint();
            ggNodeSupport support = new ggNodeSupport();
            ggLoadCase loadCase = new ggLoadCase();
            ggLoadNode nodeLoad = new ggLoadNode();
            foreach (GH_Component c in new GH_Component[] { beam, parts, restraint, support, loadCase, nodeLoad })
                doc.AddObject(c, false);

            // Inputs are matched by position, so changing the order of a component's inputs
            // changes what each value feeds. Here the beam gets the integer 1 and two points 5000
            // apart along X.
            beam.Params.Input[0].AddSource(Input<Param_Integer, GH_Integer>(doc, new GH_Integer(1)));
            beam.Params.Input[1].AddSource(Input<Param_Point, GH_Point>(doc, new GH_Point(new Point3d(0, 0, 0))));
            beam.Params.Input[2].AddSource(Input<Param_Point, GH_Point>(doc, new GH_Point(new Point3d(5000, 0, 0))));
            // The beam's first output feeds the decomposer, whose third output later becomes the
            // node load's first input.
            parts.Params.Input[0].AddSource(beam.Params.Output[0]);
            restraint.Params.Input[0].AddSource(Input<Param_String, GH_String>(doc, new GH_String("Pinned")));
            restraint.Params.Input[1].AddSource(Input<Param_Boolean, GH_Boolean>(doc, new GH_Boolean(true)));
            support.Params.Input[0].AddSource(Input<Param_String, GH_String>(doc, new GH_String("Spring")));
            // Besides the type text, only the support's tenth input gets a source here.
            support.Params.Input[9].AddSource(Input<Param_Number, GH_Number>(doc, new GH_Number(25000)));
            loadCase.Params.Input[0].AddSource(Input<Param_String, GH_String>(doc, new GH_String("Dead")));
            nodeLoad.Params.Input[0].AddSource(parts.Params.Output[2]);
            nodeLoad.Params.Input[1].AddSource(loadCase.Params.Output[0]);
            nodeLoad.Params.Input[2].AddSource(Input<Param_Vector, GH_Vector>(doc, new GH_Vector(new Vector3d(0, 0, -10))));

            // NewSolution(true) expires every object and recomputes the whole document; the
            // outputs read below hold no data until it has run.
            doc.NewSolution(true);
            foreach (GH_Component c in new GH_Component[] { beam, parts, restraint, support, loadCase, nodeLoad })
            {
                Console.WriteLine(c.GetType().Name + ":");
                foreach (IGH_Param p in c.Params.Output)
                    Console.WriteLine("  " + p.Name + " = " + string.Join("; ", p.VolatileData.AllData(true).Select(g => g.ToString())));
                // Errors are printed first, then warnings, then messages at the Blank level.
                foreach (GH_RuntimeMessageLevel level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Blank })
                    foreach (string m in c.RuntimeMessages(level))
                        Console.WriteLine("  " + level + ": " + m);
            }
        }
    }
}
