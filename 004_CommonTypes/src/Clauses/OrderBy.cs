using System.Globalization;
using MelriNor;

namespace CommonTypes.Clauses
{
	/// <summary>
	/// One sort key of a query.
	/// </summary>
	public class OrderBy
	{
		public ClauseEntity Entity;
		public Direction SortingOrder;

		public OrderBy() { }

		public OrderBy(ClauseEntity entity)
		{	this.Entity = entity; }

		public OrderBy(ClauseEntity entity, Direction sortingOrder)
		{
			this.Entity = entity;
			this.SortingOrder = sortingOrder;
		}

		public string ToXml()
		{
			return "<orderby entity=\"" + this.Entity.ToString() + "\" direction=\"" + this.SortingOrder.ToString() + "\" />";
		}

		/// <summary>
		/// "entity,direction" as enum numbers, e.g. "5,1"; free of the tab and semicolon that
		/// SortStack puts around it.
		/// </summary>
		public string SerializeToString()
		{
			return ((int)Entity).ToString(CultureInfo.InvariantCulture) + "," + ((int)SortingOrder).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Text without a comma leaves the sort key unchanged.
		/// </summary>
		public void UnserializeFromString(string s)
		{
			string[] parts = s.Split(',');
			if (parts.Length > 1)
			{
				Entity = (ClauseEntity)Conversions.StringToInt(parts[0]);
				SortingOrder = (Direction)Conversions.StringToInt(parts[1]);
			}
		}
	}
}
