/*
 * Anders is 0 and Balans is set to 4, so VerliesWinst is 5.
 */
namespace CommonTypes
{
  public enum BalansVW
  {
    Anders,
    Balans = 4,
    VerliesWinst
  }
}
