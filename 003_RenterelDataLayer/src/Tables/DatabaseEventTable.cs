/*
 * Records database events: AddEvent builds a DatabaseEvent from the caller's guid, code and data,
 * stamps it with the current UTC time and inserts it with keepCM false, while LastPollId is left
 * to the subclass.
 */
using System;

using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Data;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables
{
	public abstract class DatabaseEventTable : DatabaseEventTableBase
	{
        public void AddEvent(string guid, string eventCode, string eventData)
        {
            DatabaseEvent e = new DatabaseEvent();
            e.EventCode=eventCode;
            e.EventData=eventData;
            e.Guid = guid;
            e.Timestamp = new CommonTypes.Entities.DateTime(System.DateTime.UtcNow);
            Insert(e, false);
        }

        public abstract int LastPollId();

		protected DatabaseEventTable(Administratie database) : base(database) { }
	}
}
