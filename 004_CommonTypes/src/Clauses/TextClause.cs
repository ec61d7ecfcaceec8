/*
 * Builds a clause from one entity, one value appended to Value, and a match type.
 */
using MelriNor.Data;

namespace CommonTypes.Clauses
{
	public class TextClause : Clause
	{
		public TextClause(ClauseEntity entity, string value, ClauseMatchType matchType)
		{
			this.Entity = entity;
			this.Value.Add(value);
			this.MatchType = matchType;
		}
	}
}
