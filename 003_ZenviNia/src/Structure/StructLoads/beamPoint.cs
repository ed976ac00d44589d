/*
 * Defines beam loads (point, prestress, uniform and temperature) that add matching IFC loads to a
 * load case, and some of which write tab-separated text records. Each triggerIFC builds an IFC
 * load object from the stored direction and magnitude. It then attaches that load to the members
 * from ifcCurveMembers or from the model's element database. In the point and uniform text
 * records, loads are divided by 1000 before being written with ggBasic.niDOT.
 */
using System;
using System.Collections.Generic;
using Ifc = ZenviNia.Ifc;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamPoint : StructLoadDist
    {
        /// <summary>
        /// Position along the beam. A negative value is read as a fraction of the member length,
        /// and a non-negative one is used directly as the IFC position.
        /// </summary>
        public double Position { get { return m_dPos; } set { m_dPos = value; } }
        internal double m_dPos = 0.5;
        public StructLoadBeamPoint(int elem, int caseID, AxisReference axis, DIRECTION dir, double pos, double load) : base(elem, caseID, axis, false, dir, load)
        {
            m_dPos = pos;
        }
        /// <summary>
        /// Uses default scale factors.
        /// </summary>
        internal static StructLoadBeamPoint Parse(string str) { return Parse(getFields(str), new StructureModel.ScaleFactors()); }
        internal static StructLoadBeamPoint Parse(List<string> fields, StructureModel.ScaleFactors scale)
        {
            return null;
        }
        public override string ToString()
        {
            // The position is written negated, so the default 0.5 appears as -0.5.
            string type = typeDir(false), sPos = (-1 * m_dPos).ToString(ggBasic.niDOT);
            double dLoad = mLoad / 1000;
            return "BEAM\t" + mAppliedTo.ToString() + "\tPOINT\t" + type + "\t0.0\t" + sPos + '\t' + dLoad.ToString(ggBasic.niDOT) + '\t' + (string.IsNullOrEmpty(m_sLoadName) ? "" : SYMB_LS + m_sLoadName + SYMB_LS) + '\n';
        }
        internal override void triggerIFC(Ifc.IfcStructuralAnalysisModel model, Ifc.IfcStructuralLoadCase ilc)
        {
            List<int> ElemIDs = new List<int>() { mAppliedTo };
            bool bLinear = true;

            Rhino.Geometry.Vector3d vForce = Rhino.Geometry.Vector3d.Zero, vMoment = Rhino.Geometry.Vector3d.Zero;
            // Translational directions fill only the force vector and rotational ones only the
            // moment vector; any other direction leaves both zero.
            if (mDir == DIRECTION.X) vForce = new Rhino.Geometry.Vector3d(mLoad, 0, 0);
            else if (mDir == DIRECTION.Y) vForce = new Rhino.Geometry.Vector3d(0, mLoad, 0);
            else if (mDir == DIRECTION.Z) vForce = new Rhino.Geometry.Vector3d(0, 0, mLoad);
            if (mDir == DIRECTION.XX) vMoment = new Rhino.Geometry.Vector3d(mLoad, 0, 0);
            else if (mDir == DIRECTION.YY) vMoment = new Rhino.Geometry.Vector3d(0, mLoad, 0);
            else if (mDir == DIRECTION.ZZ) vMoment = new Rhino.Geometry.Vector3d(0, 0, mLoad);
            Ifc.IfcStructuralLoadSingleForce force = new Ifc.IfcStructuralLoadSingleForce(model.Database)
            { Name = SYMB_LINE_DIST + mID.ToString() + SYMB_BRACKET_CLOSE + m_sName, Force = vForce, Moment = vMoment };
            double dX = m_dPos;
            Ifc.IfcStructuralLoadConfiguration conf = null;
            // A non-negative position gives one configuration shared by every element; a negative
            // one leaves conf null and is resolved per element below.
            if (m_dPos >= 0)
                conf = new Ifc.IfcStructuralLoadConfiguration(force, dX);
            List<Ifc.IfcStructuralAction> lActions = new List<Ifc.IfcStructuralAction>();
            for (int i = 0; i < ElemIDs.Count; i++)
            {
                // Each element starts from the shared configuration, which is replaced only for
                // negative positions.
                Ifc.IfcStructuralLoadConfiguration loadconf = conf;
                // An element ID with no element throws at the member lookup below.
                StructElem scr = mModel.Database.Elements[ElemIDs[i]];
                Ifc.IfcStructuralCurveMember scm2 = scr.IfcMember as Ifc.IfcStructuralCurveMember;
                // Elements without a curve member are skipped.
                if (scm2 == null)
                    continue;
                // Turns the fraction into a distance along the element's line: a length of 6 and a
                // position of -0.25 give 1.5.
                if (m_dPos < 0)
                {
                    Rhino.Geometry.Line l = scr.getLine();
                    dX = l.Length * (-m_dPos);
                    loadconf = new Ifc.IfcStructuralLoadConfiguration(force, dX);
                }
                lActions.Add(new Ifc.IfcStructuralCurveAction(ilc, scm2, loadconf, bLinear, false, Ifc.IfcStructuralCurveActivityTypeEnum.DISCRETE));
            }
        }
    }
    public class StructLoadBeamPrestress : StructLoad
    {
        public StructLoadBeamPrestress(int beam, int caseID, double load) : base(beam, caseID, load)
        {
        }
        internal override void triggerIFC(Ifc.IfcStructuralAnalysisModel model, Ifc.IfcStructuralLoadCase ilc)
        {
            // Loads with a magnitude at or below 1e-8 add nothing to the load case.
            double dabsLoad = Math.Abs(mLoad), dMin = 0.00000001;
            if (dabsLoad > dMin)
            {

                // The prestress is stored as the X force component and applied with the CONST
                // activity type to the members from ifcCurveMembers.
                Ifc.IfcStructuralLoadSingleForce isf = new Ifc.IfcStructuralLoadSingleForce(model.Database) { Name = "Prestress", ForceX = mLoad };
                ilc.AddStructuralCurveMemberLoad(m_sName, ifcCurveMembers(), isf, true, false, Ifc.IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
            }
        }
    }
    public class StructLoadBeamUDL : StructLoadDist
    {
        public StructLoadBeamUDL() { }
        public StructLoadBeamUDL(int elem, int caseID, AxisReference axis, bool proj, DIRECTION dir, double load) : base(elem, caseID, axis, proj, dir, load)
        {
        }
        internal StructLoadBeamUDL(int elem, StructLoadCase loadCase, AxisReference axis, bool proj, DIRECTION dir, double load) : base(elem, loadCase.ID, axis, proj, dir, load)
        {
        }

        internal override void triggerIFC(Ifc.IfcStructuralAnalysisModel model, Ifc.IfcStructuralLoadCase ilc)
        {
            // Any axis reference other than LOCAL is treated as global.
            bool bGlobal = (mAxisRef != AxisReference.LOCAL);
            // Only one of the two vectors can be non-zero: X, Y or Z scale an axis into the force,
            // and XX, YY or ZZ scale one into the moment.
            Rhino.Geometry.Vector3d v = mLoad * (mDir == DIRECTION.X ? Rhino.Geometry.Vector3d.XAxis : (mDir == DIRECTION.Y ? Rhino.Geometry.Vector3d.YAxis : (mDir == DIRECTION.Z ? Rhino.Geometry.Vector3d.ZAxis : Rhino.Geometry.Vector3d.Zero)));
            Rhino.Geometry.Vector3d m = mLoad * (mDir == DIRECTION.XX ? Rhino.Geometry.Vector3d.XAxis : (mDir == DIRECTION.YY ? Rhino.Geometry.Vector3d.YAxis : (mDir == DIRECTION.ZZ ? Rhino.Geometry.Vector3d.ZAxis : Rhino.Geometry.Vector3d.Zero)));

            Ifc.IfcStructuralLoadLinearForce slLoad = new Ifc.IfcStructuralLoadLinearForce(model.Database) { Name = m_sName };
            // Zero vectors are left unset on the IFC load.
            if (!v.IsZero)
                slLoad.LinearForce = v;
            if (!m.IsZero)
                slLoad.LinearMoment = m;
            ilc.AddStructuralCurveMemberLoad(m_sName, ifcCurveMembers(), slLoad, bGlobal, mProjected, new List<int>());
        }
        public override string ToString()
        {
            double dLoad = mLoad / 1000;
            string type = typeDir(true);
            // The projection flag is written as YES or NO, followed by the scaled load twice; a
            // load name, when present, sits between tabs.
            return "BEAM\t" + mAppliedTo.ToString() + "\tUDL\t" + type + (mProjected ? "\tYES" : "\tNO") + "\t" + dLoad.ToString(ggBasic.niDOT) + '\t' + dLoad.ToString(ggBasic.niDOT) + "\t" + (string.IsNullOrEmpty(m_sLoadName) ? "" : '\t' + m_sLoadName + '\t') + "\n";
        }
    }
    public class StructLoadBeamTemp : StructLoad
    {
        public enum TYPE { CONS, DY, DZ }
        internal TYPE m_eType;
        internal double m_dY, m_dZ, m_dYZ;
        public StructLoadBeamTemp(int elem, int caseID, TYPE type, double load) : base(elem, caseID, load)
        {
            m_eType = type;
        }
        internal static StructLoadBeamTemp Parse(string str, StructureModel.ScaleFactors scale)
        {
            return Parse(getFields(str), scale);
        }

        internal static StructLoadBeamTemp Parse(List<string> fields, StructureModel.ScaleFactors scale)
        {
            if (fields == null)
                return null;

            FieldParser.Keyword(fields[0]);
            return null;


        }
        public override string ToString()
        {
            // Unlike the point and uniform records, the temperature is written without dividing by
            // 1000.
            return "BEAM\t" + mAppliedTo.ToString() + "\tTEMP\t" + mLoad.ToString(ggBasic.niDOT) + (string.IsNullOrEmpty(m_sLoadName) ? "" : '\t' + m_sLoadName + '\t');
        }
        internal override void triggerIFC(Ifc.IfcStructuralAnalysisModel model, Ifc.IfcStructuralLoadCase ilc)
        {
            // The load value is passed as the first temperature argument with the other two at
            // zero, and it is applied constant along the members.
            Ifc.IfcStructuralLoadTemperature slt = new Ifc.IfcStructuralLoadTemperature(model.Database, mLoad, 0, 0) { Name = m_sName };
            if (slt != null)
                ilc.AddStructuralCurveMemberLoad(m_sName, ifcCurveMembers(), slt, true, false, Ifc.IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
        }
    }
}
