/*
 * Declares an empty internal class with no members.
 */
namespace ZenviNia.Components
{
    internal class calleVexComponents
    {
    }
}
