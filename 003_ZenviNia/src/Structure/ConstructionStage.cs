/*
 * Describes a construction stage as a StructStage and turns it into one compact text record in
 * ToString. A stage holds flags, a colour index, and lists of elements, supports, boundary
 * conditions and loads to switch on or off. Each of the four small entry classes pairs a name with
 * an id or an on/off flag and formats itself with a marker character or word. StructStage can then
 * join them with ':' inside sections that each end in '#'. Colour, ColourElements,
 * DeactivationBoundaryConditions, IncrementLoads and the two Create flags do not appear in that
 * record.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Structure
{
    public class ConstructionStageActivationElements
    {
        internal string name = "";
        internal int id;
        internal ConstructionStageActivationElements(string n, int i)
        {
            name = n;
            id = i;
        }
        public override string ToString()
        {
            // Name "Beam" and id 4 give "Beam<4". The deactivation entry uses '>' instead, so the
            // two kinds can be told apart in the joined text.
            return name + "<" + id.ToString();
        }
    }
    public class ConstructionStageDeactivationElements
    {
        internal string name = "";
        internal int id;
        internal ConstructionStageDeactivationElements(string n, int i)
        {
            name = n;
            id = i;
        }
        public override string ToString()
        {
            return name + ">" + id.ToString();
        }
    }
    public class ConstructionStageActivationBoundary
    {
        internal string name = "";
        internal bool activate = true;
        internal ConstructionStageActivationBoundary(string n, bool a)
        {
            name = n;
            activate = a;
        }
        public override string ToString()
        {
            // '+' marks activation and '-' marks deactivation: "Support1+" or "Support1-".
            return name + (activate ? "+" : "-");
        }
    }
    public class ConstructionStageLoads
    {
        internal string name = "";
        internal bool activate = true;
        internal ConstructionStageLoads(string n, bool a)
        {
            name = n;
            activate = a;
        }
        public override string ToString()
        {
            // Loads show their state as a word, not a sign, for example "Dead(active)".
            return name + (activate ? "(active)" : "(inactive)");
        }
    }
    public class StructStage : StructObj
    {
        internal int color = 5;
        internal System.Drawing.Color Colour = System.Drawing.Color.Empty;
        internal bool CreateOverallDisplacementConstructionStage = true, CreateUnitConstructionStage;
        internal List<int> ColourElements = new List<int>();
        internal List<string> DeactivationBoundaryConditions = new List<string>();
        internal List<ConstructionStageLoads> IncrementLoads = new List<ConstructionStageLoads>();
        internal bool activateElements = true;
        internal bool activateSupports = true;
        internal bool activationCreepAndShrinkage = false;
        internal int hydrationGradientOfConcrete = 5;
        internal List<int> deactivateSupports = new List<int>();
        internal List<ConstructionStageActivationElements> activateElementsList = new List<ConstructionStageActivationElements>();
        internal List<ConstructionStageDeactivationElements> deactivateElementsList = new List<ConstructionStageDeactivationElements>();
        internal List<ConstructionStageActivationBoundary> activationConditions = new List<ConstructionStageActivationBoundary>();
        internal List<string> conditionsToActivateImposedLoad = new List<string>();
        internal List<ConstructionStageLoads> activationStaticLoads = new List<ConstructionStageLoads>();
        internal List<ConstructionStageLoads> activatePrescribedDeformations = new List<ConstructionStageLoads>();
        public StructStage() { }
        /// <summary>
        /// The int argument sets the colour index, not an id; the other fields keep their defaults.
        /// </summary>
        internal StructStage(string n, int i)
        {
            m_sName = n;
            color = i;
        }

        public override string ToString()
        {
            // The header holds the name, the colour index, three Y/N flags and the hydration
            // gradient. With name "A" and the defaults it reads "StageA:5:YYN5", followed by "#".
            string desc = "Stage" + m_sName + ":" + color.ToString() + ":" + (activateElements ? "Y" : "N") + (activateSupports ? "Y" : "N") + (activationCreepAndShrinkage ? "Y" : "N") + hydrationGradientOfConcrete.ToString();
            desc += "#";
            // Each list section appears only when its list is not empty, always in this order. It
            // is made of a tag, the entries joined by ':', and a closing '#'. string.Join uses
            // each entry's ToString, so two activated elements give "CAOfElem:B1<1:B2<2#".
            if (deactivateSupports.Count > 0)
                desc += "SDOfSyst:" + string.Join(":", deactivateSupports) + "#";
            if (activateElementsList.Count > 0)
                desc += "CAOfElem:" + string.Join(":", activateElementsList) + "#";
            if (deactivateElementsList.Count > 0)
                desc += "CDOfElem:" + string.Join(":", deactivateElementsList) + "#";
            if (activationConditions.Count > 0)
                desc += "ActOfBoun:" + string.Join(":", activationConditions) + "#";
            if (conditionsToActivateImposedLoad.Count > 0)
                desc += "ActOfImpoLoad:" + string.Join(":", conditionsToActivateImposedLoad) + "#";
            if (activationStaticLoads.Count > 0)
                desc += "ActOfStLoa:" + string.Join(":", activationStaticLoads) + "#";
            if (activatePrescribedDeformations.Count > 0)
                desc += "ActOfPresDefo:" + string.Join(":", activatePrescribedDeformations) + "#";

            // A stage with all lists empty gives just the header and one '#'.
            return desc;
        }
    }
}
