/*
 * Alfabetisch (0) is the default; Numeriek is 1.
 */
namespace CommonTypes
{
  public enum SortMode
  {
    Alfabetisch,
    Numeriek
  }
}
