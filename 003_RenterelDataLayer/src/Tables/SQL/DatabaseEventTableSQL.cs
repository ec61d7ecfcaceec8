/*
 * Event table for SQL. Row allocation and polling both read MAX(id) from DatabaseEvent, and flag
 * deletes are turned into hard deletes.
 */
using System;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL
{
	public class DatabaseEventTableSQL : DatabaseEventTableSQLBase
	{
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
           // ISNULL makes an empty table report 1, so the first value returned is 2. If the
           // highest id is 41, the result is 42.
           object lastid = Database.ExecuteScalarSql("SELECT ISNULL(MAX([id]),1) FROM [DatabaseEvent]");

            if (lastid == null)
            {
                return 1;
            }

            return Convert.ToInt32(lastid, System.Globalization.CultureInfo.InvariantCulture) + 1;
        }

        internal override string FlagDeleteCommand(IntCollection ids)
        {
            return this.DeleteCommand(ids);
        }

        public override int LastPollId()
        {
            // ISNULL makes an empty table give 0 here, unlike the 1 used in AllocateRows.
            object id = Database.ExecuteScalarSql("SELECT ISNULL(MAX([id]),0) FROM [DatabaseEvent]");

            if (id == null)
            {
                return 0;
            }

            return Convert.ToInt32(id, System.Globalization.CultureInfo.InvariantCulture);
        }

        public DatabaseEventTableSQL(Administratie database)
            : base(database)
        {
        }
	}
}
