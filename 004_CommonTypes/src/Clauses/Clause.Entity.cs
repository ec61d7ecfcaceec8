using System.Globalization;
using System.Text;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Clauses
{
	/// <summary>
	/// One search condition: a field, the values to match and how to match them. Values are kept
	/// as text; numbers are written with the invariant culture.
	/// </summary>
	public class Clause
	{
		public ClauseEntity Entity;
		public StringCollection Value = new StringCollection();
		public ClauseMatchType MatchType;

		public Clause() { }

		/// <summary>
		/// Matches the field for equality with the number.
		/// </summary>
		public Clause(ClauseEntity entity, long value)
			: this(entity, value, ClauseMatchType.Equals)
		{ }

		public Clause(ClauseEntity entity, long value, ClauseMatchType matchType)
		{
			this.Entity = entity;
			this.Value.Add(value.ToString(CultureInfo.InvariantCulture));
			this.MatchType = matchType;
		}

		/// <summary>
		/// The string is one value, also when it contains commas.
		/// </summary>
		public Clause(ClauseEntity entity, string value, ClauseMatchType matchType)
		{
			this.Entity = entity;
			this.Value.Add(value);
			this.MatchType = matchType;
		}

		/// <summary>
		/// The collection is stored as it is, not copied.
		/// </summary>
		public Clause(ClauseEntity entity, StringCollection values, ClauseMatchType matchType)
		{
			this.Entity = entity;
			this.Value = values;
			this.MatchType = matchType;
		}

		public Clause(ClauseEntity entity, IntCollection values, ClauseMatchType matchType)
		{
			this.Entity = entity;
			foreach (int value in values)
			{ this.Value.Add(value.ToString(CultureInfo.InvariantCulture)); }
			this.MatchType = matchType;
		}

		public Clause(ClauseEntity entity, LongCollection values, ClauseMatchType matchType)
		{
			this.Entity = entity;
			foreach (long value in values)
			{ this.Value.Add(value.ToString(CultureInfo.InvariantCulture)); }
			this.MatchType = matchType;
		}

		/// <summary>
		/// A clause without values takes no part in a query; match types that need no value, such
		/// as IsNotNull, are given a dummy one.
		/// </summary>
		public bool IsEmpty()
		{
			return Value.Count == 0;
		}

		/// <summary>
		/// The copy has its own value list.
		/// </summary>
		public Clause Clone()
		{
			Clause clause = new Clause();
			clause.Entity = Entity;
			clause.MatchType = MatchType;
			clause.Value.Add(Value);
			return clause;
		}

		public string ToXml()
		{
			StringBuilder builder = new StringBuilder("<clause entity=\"" + this.Entity.ToString() + "\" matchtype=\"" + this.MatchType.ToString() + "\">");
			foreach (string value in Value)
			{
				builder.Append("<value>" + Utils.EncodeValue(value) + "</value>");
			}
			builder.Append("</clause>");
			return builder.ToString();
		}
	}
}
