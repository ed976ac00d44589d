/*
 * Turns the IFC structural analysis entities of a parsed file into the analysis model's database.
 * extractStructureAnalysis first asks ReadSections for materials and sections keyed by object. It
 * then reads point connections as nodes and members as elements whose corners must be those nodes.
 * Last come load cases with their actions, each stage using the maps the one before filled. Each
 * identifier comes from the entity's Description when that number is free in the target table, and
 * otherwise from the table's next index.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Ifc
{
    public partial class IfcProject
    {
        /// <summary>
        /// Reads the file's structural analysis into the model: point connections become nodes
        /// (number from Description, restraint from the boundary condition), curve and surface
        /// members elements on those nodes, each profile a section that its curve members take,
        /// each material a material, load cases (IFC2X3's load groups of the type LOAD_CASE)
        /// cases, and point and curve actions node loads and beam UDLs. Lengths follow the file's
        /// length unit (a file without one is read at the model's unitScaleLength), forces its
        /// force unit, moments and line loads the units made of those two.
        /// </summary>
        public void extractStructureAnalysis(StructureAnalysisModel model, IfcStructuralAnalysisModel.ConvertFromIfcOptions options)
        {
            StructDatabase data = model.Database;
            // A missing unit assignment or a NaN length scale falls back to the model's
            // unitScaleLength; with no units, force stays 1.
            double scale = UnitsInContext == null ? double.NaN : UnitsInContext.LengthScale;
            if (double.IsNaN(scale))
                scale = data.unitScaleLength;
            double force = UnitsInContext == null ? 1 : UnitsInContext.ForceScale;
            // Read before the elements so the element loop can give each curve member its section.
            Dictionary<IfcObjectDefinition, StructPropSec> sections = ReadSections(data);
            Dictionary<IfcVertexPoint, StructNode> nodes = new Dictionary<IfcVertexPoint, StructNode>();
            Dictionary<IfcStructuralItem, int> ids = new Dictionary<IfcStructuralItem, int>();
            foreach (IfcStructuralPointConnection pc in Database.Entities.OfType<IfcStructuralPointConnection>())
            {
                IfcVertexPoint v = pc.Topology<IfcVertexPoint>();
                // A connection without a vertex point is dropped, and so is every action on it,
                // since it never enters ids.
                if (v == null || v.mPoint == null)
                    continue;
                int id;
                // Description "12" with node 12 free gives id 12; text that is not a number, or a
                // number already taken, gives nextIndex(1) instead.
                if (!int.TryParse(pc.Description, out id) || data.Nodes[id] != null)
                    id = data.Nodes.nextIndex(1);
                StructNode n = new StructNode(id, v.mPoint.Location * scale) { Name = pc.Name ?? "", Guid = pc.Guid };
                IfcBoundaryNodeCondition c = pc.AppliedCondition;
                // Each direction counts as restrained whenever its stiffness is given at all,
                // whatever the value.
                if (c != null)
                    n.Restraint = new StructNodeRestraint(c.TranslationalStiffnessX != null, c.TranslationalStiffnessY != null, c.TranslationalStiffnessZ != null, c.RotationalStiffnessX != null, c.RotationalStiffnessY != null, c.RotationalStiffnessZ != null) { Name = c.Name };
                data.addNode(n);
                // Keyed by vertex so that members find their nodes through their topology; ids
                // keys the connection so that actions can find their target.
                nodes[v] = n;
                ids[pc] = id;
            }
            foreach (IfcStructuralMember m in Database.Entities.OfType<IfcStructuralMember>())
            {
                List<IfcVertexPoint> corners = new List<IfcVertexPoint>();
                IfcEdge edge = m.Topology<IfcEdge>();
                IfcFace face = m.Topology<IfcFace>();
                if (edge != null)
                    corners.AddRange(new[] { edge.mStart, edge.mEnd });
                else if (face != null)
                    foreach (IfcCartesianPoint p in face.mBounds.Count == 0 ? new List<IfcCartesianPoint>() : face.mBounds[0].mBound.mPolygon)
                        corners.Add(nodes.Keys.FirstOrDefault(v => v.mPoint == p || v.mPoint.Location.DistanceTo(p.Location) < Database.Tolerance));
                // Skips a member with fewer than two corners, or with any corner that is not a
                // read node.
                if (corners.Count < 2 || corners.Any(v => v == null || !nodes.ContainsKey(v)))
                    continue;
                int id;
                if (!int.TryParse(m.Description, out id) || data.Elements[id] != null)
                    id = data.Elements.nextIndex(1);
                StructPropSec sec;
                // Only curve members (edges) take a section; a surface member, or a curve member
                // with no tied profile, gets section 0.
                StructElem e = new StructElem(id, edge != null && sections.TryGetValue(m, out sec) ? sec.ID : 0, corners.Select(v => nodes[v].ID).ToArray()) { Name = m.Name ?? "", Guid = m.Guid };
                data.addElement(e);
                // Members share this map with connections; the keys are different entities, so
                // neither overwrites the other.
                ids[m] = id;
            }
            // Only groups whose predefined type is LOAD_CASE become cases; other groups and their
            // actions are skipped.
            foreach (IfcStructuralLoadGroup lc in Database.Entities.OfType<IfcStructuralLoadGroup>().Where(g => g.mPredefinedType == "LOAD_CASE"))
            {
                int caseId;
                if (!int.TryParse(lc.Description, out caseId) || data.Cases[caseId] != null)
                    caseId = data.Cases.nextIndex(1);
                data.Cases.Add(new StructLoadCase(caseId, lc.Name ?? "", StructLoadCase.typeFromIfc(lc.ActionSource), false) { Guid = lc.Guid });
                foreach (IfcStructuralAction a in lc.Actions)
                {
                    int target;
                    // Actions on items that were not read above are skipped.
                    if (a.mItem == null || !ids.TryGetValue(a.mItem, out target))
                        continue;
                    StructLoad load = null;
                    IfcStructuralLoadSingleForce f = a.mLoad as IfcStructuralLoadSingleForce;
                    IfcStructuralLoadLinearForce lf = a.mLoad as IfcStructuralLoadLinearForce;
                    // A single force on a point connection becomes a node load: forces scale by
                    // the force factor, moments by force times length, so a force scale of 1000
                    // with a length scale of 0.001 leaves a moment unchanged.
                    if (f != null && a is IfcStructuralPointAction && a.mItem is IfcStructuralPointConnection)
                        load = new StructLoadNode(target, caseId, 0, f.Force * force, f.Moment * (force * scale));
                    else if (lf != null && a is IfcStructuralCurveAction)
                    {
                        // The linear moment is read only when the linear force is zero.
                        Vector3d v = lf.LinearForce.IsZero ? lf.LinearMoment : lf.LinearForce;
                        // The first non-zero component picks the axis and is the only one kept:
                        // force (0, -5, 3) gives axis 1 and value -5; an all-zero vector falls to
                        // axis 2 with value 0.
                        int axis = System.Math.Abs(v.X) > 0 ? 0 : System.Math.Abs(v.Y) > 0 ? 1 : 2;
                        // The cast value is the axis, plus 3 for a moment: a moment about Y gives
                        // 4.
                        DIRECTION dir = (DIRECTION)(axis + (lf.LinearForce.IsZero ? 3 : 0));
                        // A force per length divides by the length scale; a moment per length is
                        // force times length over length, so only the force scale applies.
                        double unit = lf.LinearForce.IsZero ? force : force / scale;
                        load = new StructLoadBeamUDL(target, caseId, a.mGlobal ? AxisReference.GLOBAL : AxisReference.LOCAL, ((IfcStructuralCurveAction)a).mProjected, dir, unit * (axis == 0 ? v.X : axis == 1 ? v.Y : v.Z));
                    }
                    if (load == null)
                        continue;
                    // Loads take their numbers from the single total list, not per case.
                    load.ID = data.LoadTotal.nextIndex(1);
                    load.Name = a.Name ?? "";
                    data.LoadTotal.Add(load);
                }
            }
        }

        /// <summary>
        /// One material for each IfcMaterial and one section (named, its shape from the profile)
        /// for each profile that objects are tied to, numbered from the tie's Description where
        /// that number is free; the objects each with the section they are tied to. An IFC4 tie
        /// holds a material profile set (profile and material); IFC2X3 ties the profile's
        /// properties and the material apart.
        /// </summary>
        private Dictionary<IfcObjectDefinition, StructPropSec> ReadSections(StructDatabase data)
        {
            Dictionary<IfcMaterial, StructMaterial> materials = new Dictionary<IfcMaterial, StructMaterial>();
            Dictionary<IfcProfileDef, StructPropSec> profiles = new Dictionary<IfcProfileDef, StructPropSec>();
            Dictionary<IfcObjectDefinition, StructPropSec> sections = new Dictionary<IfcObjectDefinition, StructPropSec>();
            Dictionary<IfcObjectDefinition, StructMaterial> tied = new Dictionary<IfcObjectDefinition, StructMaterial>();
            foreach (IfcRelAssociates rel in Database.Entities.OfType<IfcRelAssociates>())
            {
                IfcRelAssociatesMaterial rm = rel as IfcRelAssociatesMaterial;
                IfcRelAssociatesProfileProperties rp = rel as IfcRelAssociatesProfileProperties;
                // Only the first material profile of a set is read; the rest of the set is
                // ignored.
                IfcMaterialProfileSet set = rm == null ? null : rm.mMaterial as IfcMaterialProfileSet;
                IfcMaterialProfile mp = set != null ? set.mProfiles.FirstOrDefault() : rm == null ? null : rm.mMaterial as IfcMaterialProfile;
                IfcProfileDef profile = mp != null ? mp.mProfile : rp != null && rp.mProperties != null ? rp.mProperties.mProfile : null;
                // The material comes from the material profile when there is one, otherwise
                // straight from a material tie; a profile properties tie yields none.
                IfcMaterial im = mp != null ? mp.mMaterial : rm == null ? null : rm.mMaterial as IfcMaterial;
                StructMaterial material = null;
                // One StructMaterial per IfcMaterial, however many ties name it.
                if (im != null && !materials.TryGetValue(im, out material))
                {
                    materials[im] = material = new StructMaterial(data.Materials.nextIndex(1), im.mName);
                    data.Materials.Add(material);
                }
                StructPropSec sec = null;
                // A profile yields a section only when Parse returns a shape for its Shape text,
                // and each profile makes at most one section.
                StructBaseProperties shape = profile == null ? null : StructBaseProperties.Parse(profile.Shape());
                if (shape != null && !profiles.TryGetValue(profile, out sec))
                {
                    int id;
                    // Unlike nodes, elements and cases, a Description of zero or less is also
                    // refused here.
                    if (!int.TryParse(rel.Description, out id) || id <= 0 || data.Sections[id] != null)
                        id = data.Sections.nextIndex(1);
                    // The name falls back from the profile to the material profile or the
                    // properties, then to empty; rp is non-null whenever mp is null here, since
                    // the profile came from one of them.
                    profiles[profile] = sec = new StructPropSec(id, profile.mName ?? (mp != null ? mp.mName : rp.mProperties.mName) ?? "") { GGLibProfile = shape };
                    data.Sections.Add(sec);
                }
                // A later tie for the same object replaces the section or material recorded for
                // it.
                foreach (IfcObjectDefinition o in rel.RelatedObjects)
                {
                    if (sec != null)
                        sections[o] = sec;
                    if (material != null)
                        tied[o] = material;
                }
            }
            // Materials reach sections only here, after every tie is read, so IFC2X3's separate
            // material tie joins its profile tie through the shared object; a section shared by
            // several objects takes the material of whichever such object the loop meets first.
            foreach (KeyValuePair<IfcObjectDefinition, StructPropSec> s in sections)
                if (s.Value.mMaterial == null && tied.ContainsKey(s.Key))
                    s.Value.mMaterial = tied[s.Key];
            return sections;
        }
    }
}
