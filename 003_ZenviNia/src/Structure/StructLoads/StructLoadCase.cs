using ZenviNia.Ifc;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Load Case
    /// </summary>
    public class StructLoadCase : StructLoadAggregate
    {
        /// <summary>
        /// Type of load case
        /// </summary>
        public enum TYPE
        {
            /// <summary>
            /// Dead load
            /// </summary>
            DEAD,
            /// <summary>
            /// Live load
            /// </summary>
            LIVE,
            /// <summary>
            /// Roof live load type
            /// </summary>
            ROOF_LIVE_LOAD,
            /// <summary>
            /// Wind load type
            /// </summary>
            WIND,
            /// <summary>
            /// Earthquake load type
            /// </summary>
            EARTHQUAKE,
            /// <summary>
            /// Snow load type
            /// </summary>
            SNOW,
            /// <summary>
            /// Rain load type
            /// </summary>
            RAIN,
            /// <summary>
            /// Ice load type
            /// </summary>
            ICE,
            /// <summary>
            /// Earth pressure type
            /// </summary>
            EARTH_PRESSURE,
            /// <summary>
            /// Ground water pressure type
            /// </summary>
            GROUND_WATER_PRESSURE,
            /// <summary>
            /// Fluid pressure type
            /// </summary>
            FLUID_PRESSURE,
            /// <summary>
            /// Stream flow pressure type
            /// </summary>
            STREAM_FLOW_PRESSURE,
            /// <summary>
            /// Buoyancy type
            /// </summary>
            BUOYANCY,
            /// <summary>
            /// Creep type
            /// </summary>
            CREEP,
            /// <summary>
            /// Shrinkage type
            /// </summary>
            SHRINKAGE,
            /// <summary>
            /// Temperature load type
            /// </summary>
            TEMPERATURE,
            /// <summary>
            /// Prestress type
            /// </summary>
            PRESTRESS,
            /// <summary>
            /// Construction stage type
            /// </summary>
            CONSTRUCTION_STAGE,
            /// <summary>
            /// Erection type
            /// </summary>
            ERECTION,
            /// <summary>
            /// Live impact type
            /// </summary>
            LIVE_IMPACT,
            /// <summary>
            /// Longitudinal from live type
            /// </summary>
            LONGITUDINAL_FROM_LIVE,
            /// <summary>
            /// Wind load on live type
            /// </summary>
            WIND_LOAD_ON_LIVE,
            /// <summary>
            /// Centrifugal type
            /// </summary>
            CENTRIFUGAL,
            /// <summary>
            /// Collision type
            /// </summary>
            COLLISION,
            /// <summary>
            /// Rib shortening type
            /// </summary>
            RIB_SHORTENING,
            /// <summary>
            /// User defined type
            /// </summary>
            USER
        }
        /// <summary>
        /// Description of the load case
        /// </summary>
        private string mDescription = "";
        /// <summary>
        /// Description of the load case
        /// </summary>
        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }
        /// <summary>
        /// Type of load case
        /// </summary>
        public TYPE mType = TYPE.DEAD;
        /// <summary>
        /// Is a bridge
        /// </summary>
        public bool mBridge = false;
        /// <summary>
        /// Self Weight
        /// </summary>
        public Vector3d SelfWeight = Vector3d.Unset;
        /// <summary>
        /// Associated Ifc load case
        /// </summary>
        internal IfcStructuralLoadCase mIfcCase = null;
        /// <summary>
        /// Additional text
        /// </summary>
        internal string mText = "";
        /// <summary>
        /// Load group (code ID) of the self weight
        /// </summary>
        internal string mSelfWeightGroup = "";
        /// <summary>
        /// Loads of the load case
        /// </summary>
        internal List<StructLoad> mLoads = new List<StructLoad>();

        /// <summary>
        /// Description of LoadCase
        /// </summary>
        /// <returns>Description string</returns>
        public override string ToString()
        {
            string type = loadCaseType();
            return "@name:" + Name + "@type:" + type + "@description:" + Description;
        }
        /// <summary>
        /// Load case type from Ifc action source
        /// </summary>
        /// <param name="source">Ifc action source</param>
        /// <returns>Load case type</returns>
        internal static TYPE typeFromIfc(IfcActionSourceTypeEnum source)
        {
            // Only five IFC action sources map to a specific type; every other source, including
            // user defined, becomes USER.
            if (source == IfcActionSourceTypeEnum.DEAD_LOAD_G)
                return TYPE.DEAD;
            if (source == IfcActionSourceTypeEnum.LIVE_LOAD_Q)
                return TYPE.LIVE;
            if (source == IfcActionSourceTypeEnum.WIND_W)
                return TYPE.WIND;
            if (source == IfcActionSourceTypeEnum.SNOW_S)
                return TYPE.SNOW;
            if (source == IfcActionSourceTypeEnum.EARTHQUAKE_E)
                return TYPE.EARTHQUAKE;
            return TYPE.USER;
        }
        /// <summary>
        /// Ifc action source from load case type
        /// </summary>
        /// <param name="type">Load case type</param>
        /// <returns>Ifc action source</returns>
        internal static IfcActionSourceTypeEnum ifcActionSource(TYPE type)
        {
            // Only the same five types map back; every other type becomes USERDEFINED, so a round
            // trip through IFC turns e.g. ROOF_LIVE_LOAD into USERDEFINED and then USER.
            if (type == TYPE.DEAD)
                return IfcActionSourceTypeEnum.DEAD_LOAD_G;
            if (type == TYPE.LIVE)
                return IfcActionSourceTypeEnum.LIVE_LOAD_Q;
            if (type == TYPE.WIND)
                return IfcActionSourceTypeEnum.WIND_W;
            if (type == TYPE.SNOW)
                return IfcActionSourceTypeEnum.SNOW_S;
            if (type == TYPE.EARTHQUAKE)
                return IfcActionSourceTypeEnum.EARTHQUAKE_E;
            return IfcActionSourceTypeEnum.USERDEFINED;
        }
        /// <summary>
        /// Description of LoadCase type
        /// </summary>
        /// <returns>Description of LoadCase type</returns>
        internal string loadCaseType()
        {
            // Returns the member name for every explicit case; USER and any value outside the enum
            // both give "USER".
            switch(mType)
            {
    			case TYPE.DEAD: return "DEAD";
    			case TYPE.LIVE: return "LIVE";
    			case TYPE.ROOF_LIVE_LOAD: return "ROOF_LIVE_LOAD";
    			case TYPE.BUOYANCY: return "BUOYANCY";
    			case TYPE.CENTRIFUGAL: return "CENTRIFUGAL";
    			case TYPE.COLLISION: return "COLLISION";
    			case TYPE.CONSTRUCTION_STAGE: return "CONSTRUCTION_STAGE";
    			case TYPE.CREEP: return "CREEP";
    			case TYPE.EARTH_PRESSURE: return "EARTH_PRESSURE";
    			case TYPE.EARTHQUAKE: return "EARTHQUAKE";
    			case TYPE.ERECTION: return "ERECTION";
    			case TYPE.FLUID_PRESSURE: return "FLUID_PRESSURE";
    			case TYPE.GROUND_WATER_PRESSURE: return "GROUND_WATER_PRESSURE";
    			case TYPE.ICE: return "ICE";
    			case TYPE.LIVE_IMPACT: return "LIVE_IMPACT";
    			case TYPE.LONGITUDINAL_FROM_LIVE: return "LONGITUDINAL_FROM_LIVE";
    			case TYPE.PRESTRESS: return "PRESTRESS";
    			case TYPE.RAIN: return "RAIN";
    			case TYPE.RIB_SHORTENING: return "RIB_SHORTENING";
    			case TYPE.SHRINKAGE: return "SHRINKAGE";
    			case TYPE.SNOW: return "SNOW";
    			case TYPE.STREAM_FLOW_PRESSURE: return "STREAM_FLOW_PRESSURE";
    			case TYPE.TEMPERATURE: return "TEMPERATURE";
    			case TYPE.WIND: return "WIND";
    			case TYPE.WIND_LOAD_ON_LIVE: return "WIND_LOAD_ON_LIVE";
                default: return "USER";
            }

        }
        /// <summary>
        /// Ifc action type from load case type
        /// </summary>
        /// <param name="type">Load case type</param>
        /// <returns>Ifc action type</returns>
        internal static IfcActionTypeEnum ifcActionType(TYPE type)
        {
            // Only DEAD is permanent and only LIVE, SNOW, EARTHQUAKE and WIND are variable; every
            // other type is NOTDEFINED.
            if (type == TYPE.DEAD)
                return IfcActionTypeEnum.PERMANENT_G;
            if (type == TYPE.LIVE || type == TYPE.SNOW || type == TYPE.EARTHQUAKE || type == TYPE.WIND)
                return IfcActionTypeEnum.VARIABLE_Q;
            return IfcActionTypeEnum.NOTDEFINED;
        }
        /// <summary>
        /// Create the Ifc load case of this load case
        /// </summary>
        /// <param name="im">Ifc Structural Analysis Model</param>
        /// <returns>Ifc load case</returns>
        internal IfcStructuralLoadCase ifcLoadCase(IfcStructuralAnalysisModel im)
        {
            // The created case is also stored in mIfcCase, so calling this again replaces the
            // stored reference with a new IFC case.
            IfcStructuralLoadCase lc = new IfcStructuralLoadCase(im, Name);
            lc.Guid = Guid;
            lc.Description = ID.ToString();
            mIfcCase = lc;
            // Action type and source are set after the case is stored, from the current mType.
            mIfcCase.ActionType = ifcActionType(mType);
            mIfcCase.ActionSource = ifcActionSource(mType);
            return mIfcCase;
        }
        /// <summary>
        /// Normal Constructor for StructLoadCase
        /// </summary>
        public StructLoadCase() { }
        /// <summary>
        /// Constructor for StructLoadCase
        /// </summary>
        /// <param name="caseID">load case id</param>
        /// <param name="title">load case name</param>
        /// <param name="type">load type type</param>
        /// <param name="bridge">is a bridge load case</param>
        public StructLoadCase(int caseID, string title, TYPE type, bool bridge) : base(caseID, title) { mType = type; mBridge = bridge; }
        /// <summary>
        /// Constructor for StructLoadCase
        /// </summary>
        /// <param name="caseID">load case id</param>
        /// <param name="title">load case title</param>
        protected StructLoadCase(int caseID, string title) : base(caseID, title) {
        }
        /// <summary>
        /// Retract load lists (no action)
        /// </summary>
        public void retractLists()
        {
        }
        /// <summary>
        /// Get loads associated with load case, and list of names display
        /// </summary>
        /// <param name="types">List of names display</param>
        /// <returns>List of loads</returns>
        public List<StructLoad> getLoads(List<string> types)
        {
            List<StructLoad> ret = new List<StructLoad>();
            // Scans every load in the collection, so cost grows with the total load count, not
            // just this case's loads.
            foreach (StructLoad l in mModel.Database.LoadTotal)
            {
                StructLoad sl = l as StructLoad;
                if (sl == null)
                    continue;
                // Keeps only loads whose case id equals ID.
                if (ID != sl.mLoadCaseId)
                    continue;
                // Adds the short class name, e.g. "StructLoad2DFace", to the caller's list in step
                // with ret, so both lists share indices.
                types.Add(l.GetType().ToString().Split('.').Last());
                ret.Add(sl);
            }
            return ret;
        }
    }
}
