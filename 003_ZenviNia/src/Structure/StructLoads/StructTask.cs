using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rhino.Geometry;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Structural Analysis Task
    /// </summary>
    public class StructTask : StructObj
    {
        /// <summary>
        /// Task type
        /// </summary>
        internal int mTaskType;
        /// <summary>
        /// Results to be computed in analysis
        /// </summary>
        public Result mResult = new Result();
        /// <summary>
        /// Analysis cases
        /// </summary>
        internal List<StructAnalysisCase> mAnalysisCases = new List<StructAnalysisCase>();
        /// <summary>
        /// Normal Constructor of StructTask
        /// </summary>
        public StructTask() { }
        /// <summary>
        /// Constructor of StructTask
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="title">Title</param>
        /// <param name="sect">Task type</param>
        internal StructTask(int id, string title, int sect) : base(id, title) { mTaskType = sect; }

        /// <summary>
        /// Parse StructTask from string
        /// </summary>
        /// <param name="str">String</param>
        /// <returns></returns>
        internal static StructTask Parse(string str)
        {
            // Field splitting is done by getFields; the result is handed straight to parse, so a
            // null field list reaches parse unchanged.
            return parse(getFields(str));
        }
        /// <summary>
        /// Parse StructTask from list of strings
        /// </summary>
        /// <param name="fields">List of strings</param>
        /// <returns></returns>
        internal static StructTask parse(List<string> fields)
        {
            // Always returns null, so Parse never yields a StructTask whatever the input.
            return null;
        }
        /// <summary>
        /// Obtain string representation type of analysis to be performed
        /// </summary>
        /// <param name="sol">Solution</param>
        /// <returns></returns>
        internal string solutionStr(SOLUTION sol)
        {
            // The result always starts with this prefix; only the text after the equals sign
            // depends on the solution kind.
            string ret = "@mODE=";
            switch (sol)
            {
                // Several enum members map to a name differing from their own, so the enum's
                // ToString cannot be used for these.
                case SOLUTION.MODAL_PD:
                    ret += "MODAL";
                    break;
                case SOLUTION.RITZ_PD:
                    ret += "STATIC_RITZ";
                    break;
                case SOLUTION.STATIC_NL_PD:
                    ret += "STATIC_NL";
                    break;
                case SOLUTION.STATIC_PD:
                    ret += "STATIC";
                    break;
                default:
                    // Any solution not listed falls back to the enum member's own name, e.g. a
                    // member X gives "@mODE=X".
                    ret += sol;
                    break;
            }
            return ret;
        }
    }
    /// <summary>
    /// Results immediately computed in analysis
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Compute displacements
        /// </summary>
        internal bool mDisplacements;
        /// <summary>
        /// Compute velocities
        /// </summary>
        internal bool mVelocities;
        /// <summary>
        /// Compute accelerations
        /// </summary>
        internal bool mAccelerations;
        /// <summary>
        /// Compute reactions
        /// </summary>
        internal bool mReactions;
        /// <summary>
        /// Compute constraints
        /// </summary>
        internal bool mConstraints;
        /// <summary>
        /// Compute mass
        /// </summary>
        internal bool mMass;
        /// <summary>
        /// Compute element displacements
        /// </summary>
        internal bool mElementDisplacements;
        /// <summary>
        /// Compute forces and moments
        /// </summary>
        internal bool mForcesAndMoments;
        /// <summary>
        /// Compute ND axial force and moments
        /// </summary>
        internal bool mNDForcesAndMoments;
        /// <summary>
        /// Compute 2D stresses
        /// </summary>
        internal bool m2DStresses;
        /// <summary>
        /// Compute 2D stresses global out-of-plane orientation
        /// </summary>
        internal bool m2DStressesGlobal;
        /// <summary>
        /// Compute 3D stresses
        /// </summary>
        internal bool m3DStresses;
        /// <summary>
        /// Compute 3D stresses global out-of-plane orientation
        /// </summary>
        internal bool m3DStressesGlobal;
        /// <summary>
        /// Compute strain energy
        /// </summary>
        internal bool mStrainEnergy;

        /// <summary>
        /// Normal Constructor for Result
        /// </summary>
        public Result()
        {
            // Defaults: displacements, reactions, constraints, element displacements, forces, ND
            // forces, 2D stresses (both orientations) and strain energy are on; velocities,
            // accelerations, mass and 3D stresses are off.
            mDisplacements = true;
            mVelocities = false;
            mAccelerations = false;
            mReactions = true;
            mConstraints = true;
            mMass = false;
            mElementDisplacements = true;
            mForcesAndMoments = true;
            mNDForcesAndMoments = true;
            m2DStresses = true;
            m2DStressesGlobal = true;
            m3DStresses = false;
            m3DStressesGlobal = false;
            mStrainEnergy = true;
        }
        /// <summary>
        /// Constructor for Result
        /// </summary>
        /// <param name="displacements">Compute displacements</param>
        /// <param name="Velocities">Compute velocities</param>
        /// <param name="Accelerations">Compute accelerations</param>
        /// <param name="Reactions">Compute reactions</param>
        /// <param name="Constraints">Compute constraints</param>
        /// <param name="Mass">Compute mass</param>
        /// <param name="ElementDisplacements">Compute element displacements</param>
        /// <param name="ForcesAndMoments">Compute forces and moments</param>
        /// <param name="NDforcesNQAndMoments">Compute ND axial force and moments</param>
        /// <param name="S2DStresses">Compute 2D stresses</param>
        /// <param name="Q2DStressesGlobal">Compute 2D stresses global out-of-plane orientation</param>
        /// <param name="B3DStresses">Compute 3D stresses</param>
        /// <param name="H3DStressesGlobal">Compute 3D stresses global out-of-plane orientation</param>
        /// <param name="UStrainEnergy">Compute strain energy</param>
        public Result(bool displacements, bool Velocities, bool Accelerations, bool Reactions, bool Constraints, bool Mass, bool ElementDisplacements, bool ForcesAndMoments, bool NDforcesNQAndMoments, bool S2DStresses, bool Q2DStressesGlobal, bool B3DStresses, bool H3DStressesGlobal, bool UStrainEnergy)
        {
            mDisplacements = displacements;
            mVelocities = Velocities;
            mAccelerations = Accelerations;
            mReactions = Reactions;
            mConstraints = Constraints;
            mMass = Mass;
            mElementDisplacements = ElementDisplacements;
            mForcesAndMoments = ForcesAndMoments;
            mNDForcesAndMoments = NDforcesNQAndMoments;
            m2DStresses = S2DStresses;
            m2DStressesGlobal = Q2DStressesGlobal;
            m3DStresses = B3DStresses;
            m3DStressesGlobal = H3DStressesGlobal;
            mStrainEnergy = UStrainEnergy;
        }
        /// <summary>
        /// String representation of Result
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each enabled flag adds one letter, in fixed order U V A R K M E D N S Q B H W. With
            // the defaults this gives "URKEDNSQW". All flags off gives an empty string. Reordering
            // the terms changes the code string.
            return (mDisplacements ? "U" : "") + (mVelocities ? "V" : "") + (mAccelerations ? "A" : "") + (mReactions ? "R" : "") + (mConstraints ? "K" : "") + (mMass ? "M" : "") + (mElementDisplacements ? "E" : "") + (mForcesAndMoments ? "D" : "") + (mNDForcesAndMoments ? "N" : "") + (m2DStresses ? "S" : "") + (m2DStressesGlobal ? "Q" : "") + (m3DStresses ? "B" : "") + (m3DStressesGlobal ? "H" : "") + (mStrainEnergy ? "W" : "");
        }
    }
    /// <summary>
    /// Analysis Case
    /// </summary>
    public class StructAnalysisCase : StructLoadAggregate
    {
        /// <summary>
        /// Description
        /// </summary>
        internal string mDescription = "";
        /// <summary>
        /// ID of task dependency
        /// </summary>
        internal int mTaskId;
        /// <summary>
        /// Normal Constructor for StructAnalysisCase
        /// </summary>
        public StructAnalysisCase() : base() { }
        /// <summary>
        /// Copy Constructor of StructAnalysisCase 
        /// </summary>
        /// <param name="c">StructAnalysisCase </param>
        public StructAnalysisCase(StructAnalysisCase c) : base(c) { mDescription = c.mDescription; mTaskId = c.mTaskId; }
        /// <summary>
        /// Constructor for StructAnalysisCase 
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">Name</param>
        /// <param name="taskID">ID of Task dependency</param>
        /// <param name="desc">Description</param>
        public StructAnalysisCase(int id, string name, int taskID, string desc) : base(id, name) { mTaskId = taskID; mDescription = desc; }
    }
}
