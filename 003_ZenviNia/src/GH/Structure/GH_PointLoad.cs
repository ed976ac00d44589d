/*
 * Wraps an IStructPointLoad in Grasshopper's GH_Goo container so point loads can pass between
 * Grasshopper components. Duplicate goes through DuplicatePointLoad and the copy constructor, and
 * ToString returns an empty string when no load is held.
 */
using System.Security;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using GH_IO.Serialization;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Rhino.Geometry.Collections;

namespace ZenviNia.GH.Structure
{
    public class GH_PointLoad : GH_Goo<IStructPointLoad>
    {
        public GH_PointLoad(IStructPointLoad pl)
        {
            this.Value = pl;
        }
        public GH_PointLoad(GH_PointLoad pl) {            
            // Copies only the reference, so the duplicate and the original wrap the same load
            // object and changes to that load show through both.
            this.Value = pl.Value;
         }

        public GH_PointLoad DuplicatePointLoad()
        {
            return new GH_PointLoad(this);
        }

        public override IGH_Goo Duplicate()
        {
            return DuplicatePointLoad();
        }
        public override bool IsValid {get { return true; } }         
        
        public override string ToString()
        {
            if (this.Value != null)
                return Value.ToString();
            return "";
        }
        public override string TypeDescription
        {
            get { return "A structural point\nloadassociated with a GG_Model."; }
        }
        public override string TypeName
        {
            get { return "Struct_GG_PointLoad"; }
        }
    }
}
