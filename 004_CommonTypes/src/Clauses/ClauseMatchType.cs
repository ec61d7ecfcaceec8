/*
 * Lists the comparison kinds a clause can use. They are numbered from None (0) upward in declared
 * order, so Equals is 1, and inserting a member renumbers every member after it.
 */
namespace CommonTypes.Clauses
{
  public enum ClauseMatchType
    {
      None,
      Equals,
      LessThan,
      GreaterThan,
      LessThanOrEqual,
      GreaterThanOrEqual,
      NotEqual,
      NotEmpty,
      Contains,
      ContainsAND,
      NotContains,
      Range,
      NotInRange,
      ListMatch,
      ListMatchOrNull,
      NotListMatch,
      SubSelect,
      NotSubSelect,
      IsNull,
      IsNotNull,
      StartsWith,
      DummyInt,
      DummyString,
      Path,
      Dummy,
      SubItemMatch
    }
}
