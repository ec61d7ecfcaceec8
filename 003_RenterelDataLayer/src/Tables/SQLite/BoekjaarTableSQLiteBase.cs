using System;
using System.Data;
using System.Text;
using System.Globalization;
using MelriNor;
using MelriNor.Data;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using System.Collections.Generic;

namespace Renterel.DataLayer.Tables.SQLite
{
	/// <summary>
	/// SQLite specific part of BoekjaarTable.
	/// </summary>
	public abstract partial class BoekjaarTableSQLiteBase : BoekjaarTable
	{
		/// <summary>
		/// Instantiates a BoekjaarTableSQLiteBase class.
		/// </summary>
		/// <param name="database">The administratie database object.</param>
		protected BoekjaarTableSQLiteBase(Administratie database) : base(database)
		{
		}

		/// <summary>
		/// Executes a SELECT * against the database.
		/// </summary>
		/// <returns>A rawtable.</returns>
		public override RawTable SelectAllRaw()
		{
			// Reads every row of the boekjaar table, including rows flagged as deleted.
			return SelectAllRaw("boekjaar");
		}

		/// <summary>
		/// Gets a limited column list as a collection for use when selecting by query.
		/// </summary>
		/// <param name="q">The query to use for selecting.</param>
		/// <param name="count">The number of entities to retrieve (0 for all).</param>
		/// <returns>BaseEntityCollection of the selected records.</returns>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			// Loads only the ids matching the query, which is lighter than Select when the caller
			// needs keys alone. A count of 0 means no limit.
			HierarchicalBaseEntityCollection res = new HierarchicalBaseEntityCollection();
			SearchCommand batchCmd =
				Database.GetSearchCommand("[boekjaar]", Mode.Normal, Database);
			batchCmd.Count = count;
			QueryProcessor qp = GetClauseProcessor();

			// Only id is selected, so each row becomes a bare HierarchicalBaseEntity with no other
			// fields filled.
			batchCmd.SelectFields.Add("[boekjaar].id");

			// Init must run before ProcessQuery so the processor sees the command with its select
			// fields, table and count already set.
			qp.Init(batchCmd);
			qp.ProcessQuery(batchCmd, q);

			DataSet ds = Database.ExecuteSql(batchCmd.GenerateSql());

