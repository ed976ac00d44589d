/*
 * Declares a response-spectrum object holding only what StructObj holds, with default, copy and
 * id-and-name constructors.
 */
using Ifc = ZenviNia.Ifc;

namespace ZenviNia.Structure.StructLoads
{
    public class ResponseSpectra : StructObj
    {
        public ResponseSpectra() { }
        public ResponseSpectra(ResponseSpectra x) : base(x) { }
        public ResponseSpectra(int id, string name) : base(id, name) { }
    }
}
