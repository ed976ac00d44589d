/*
 * Names the kinds of structural list, from nodes and elements to areas and regions.
 */
namespace ZenviNia.Structure.StructLists
{
    public enum StructListType { NODE, ELEMENT, MEMBER, CASE, LINE, AREA, REGION }
}