			// processing
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					if (ds.Tables.Count > 0)
					{
						foreach (DataRow dr in ds.Tables[0].Rows)
						{
							// The id is read without a DBNull check, so this relies on every
							// returned row having a non-null id.
							HierarchicalBaseEntity temp = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
							res.Add(temp);
						}
					}
				}
				// The DataSet is disposed only when it is non-null; a null result leaves res
				// empty.
				ds.Dispose();
			}

			// An empty result always gives a fresh empty collection.
			if (res.Count == 0)
			{
				return new HierarchicalBaseEntityCollection();
			}
			return res;
		}

		/// <summary>
		/// Selects records using a query with an optional maximum specified.
		/// </summary>
		/// <param name="q">The query.</param>
		/// <param name="count">The number of entities to retrieve (0 for all).</param>
		/// <returns>A BoekjaarCollection.</returns>
		public override BoekjaarCollection Select(Query q, int count)
		{
			BoekjaarCollection res = new BoekjaarCollection();
			SearchCommand batchCmd =
				Database.GetSearchCommand("[boekjaar]", Mode.Normal, Database);
			batchCmd.Count = count;
			QueryProcessor qp = GetClauseProcessor();

			qp.Init(batchCmd);
			qp.ProcessQuery(batchCmd, q);

			// The SQL comes from the search command, which merges the query's where, order and
			// group parts.
			DataSet ds = Database.ExecuteSql(batchCmd.GenerateSql());
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					res = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}

			if (res.Count == 0)
			{
				return new BoekjaarCollection();
			}
			return res;
		}


        /// <summary>
        /// Selects a boekjaar with the list of ids.
        /// </summary>
        /// <param name="ids">The list of ids to select.</param>
        /// <param name="deleted">Include deleted</param>
        /// <returns>A BoekjaarCollection.</returns>
        public override BoekjaarCollection Select(IntCollection ids, bool deleted)
        {
            // An empty id list returns at once, before any SQL is built.
            if (ids.Count == 0)
            {
                return new BoekjaarCollection();
            }
            BoekjaarCollection res = new BoekjaarCollection();
            StringBuilder sqlText = new StringBuilder();
            sqlText.Append("SELECT [boekjaar].*\r\n");
            sqlText.Append("FROM [boekjaar]\r\n");

            // The ids are written into the SQL through IntCollection.ToString; for example ids 3
            // and 7 are expected to give "WHERE id IN(3,7)".
            sqlText.Append("WHERE id IN(" + ids.ToString() + ")");
            // Unless deleted is true, rows flagged deleted = 1 are left out.
            if (!deleted)
            {
                sqlText.Append(" AND deleted = 0");
            }
            sqlText.Append(";\r\n");

            DataSet ds = Database.ExecuteSql(sqlText.ToString());
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                        res = DataTableToCollection(ds.Tables[0]);
                }
                ds.Dispose();
            }
            if (res.Count == 0)
            {
                return new BoekjaarCollection();
            }

            return res;
        }

        /// <summary>
        /// DataTableToCollection overload to fetch complete shallow entities.
        /// </summary>
        /// <param name="dt1">The first datatable to convert to a collection.</param>
        /// <param name="dt2">The second datatable.</param>
		/// <returns>The collection.</returns>
		internal BoekjaarCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            // dt2 is ignored; only the first table is converted.
            return this.DataTableToCollection(dt1);
        }

		/// <summary>
		/// Empty All Records from the boekjaar table.
		/// </summary>
		public override void TruncateTable()
		{
			// Removes every row, including flagged-deleted ones. The [keys] entry used by
			// AllocateRows is not reset here.
			Database.ExecuteNonQuerySql("DELETE FROM [boekjaar]");
		}

		/// <summary>
		/// Converts a DataRow to a BoekjaarEntity object.
		/// </summary>
		/// <param name="dr">The DataRow to convert.</param> 
		/// <param name="entity">The entity(optional).</param>
		/// <returns>A BoekjaarEntity entity.</returns>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			// Each column is read only if the row has it, so partial selects such as id-only or
			// grouped results map without errors. Fields whose column is missing keep the entity's
			// current values.
			Boekjaar res = (Boekjaar)entity;
			object temp;

			// A missing or null id becomes 0.
			entity.ID = (dr.Table.Columns.Contains("id")) ? (((dr["id"] != DBNull.Value) ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0)) : 0;

			if (dr.Table.Columns.Contains("jaar"))
			{
				temp = dr["jaar"];
				res.Jaar = ((temp != DBNull.Value) ? Convert.ToInt32(temp, CultureInfo.InvariantCulture) : 0);
			}


			if (dr.Table.Columns.Contains("description"))
			{
				temp = dr["description"];
				// Trailing spaces are trimmed from description, and a null value stays null rather
				// than becoming an empty string.
				res.Description = ((temp != DBNull.Value) ? temp.ToString().TrimEnd(' ') : null);
			}


			if (dr.Table.Columns.Contains("actief"))
			{
				temp = dr["actief"];
				// actief and lock are cast straight to Boolean, so the provider must return bool
				// for these columns; a value of any other type would throw.
				res.Actief = ((temp != DBNull.Value) ? (Boolean)temp : false);
			}


			if (dr.Table.Columns.Contains("deleted"))
			{
				temp = dr["deleted"];
				// deleted is read as an int flag: 0 means live and 1 means flagged, the same
				// values the flag-delete and undelete commands test for.
				res.Deleted = ((temp != DBNull.Value) ? Convert.ToInt32(temp, CultureInfo.InvariantCulture) : 0);
			}


			if (dr.Table.Columns.Contains("startdatum"))
			{
				temp = dr["startdatum"];
				res.StartDatum = ((temp != DBNull.Value) ? new Date((System.DateTime)temp) : (Date)null);
			}


			if (dr.Table.Columns.Contains("einddatum"))
			{
				temp = dr["einddatum"];
				res.EindDatum = ((temp != DBNull.Value) ? new Date((System.DateTime)temp) : (Date)null);
			}


			if (dr.Table.Columns.Contains("factuurnummer"))
			{
				temp = dr["factuurnummer"];
				res.FactuurNummer = ((temp != DBNull.Value) ? Convert.ToInt32(temp, CultureInfo.InvariantCulture) : 0);
			}


			if (dr.Table.Columns.Contains("bonnummer"))
			{
				temp = dr["bonnummer"];
				res.BonNummer = ((temp != DBNull.Value) ? Convert.ToInt32(temp, CultureInfo.InvariantCulture) : 0);
			}


			if (dr.Table.Columns.Contains("ordernummer"))
			{
				temp = dr["ordernummer"];
				res.OrderNummer = ((temp != DBNull.Value) ? Convert.ToInt32(temp, CultureInfo.InvariantCulture) : 0);
			}


			if (dr.Table.Columns.Contains("lock"))
			{
				temp = dr["lock"];
				res.Lock = ((temp != DBNull.Value) ? (Boolean)temp : false);
			}


			if (dr.Table.Columns.Contains("modified"))
			{
				temp = dr["modified"];
				// modified and created are marked as UTC, the same clock the flag-delete and
				// undelete commands use when they stamp modified.
				res.Modified = ((temp != DBNull.Value) ? new CommonTypes.Entities.DateTime((System.DateTime)temp, DateTimeKind.Utc) : (CommonTypes.Entities.DateTime)null);
			}


			if (dr.Table.Columns.Contains("created"))
			{
				temp = dr["created"];
				res.Created = ((temp != DBNull.Value) ? new CommonTypes.Entities.DateTime((System.DateTime)temp, DateTimeKind.Utc) : (CommonTypes.Entities.DateTime)null);
			}


			// These columns are processed by the QueryProcessor.
			if (dr.Table.Columns.Contains("cnt"))
			{
				res.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			}
			return entity;
		}

		/// <summary>
		/// Converts a BoekjaarEntity to a SQL insert script.
		/// </summary>
		/// <param name="item">The BoekjaarEntity object to be inserted.</param>
		/// <param name="keepCM">Keep the current modified and created values (or let then be overwritten).</param>
		/// <returns>The sql script.</returns>
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sqlText = new StringBuilder();
			Boekjaar temp = (Boekjaar)item;

			sqlText.Append("INSERT INTO [boekjaar] (");

			// Passing true asks InsertUpdateValues for the insert form. The column list and value
			// list come from the same collection in the same order, so each value lines up with
			// its column.
			var v = this.InsertUpdateValues(temp, true, keepCM);

			bool first = true;
			foreach (KeyValuePair<string, string> kvp in v)
			{
				if (first)
				{
					sqlText.Append(kvp.Key);
					first = false;
				}
				else
				{
					sqlText.Append("," + kvp.Key);
				}
			}
			sqlText.Append(") VALUES (");

			first = true;
			foreach (KeyValuePair<string, string> kvp in v)
			{
				if (first)
				{
					sqlText.Append(kvp.Value);
					first = false;
				}
				else
				{
					sqlText.Append("," + kvp.Value);
				}
			}
			sqlText.Append(");");
			return sqlText.ToString();
		}

		/// <summary>
		/// Column-to-SQL-literal map shared by INSERT and UPDATE. The dates keep only their
		/// year-month-day part; created is written only on insert unless keepCM is set.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(Boekjaar actualItem, bool insert, bool keepCM)
		{
			Dictionary<string, string> v = new Dictionary<string, string>();
			v.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			v.Add("[jaar]", actualItem.Jaar.ToString(CultureInfo.InvariantCulture));
			v.Add("[description]", Database.EscapeString(actualItem.Description));
			v.Add("[actief]", actualItem.Actief ? "1" : "0");
			v.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			v.Add("[startdatum]", actualItem.StartDatum == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.StartDatum.Value).Substring(0, 10)));
			v.Add("[einddatum]", actualItem.EindDatum == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.EindDatum.Value).Substring(0, 10)));
			v.Add("[factuurnummer]", actualItem.FactuurNummer.ToString(CultureInfo.InvariantCulture));
			v.Add("[bonnummer]", actualItem.BonNummer.ToString(CultureInfo.InvariantCulture));
			v.Add("[ordernummer]", actualItem.OrderNummer.ToString(CultureInfo.InvariantCulture));
			v.Add("[lock]", actualItem.Lock ? "1" : "0");
			if (keepCM)
			{
				v.Add("[created]", actualItem.Created == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Created.Value)));
				v.Add("[modified]", actualItem.Modified == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Modified.Value)));
			}
			else
			{
				if (insert)
				{
					v.Add("[created]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
				}
				v.Add("[modified]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
			}
			return v;
		}

		/// <summary>
		/// Converts a BoekjaarEntity to a SQL update script.
		/// </summary>
		/// <param name="item">The BoekjaarEntity object to be updated.</param>
		/// <param name="keepCM">Keep the current modified and created values (or let then be overwritten).</param>
		/// <returns>The sql script.</returns>
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sqlText = new StringBuilder();
			Boekjaar temp = (Boekjaar)item;

			sqlText.Append("UPDATE [boekjaar] SET ");

			// Passing false asks for the update form. The WHERE uses item.ID, so an entity with ID
			// 0 updates no row unless a row with id 0 exists.
			var v = this.InsertUpdateValues(temp, false, keepCM);

			bool first = true;
			foreach (KeyValuePair<string, string> kvp in v)
			{
				if (first)
				{
					sqlText.Append(kvp.Key + " = " + kvp.Value);
					first = false;
				}
				else
				{
					sqlText.Append("," + kvp.Key + " = " + kvp.Value);
				}
			}
			sqlText.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");
			return sqlText.ToString();
		}

		/// <summary>
		/// Converts a BoekjaarEntity to a SQL delete script.
		/// </summary>
		/// <param name="ids">The ids of the entries to be removed.</param>
		/// <returns>The sql script.</returns>
		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sqlText = new StringBuilder();
			// Physically removes rows whatever their deleted flag is. For a soft delete use
			// FlagDeleteCommand.
			sqlText.Append("DELETE FROM [boekjaar] WHERE id IN (" + ids.ToString() + ");\r\n");
			return sqlText.ToString();
		}

		/// <summary>
		/// Converts a BoekjaarEntity to a SQL undelete script.
		/// </summary>
		/// <param name="ids">The ids of the entries to be undeleted.</param>
		/// <returns>The sql script.</returns>
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sqlText = new StringBuilder();
			//Update
			sqlText.Append("Update [boekjaar] SET deleted=0, [modified]=" +
				DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) +
				" WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
			return sqlText.ToString();
		}

		/// <summary>
		/// Converts a BoekjaarEntity to a SQL purge script.
		/// </summary>
		/// <returns>The sql script.</returns>
		internal override string PurgeCommand()
		{
			StringBuilder sqlText = new StringBuilder();
			// Purge removes only rows already flagged deleted = 1.
			sqlText.Append("DELETE FROM [boekjaar] WHERE deleted=1;\r\n");
			return sqlText.ToString();
		}

		/// <summary>
		/// Converts a BoekjaarEntity to a SQL flag delete script (changes deleted field from 0 to 1).
		/// </summary>
		/// <param name="ids">The ids of the entries to be flag deleted.</param>
		/// <returns>The sql script.</returns>
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sqlText = new StringBuilder();
			//Update
			sqlText.Append("Update [boekjaar] SET deleted=1, [modified]=" +
				DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) +
				" WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
			return sqlText.ToString();
		}

		/// <summary>
		/// Gets the clause-processor;
		/// </summary>
		/// <returns>The clause-processor.</returns>
		protected override QueryProcessor GetClauseProcessor()
		{
			return new BoekjaarQueryProcessorSQLite();
		}

		/// <summary>
		/// Pre-allocates a block of rows in the table and returns the starting row.
		/// Note that the rows numbers are only a guideline and aren't guaranteed to be
		/// unused by other users - this is only really useful as a starting point for a
		/// bulk import to promote better performance.
		/// </summary>
		/// <param name="tableName">The table from which to allocate rows.</param>
		/// <param name="rowsToAllocate">The number of rows to allocate.</param>
		/// <returns>The row number of the start of the block.</returns>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			// Asking for zero rows returns 0 without reading or creating a [keys] row.
			if (rowsToAllocate == 0)
				return 0;

			int lastId = 0;
			object o = null;

			// get the last value from the keys table
			o = Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" +
				DataLayer.Database.EscapeString(tableName));

			// The first allocation for a table creates its [keys] row starting at 0.
			if (o == null)
			{
				Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" +
					DataLayer.Database.EscapeString(tableName) + ", 0)");
				lastId = 0;
			}
			else
				lastId = Convert.ToInt32(o, CultureInfo.InvariantCulture);

			// Example: with lastvalue 100 and 50 rows requested, the block is ids 101 to 150.
			int nextId = lastId + rowsToAllocate;
			// Brackets are doubled so that the table name quotes as a single identifier.
			string quotedTable = "[" + (tableName ?? string.Empty).Replace("]", "]]") + "]";

			// Check for gaps in the allocated block.
			int gapCount = 0;
			// Counts rows already inside the proposed block; any hit means lastvalue is behind the
			// table.
			o = Database.ExecuteScalarSql("SELECT COUNT(*) FROM " + quotedTable + " WHERE id>" +
				lastId + " AND id <=" + nextId);
			if (o != null)
				gapCount = Convert.ToInt32(o, CultureInfo.InvariantCulture);

			// If the block is not empty, the lastId value is out of
			// sync with the table (this can happen with pre-allocation of IDs).
			// So get the MAX(id) from the specified table.
			if (gapCount > 0)
			{
				// Restarts the block after the highest existing id. MAX on an empty table returns
				// DBNull, which Convert.ToInt32 turns into 0.
				o = Database.ExecuteScalarSql("SELECT MAX(id) FROM " + quotedTable);

				if (o != null)
					lastId = Convert.ToInt32(o, CultureInfo.InvariantCulture);

			}

			// Save the changed last value back.
			Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" +
				(lastId + rowsToAllocate).ToString() + " WHERE [tablename]=" +
				DataLayer.Database.EscapeString(tableName));

			// Return the next starting value,
			lastId += 1;
			return lastId;
		}
	}
}
