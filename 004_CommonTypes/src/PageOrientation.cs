/*
 * Portrait is 0 and therefore the default; Undefined is 2, not 0.
 */
namespace CommonTypes
{
  public enum PageOrientation
    {
        Portrait,
        Landscape,
        Undefined
  }
}
