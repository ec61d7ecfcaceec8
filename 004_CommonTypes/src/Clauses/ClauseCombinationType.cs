/*
 * How clauses combine: And (0, the default), Or, or None.
 */
namespace CommonTypes.Clauses
{
  public enum ClauseCombinationType
  {
      And, 
      Or,
      None
  }
}
