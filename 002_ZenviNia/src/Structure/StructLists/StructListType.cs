/*
 * Defines one enum of seven named constants for grouping structure lists.
 */
namespace ZenviNia.Structure.StructLists
{
    /// <summary>
    /// No values are given, so NODE is 0 and REGION 6.
    /// </summary>
    public enum StructListType { NODE, ELEMENT, MEMBER, CASE, LINE, AREA, REGION }
}
