/*
 * Colours a coarse mesh of a Brep by height measured relative to a given plane. A copy of the Brep
 * is re-expressed in the plane's coordinates and meshed, and each vertex gets a colour from its
 * depth below the top. The mesh is then changed back with the reverse basis change.
 */
using Rhino.Geometry;
using System.Linq;
using Ifc = ZenviNia.Ifc;

namespace ZenviNia.Structure
{
    internal class BrepContourMesh : StructObj
    {
        internal Mesh Mesh = new Mesh();
        internal Brep m_brep;
        internal Plane m_plane;
        public BrepContourMesh() { }
        internal BrepContourMesh(Brep brep, Plane plane)
        {
            m_plane = plane;
            m_brep = brep.DuplicateBrep();
            m_brep.Transform(Transform.ChangeBasis(Plane.WorldXY, plane));
            Mesh[] apMesh = Mesh.CreateFromBrep(m_brep, MeshingParameters.Coarse);
            BoundingBox bb = m_brep.GetBoundingBox(false);
            double limMax = bb.Max.Z;
            double range = (limMax - bb.Min.Z);
            if (apMesh != null)
            {
                for (int i = 0; i < apMesh.Length; i++)
                    Mesh.Append(apMesh[i]);
                for (int i = 0; i < Mesh.Vertices.Count; i++)
                    Mesh.VertexColors.Add(ggBasic.contourColour(((limMax - Mesh.Vertices[i].Z)) / range));
            }
            Mesh.Transform(Transform.ChangeBasis(plane, Plane.WorldXY));
        }
    }
}
