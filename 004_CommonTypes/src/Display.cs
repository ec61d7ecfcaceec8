/*
 * Display lengths Short (0, the default), Normal and Long.
 */
namespace CommonTypes
{
  public enum Display
    {
      Short,
      Normal,
      Long
  }
}
