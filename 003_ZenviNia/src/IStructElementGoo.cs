/*
 * Grasshopper geometric goo that is serializable and returns a StructElem on request.
 */
using ZenviNia.Structure.Elements;
using GH_IO;
using Grasshopper.Kernel.Types;

internal interface IStructElementGoo : IGH_GeometricGoo, IGH_Goo, GH_ISerializable
{
  StructElem GetStructElement();
}
