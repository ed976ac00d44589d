/*
 * Minimal contracts: combo candidates expose an integer ID, and structural materials expose a
 * name.
 */
namespace ZenviNia.GH.Structure
{
  public interface IGH_ComboCandidate
  {
    int ID { get; }
  }

  public interface IGH_StructMaterial
  {
    string Name { get; }
  }
}
