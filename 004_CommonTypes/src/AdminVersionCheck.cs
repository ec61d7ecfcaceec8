/*
 * Three-state value No, OK or Check, numbered 0 to 2 in that order.
 */
namespace CommonTypes
{
  public enum AdminVersionCheck
  {
    No,
    OK,
    Check
  }
}
