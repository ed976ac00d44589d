/// <summary>
/// Internal enumeration of three kinds: First is 0, Second is 1 and Third is 2.
/// </summary>
internal enum FilterKind
{
  First,
  Second,
  Third,
}
