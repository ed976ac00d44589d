using Rhino.Geometry;
using ZenviNia.Ifc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Class StructLoad - Load specific to a node or structural member
    /// </summary>
    public class StructLoad : StructObj
    {
        /// <summary>
        /// Applied to structural member
        /// </summary>
        public int mAppliedTo;
        /// <summary>
        /// Additional text
        /// </summary>
        internal string mText = "";
        /// <summary>
        /// Load case ID
        /// </summary>
        internal int mLoadCaseId;
        /// <summary>
        /// load magnitude
        /// </summary>
        internal double mLoad = 0;
        /// <summary>
        /// Load group (code ID), written at the end of a record
        /// </summary>
        internal string m_sLoadName = "";
        internal const char SYMB_LS = '"';
        internal const string SYMB_LINE_DIST = "LD(", SYMB_BRACKET_CLOSE = ")";
        /// <summary>
        /// Normal Constructor for StructLoad
        /// </summary>
        public StructLoad() { }
        /// <summary>
        /// Constructor for StructLoad
        /// </summary>
        /// <param name="appliedToId">Id of object to which load is applied</param>
        /// <param name="caseID">Id of loadCase</param>
        /// <param name="load">Magnitude of load</param>
        protected StructLoad(int appliedToId, int caseID, double load) { mAppliedTo = appliedToId; mLoadCaseId = caseID; mLoad = load; }
        /// <summary>
        /// Copy Constructor for StructLoad
        /// </summary>
        /// <param name="sl">StructLoad</param>
        protected StructLoad(StructLoad sl) : base(sl) { mAppliedTo = sl.mAppliedTo; mLoadCaseId = sl.mLoadCaseId; mLoad = sl.mLoad; }
        /// <summary>
        /// Get Associated Load Case
        /// </summary>
        /// <returns></returns>
        public StructLoadCase getLoadCase()
        {
            // Looks up the load case by mLoadCaseId in the model's cases.
            return mModel.Database.Cases[mLoadCaseId];
        }
        /// <summary>
        /// Get associated load magniture
        /// </summary>
        /// <param name="scaleFactor">Scale factor to apply to magnitude</param>
        /// <returns></returns>
        public double getLoad(double scaleFactor)
        {
            // Returns the magnitude times the factor; the stored magnitude is unchanged.
            return mLoad * scaleFactor;
        }
        /// <summary>
        /// Get list of IDs to which the load is applied
        /// </summary>
        /// <returns>List of IDs</returns>
        public List<int> getIDs()
        {
            // Always a single id, the one the load is applied to.
            return new List<int>() { mAppliedTo };
        }
        /// <summary>
        /// Adds to FemIfcModel
        /// </summary>
        /// <param name="im">Ifc Structural Analysis Model to which results are written</param>
        /// <param name="lc">Ifc Structural Load Case</param>
        internal virtual void triggerIFC(IfcStructuralAnalysisModel im, IfcStructuralLoadCase lc)
        { 
        }
        /// <summary>
        /// Get Point Connections
        /// </summary>
        /// <returns>List of IfcStructuralPointConnections</returns>
        internal List<IfcStructuralPointConnection> ifcPointConnections()
        {
            // Built as a list so the loop handles one or more ids; at present it always holds
            // mAppliedTo only.
            List<int> ids = new List<int>() { mAppliedTo };
            List<IfcStructuralPointConnection> ret = new List<IfcStructuralPointConnection>(ids.Count);
            foreach (int id in ids)
            {
                StructNode no = mModel.Database.Nodes[id];
                // Ids with no node in the model are skipped, so the result can be empty.
                if (no == null)
                    continue;
                ret.Add(no.mIfcConnection);
            }
            return ret;
        }
        /// <summary>
        /// Get Curve Member
        /// </summary>
        /// <returns>List of IfcStructuralCurveMembers</returns>
        internal List<IfcStructuralCurveMember> ifcCurveMembers()
        {
            // Always one entry; it is null when the element's IfcMember is not a curve member.
            return new List<IfcStructuralCurveMember>() { mModel.Database.Elements[mAppliedTo].IfcMember as IfcStructuralCurveMember };
        }
        /// <summary>
        /// Get Surface Member
        /// </summary>
        /// <returns>List of IfcStructuralSurfaceMembers</returns>
        internal List<IfcStructuralSurfaceMember> ifcSurfaces()
        {
            // Always one entry; it is null when the element's IfcMember is not a surface member.
            return new List<IfcStructuralSurfaceMember>() { mModel.Database.Elements[mAppliedTo].IfcMember as IfcStructuralSurfaceMember };
        }
    }
}
