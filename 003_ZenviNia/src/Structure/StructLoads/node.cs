/*
 * Defines node loads: a force-and-moment load, a settlement and a prescribed displacement.
 * StructLoadNode cleans its vectors on construction and only adds an IFC point load when something
 * non-zero remains. Its text record scales forces and moments by 1/1000, while the displacement
 * record writes its values unscaled after a six-character flag string.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using Ifc = ZenviNia.Ifc;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadNode : StructLoad, IStructPointLoad, IStructLoadDirected
    {
        internal int iAxisID;
        internal Vector3d m_vLoad;
        internal Vector3d m_vMoment;
        public StructLoadNode(int node, int caseID, int axisID, Vector3d load, Vector3d moment) : base(node, caseID, 0)
        {
            // Components smaller than 1e-6 in magnitude are snapped to 0, and an invalid vector
            // becomes zero, so (1e-9, 5, 0) is stored as (0, 5, 0).
            double dMin = 0.000001;
            m_vLoad = load.IsValid ? new Vector3d(Math.Abs(load.X) < dMin ? 0 : load.X, Math.Abs(load.Y) < dMin ? 0 : load.Y, Math.Abs(load.Z) < dMin ? 0 : load.Z) : Vector3d.Zero;
            m_vMoment = moment.IsValid ? new Vector3d(Math.Abs(moment.X) < dMin ? 0 : moment.X, Math.Abs(moment.Y) < dMin ? 0 : moment.Y, Math.Abs(moment.Z) < dMin ? 0 : moment.Z) : Vector3d.Zero;
            iAxisID = axisID;
        }
        internal override void triggerIFC(Ifc.IfcStructuralAnalysisModel model, Ifc.IfcStructuralLoadCase ilc)
        {
            double dTest = m_vLoad.Length;
            // Nothing is added when both the force and moment lengths are 1e-6 or less, which is
            // the same threshold the constructor uses.
            if (dTest > 0.000001 || m_vMoment.Length > 0.000001)
            {
                Ifc.IfcStructuralLoadSingleForce force = new Ifc.IfcStructuralLoadSingleForce(model.Database) { Force = m_vLoad, Moment = m_vMoment };
                ilc.AddStructuralPointLoad(m_sName, ifcPointConnections(), force, true, new List<int>());
            }
        }
        /// <summary>
        /// For subclasses; force and moment stay at their zero defaults.
        /// </summary>
        protected StructLoadNode(int node, int caseID) : base(node, caseID, 0) { }
        internal static StructLoadNode Parse(string str, StructureModel.ScaleFactors scale) { return StructLoadNode.Parse(getFields(str), scale); }
        internal static StructLoadNode Parse(List<string> fields, StructureModel.ScaleFactors scale)
        {
            if (fields == null)
                return null;
            switch (String.Compare(FieldParser.Keyword(fields[0]), "NODE", true))//returns zero if equal
            {

            }
            return null;
        }
        public override string ToString()
        {
            // The load name, when set, is written in quotes.
            Vector3d vLoad = m_vLoad / 1000, vMom = m_vMoment / 1000;
            String s = "NODE\t" + mAppliedTo.ToString() + "\t" + vLoad.X.ToString(ggBasic.niDOT) + '\t' + vLoad.Y.ToString(ggBasic.niDOT) + '\t' + vLoad.Z.ToString(ggBasic.niDOT) + '\t' + vMom.X.ToString(ggBasic.niDOT) + '\t' + vMom.Y.ToString(ggBasic.niDOT) + '\t' + vMom.Z.ToString(ggBasic.niDOT);
            if (string.IsNullOrEmpty(m_sLoadName) == false)
                s += "\t\"" + m_sLoadName + "\"";
            return s;
        }
    }
    public class StructLoadSettlement : StructLoad
    {
        internal DIRECTION m_eDir;
        public StructLoadSettlement(int node, int caseID, DIRECTION dir, double load) : base(node, caseID, load)
        {
            m_eDir = dir;
        }
        /// <summary>
        /// Splits the string with getFields and hands the fields to the list overload.
        /// </summary>
        internal static StructLoadSettlement Parse(string str, StructureModel.ScaleFactors scale) { return Parse(getFields(str), scale); }


        internal static StructLoadSettlement Parse(List<string> fields, StructureModel.ScaleFactors scale)
        {
            if (fields == null)
                return null;
            FieldParser.Keyword(fields[0]);
            return null;
        }
    }
    public class StructLoadNodeDisp : StructLoad
    {
        internal Vector3d m_vDisplacement;
        internal Vector3d m_vRotation;
        public StructLoadNodeDisp(int node, int caseID, Vector3d disp, Vector3d rotation) : base(node, caseID, 0)
        {
            // An invalid vector is not stored, which leaves the zero default in place.
            if (disp.IsValid)
                m_vDisplacement = disp;
            if (rotation.IsValid)
                m_vRotation = rotation;
        }
        public override string ToString()
        {
            Vector3d dispXYZ = m_vDisplacement, rotXYZ = m_vRotation;
            // One character per component, three for displacement then three for rotation, with X
            // when the magnitude exceeds 1e-7 and 0 otherwise: displacement (0, 0, -0.01) with
            // zero rotation gives 00X000.
            String flags = ((Math.Abs(dispXYZ.X) > 0.0000001) ? "X" : "0") + ((Math.Abs(dispXYZ.Y) > 0.0000001) ? "X" : "0") + ((Math.Abs(dispXYZ.Z) > 0.0000001) ? "X" : "0") + ((Math.Abs(rotXYZ.X) > 0.0000001) ? "X" : "0") + ((Math.Abs(rotXYZ.Y) > 0.0000001) ? "X" : "0") + ((Math.Abs(rotXYZ.Z) > 0.0000001) ? "X" : "0");
            return "NODE\t" + mAppliedTo.ToString() + "\t" + flags + '\t' + dispXYZ.X.ToString(ggBasic.niDOT) + '\t' + dispXYZ.Y.ToString(ggBasic.niDOT) + '\t' + dispXYZ.Z.ToString(ggBasic.niDOT) + '\t' + rotXYZ.X.ToString(ggBasic.niDOT) + '\t' + rotXYZ.Y.ToString(ggBasic.niDOT) + '\t' + rotXYZ.Z.ToString(ggBasic.niDOT) + (string.IsNullOrEmpty(m_sLoadName) ? "" : "\t\"" + m_sLoadName + "\"");
        }
    }
}
