/*
 * Writes database events tagged with this business layer instance's Guid and reads back events
 * written by other instances after a given poll id.
 */
namespace Renterel.BusinessLayer.RenterelObjects
{
    using System;

	using Renterel.DataLayer.Tables;
	using Renterel.BusinessLayer.RenterelObjects;
	using CommonTypes.Clauses;
    using CommonTypes.Data;
    using CommonTypes.Entities;

	public class DatabaseEvent : DatabaseEventBase
	{
		public DatabaseEvent(Administratie blRoot, DatabaseEventTable table) : base(blRoot, table)
		{
		}

		internal void AddEvent(string eventCode, string eventData)
        {
			this.DLTable.AddEvent(this.Administratie.BusinessLayer.InstanceGuid, eventCode, eventData);
		}

		public DatabaseEventCollection GetEvents(int pollId)
		{
			DatabaseEventCollection items = new DatabaseEventCollection();
			try {
				Query query = new Query();
				query.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, pollId, ClauseMatchType.GreaterThan));
				// Events written by this instance are left out, so an instance never receives its
				// own events.
				query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Guid, this.Administratie.BusinessLayer.InstanceGuid, ClauseMatchType.NotEqual));
				query.OrderBy.Add(new OrderBy(ClauseEntity.ID));
				items = this.Select(query);
			}
			catch (Exception) {
			}
			return items;
		}

		public int LastPollId()
		{
			return this.DLTable.LastPollId();
		}

		internal void Cleanup()
		{
			// Removes every event by truncating the table.
			this.DLTable.TruncateTable();
		}

        public override bool IsDuplicate(CommonTypes.Entities.DatabaseEvent item) {
            return false;
        }
    }
}
