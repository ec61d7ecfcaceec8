/*
 * Reads and writes invoice rows in the SQLite [factuur] table. A search builds a SearchCommand and
 * lets the processor from GetClauseProcessor add its WHERE, ORDER BY and GROUP BY parts. It then
 * runs the generated SQL and turns each row into a Factuur through GetEntity. Writes are returned
 * as SQL text: InsertCommand and UpdateCommand draw their column-value pairs from
 * InsertUpdateValues, and the delete, undelete, flag and purge commands act on id lists or the
 * deleted flag. AllocateRows reserves blocks of ids through a [keys] table that records the last
 * id handed out per table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MelriNor;
using MelriNor.Data;
using System.Data;
using System.Data.SQLite;

using Renterel.DataLayer.Tables;

using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQLite
{
	public abstract partial class FactuurTableSQLiteBase : FactuurTable
	{
		#region Public Methods

		protected FactuurTableSQLiteBase(Administratie database) : base(database) { }

		public override RawTable SelectAllRaw()
		{
			return this.SelectAllRaw("factuur");
		}

		/// <summary>
		/// Returns entities carrying only their id, because the select list is set to [factuur].id
		/// before Init and ProcessQuery run; count is handed to the command as its Count. A null
		/// DataSet, or one with no tables, gives an empty collection.
		/// </summary>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection result = new HierarchicalBaseEntityCollection();
			SearchCommand batchCmd = this.Database.GetSearchCommand("[factuur]", Mode.Normal, this.Database);
			batchCmd.Count = count;
			QueryProcessor processor = this.GetClauseProcessor();
			//add fields list
			batchCmd.SelectFields.Add("[factuur].id");
			processor.Init(batchCmd);
			processor.ProcessQuery(batchCmd, q);
			//execute batch
			DataSet table = this.Database.ExecuteSql(batchCmd.GenerateSql());
			if (table != null)
			{
				if (table.Tables.Count > 0)
				{
					if (table.Tables.Count > 0)
					{
						foreach (DataRow dr in table.Tables[0].Rows)
						{
							HierarchicalBaseEntity item = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
							result.Add(item);
						}
					}
				}
				table.Dispose();
			}
			if (result.Count == 0)
				return new HierarchicalBaseEntityCollection();
			return result;
		}

		
		/// <summary>
		/// Follows the same flow as SelectID but adds no select fields before processing. The first
		/// result table is mapped to Factuur objects through DataTableToCollection.
		/// </summary>
		public override FactuurCollection Select(Query q, int count)
		{
			FactuurCollection result = new FactuurCollection();
			SearchCommand batchCmd = this.Database.GetSearchCommand("[factuur]", Mode.Normal, this.Database);
			batchCmd.Count = count;
			QueryProcessor processor = this.GetClauseProcessor();
			processor.Init(batchCmd);
			processor.ProcessQuery(batchCmd, q);
			//execute batch
			DataSet table = this.Database.ExecuteSql(batchCmd.GenerateSql());
			if (table != null)
			{
				if (table.Tables.Count > 0)
				{
					result = this.DataTableToCollection(table.Tables[0]);
				}
				table.Dispose();
			}
			if (result.Count == 0)
				return new FactuurCollection();
			return result;
		}

		public override FactuurCollection Select(IntCollection ids, bool deleted)
		{
			// Returning at once on an empty id list also keeps an empty IN() out of the SQL.
			if (ids.Count == 0)
				return new FactuurCollection();
			FactuurCollection result = new FactuurCollection();
			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT [factuur].*\r\n");
			sql.Append("FROM [factuur]\r\n");
			// With deleted false, only rows whose deleted column equals 0 are kept; with true,
			// flagged rows are returned as well.
			sql.Append("WHERE id IN(" + ids.ToString() + ")");
			if (!deleted)
				sql.Append(" AND deleted = 0");
			sql.Append(";\r\n");

			DataSet table = this.Database.ExecuteSql(sql.ToString());
			if (table != null)
			{
				if (table.Tables.Count > 0)
				{
					if (table.Tables.Count > 0)
					{
						result = this.DataTableToCollection(table.Tables[0]);
					}
				}
				table.Dispose();
			}
			if (result.Count == 0)
				return new FactuurCollection();
			return result;
		}

		internal FactuurCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			return DataTableToCollection(dt1);
		}

		/// <summary>
		/// Removes every row from [factuur] but leaves its [keys] entry, so ids allocated
		/// afterwards continue past the recorded last value.
		/// </summary>
		public override void TruncateTable()
		{
			//clear table
			this.Database.ExecuteNonQuerySql("DELETE FROM [factuur]");			
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Copies each column present in the row onto the Factuur. A column absent from the result
		/// leaves that property as it was, while a DBNull becomes 0, false or null. The id is the
		/// exception: it is set to 0 when its column is missing or null.
		/// </summary>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			Factuur item = (Factuur)entity;
			entity.ID = dr.Table.Columns.Contains("id") ? ((dr["id"] != DBNull.Value) ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;
			object val;
			//nummer
			if (dr.Table.Columns.Contains("nummer"))
			{
				val = dr["nummer"];
				item.Nummer = ((val != DBNull.Value) ? Convert.ToInt32(val, CultureInfo.InvariantCulture) : (int)0);
			}
			//datum
			if (dr.Table.Columns.Contains("datum"))
			{
				val = dr["datum"];
				// The value is cast to System.DateTime directly, so the provider must return this
				// column as a DateTime or the cast throws.
				item.Datum = ((val != DBNull.Value) ? new Date((System.DateTime)val) : null);
			}
			//lock
			if (dr.Table.Columns.Contains("lock"))
			{
				val = dr["lock"];
				// Cast straight to bool rather than converted, unlike the integer columns.
				item.Lock = ((val != DBNull.Value) ? (bool)val : false);
			}
			//deleted
			if (dr.Table.Columns.Contains("deleted"))
			{
				val = dr["deleted"];
				item.Deleted = ((val != DBNull.Value) ? Convert.ToInt32(val, CultureInfo.InvariantCulture) : (int)0);
			}
			//doorgeboekt
			if (dr.Table.Columns.Contains("doorgeboekt"))
			{
				val = dr["doorgeboekt"];
				item.Doorgeboekt = ((val != DBNull.Value) ? Convert.ToInt32(val, CultureInfo.InvariantCulture) : (int)0);
			}
			//boekjaar
			if (dr.Table.Columns.Contains("boekjaar"))
			{
				val = dr["boekjaar"];
				item.Boekjaar = ((val != DBNull.Value) ? Convert.ToInt32(val, CultureInfo.InvariantCulture) : (int)0);
			}
			//type
			if (dr.Table.Columns.Contains("type"))
			{
				val = dr["type"];
				item.Type = ((val != DBNull.Value) ? Convert.ToInt32(val, CultureInfo.InvariantCulture) : (int)0);
			}
			//extnummer
			if (dr.Table.Columns.Contains("extnummer"))
			{
				val = dr["extnummer"];
				item.ExtNummer = ((val != DBNull.Value) ? Convert.ToInt32(val, CultureInfo.InvariantCulture) : (int)0);
			}
			//debxml
			if (dr.Table.Columns.Contains("debxml"))
			{
				val = dr["debxml"];
				// Only trailing spaces are trimmed; leading spaces stay.
				item.DebXml = ((val != DBNull.Value) ? val.ToString().TrimEnd(" ".ToCharArray()) : null);
			}
			//subtype
			if (dr.Table.Columns.Contains("subtype"))
			{
				val = dr["subtype"];
				item.SubType = ((val != DBNull.Value) ? Convert.ToInt32(val, CultureInfo.InvariantCulture) : (int)0);
			}
			//modified
			if (dr.Table.Columns.Contains("modified"))
			{
				val = dr["modified"];
				// Stored timestamps are read as UTC, matching the UtcNow values that
				// InsertUpdateValues writes.
				item.Modified = ((val != DBNull.Value) ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null);
			}
			//created
			if (dr.Table.Columns.Contains("created"))
			{
				val = dr["created"];
				item.Created = ((val != DBNull.Value) ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null);
			}
			// When the result has a cnt column, its value becomes GroupCount, converted without a
			// DBNull check.
			if (dr.Table.Columns.Contains("cnt"))
			{
				entity.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			}
			return entity;
		}


		/// <summary>
		/// Lists the column names and then the values from one dictionary that is not changed
		/// between the two loops, so the n-th name and the n-th value belong together. The id comes
		/// from the entity itself.
		/// </summary>
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			Factuur Factuur = (Factuur)item;
			sb.Append("INSERT INTO [factuur] (");
			Dictionary<string, string> fields = this.InsertUpdateValues(Factuur, true, keepCM);
			bool first = true;
			foreach (KeyValuePair<string, string> kvp in fields)
			{
				if (first)
				{
					sb.Append(kvp.Key);
					first = false;
				}
				else
				{
					sb.Append("," + kvp.Key);
				}
			}
			sb.Append(") VALUES (");
			first = true;
			foreach (KeyValuePair<string, string> kvp in fields)
			{
				if (first)
				{
					sb.Append(kvp.Value);
					first = false;
				}
				else
				{
					sb.Append("," + kvp.Value);
				}
			}
			sb.Append(");");
			return sb.ToString();
		}

		/// <summary>
		/// Column-to-SQL-literal map for the invoice's own columns; FactuurTableSQLite adds the
		/// totals, currency and customer copy. Datum keeps only its year-month-day part; created is
		/// written only on insert unless keepCM is set.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(Factuur actualItem, bool insert, bool keepCM)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			// The id is written on both insert and update, so an update also sets id to its own
			// value.
			values.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			values.Add("[nummer]", actualItem.Nummer.ToString(CultureInfo.InvariantCulture));
			values.Add("[datum]", actualItem.Datum == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Datum.Value).Substring(0, 10)));
			values.Add("[lock]", actualItem.Lock ? "1" : "0");
			values.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			values.Add("[doorgeboekt]", actualItem.Doorgeboekt.ToString(CultureInfo.InvariantCulture));
			values.Add("[boekjaar]", actualItem.Boekjaar.ToString(CultureInfo.InvariantCulture));
			values.Add("[type]", actualItem.Type.ToString(CultureInfo.InvariantCulture));
			values.Add("[extnummer]", actualItem.ExtNummer.ToString(CultureInfo.InvariantCulture));
			values.Add("[debxml]", Database.EscapeString(actualItem.DebXml));
			values.Add("[subtype]", actualItem.SubType.ToString(CultureInfo.InvariantCulture));
			if (keepCM)
			{
				values.Add("[created]", actualItem.Created == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Created.Value)));
				values.Add("[modified]", actualItem.Modified == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Modified.Value)));
			}
			else
			{
				// On update without keepCM, created is left out so the stored creation time
				// remains, while modified is set to the current UTC time.
				if (insert)
				{
					values.Add("[created]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
				}
				values.Add("[modified]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
			}
			return values;
		}

		/// <summary>
		/// Builds a SET list from the same values as InsertCommand, with insert false, and limits
		/// it to the entity's row. Example: "UPDATE [factuur] SET [id] = 7,[nummer] = 12,... WHERE
		/// id=7;".
		/// </summary>
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			Factuur Factuur = (Factuur)item;
			sb.Append("UPDATE [factuur] SET ");
			Dictionary<string, string> fields = this.InsertUpdateValues(Factuur, false, keepCM);
			bool first = true;
			foreach (KeyValuePair<string, string> kvp in fields)
			{
				if (first)
				{
					sb.Append(kvp.Key + " = " + kvp.Value);
					first = false;
				}
				else
				{
					sb.Append("," + kvp.Key + " = " + kvp.Value);
				}
			}
			sb.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Removes the listed rows outright, whatever their deleted flag; FlagDeleteCommand only
		/// marks them.
		/// </summary>
		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [factuur] WHERE id IN (" + ids.ToString() + ");\r\n");
			return sb.ToString();
		}

		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			// Only rows whose deleted flag is 1 are changed, and their modified time is set to now
			// in UTC. Restoring a row that is already active therefore leaves its timestamp alone.
			sb.Append("Update [factuur] SET deleted=0, [modified]=" + Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
			return sb.ToString();
		}

		internal override string PurgeCommand()
		{
			StringBuilder sb = new StringBuilder();
			// Physically removes every row whose deleted flag is 1.
			sb.Append("DELETE FROM [factuur] WHERE deleted=1;\r\n");
			return sb.ToString();
		}

		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			// Mirrors UndeleteCommand: only rows with deleted=0 are flagged and stamped, so a
			// repeated call does not move modified forward.
			sb.Append("Update [factuur] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
			return sb.ToString();
		}

		#endregion

		protected override QueryProcessor GetClauseProcessor()
		{
			return new FactuurQueryProcessorSQLite();
		}

		/// <summary>
		/// Reserves rowsToAllocate consecutive ids for tableName and returns the first one. If any
		/// row already has an id inside the new block, the block restarts after the table's largest
		/// id. Example: lastvalue 10 and 5 rows gives the block 11 to 15. With no rows there,
		/// lastvalue becomes 15 and 11 is returned; if instead MAX(id) is 40, the block becomes 41
		/// to 45.
		/// </summary>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			// A request for zero rows returns 0 without touching [keys].
			if (rowsToAllocate == 0)
				return 0;
			int range = 0;

			//See if we already have the row in the keys table
			Object value = null;
			value = this.Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Renterel.DataLayer.Database.EscapeString(tableName));
			// A null scalar means the table has no [keys] row yet, so one is created at 0 and
			// allocation starts from 1.
			if (value == null)
			{
				//Not yet in table, insert into keys
				this.Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)");
				range = 0;
			}
			else
			{
				range = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}
			//set new value to last value + number of rows to make sure we do not double allocate
			int newValue = range + rowsToAllocate;
			//now check if we do not have any other  rows newer then the allocated range

			int missingRows = 0;
			// Counts existing rows whose ids fall inside the candidate block (range, newValue].
			value = this.Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + range.ToString(CultureInfo.InvariantCulture) + " AND id <=" + newValue.ToString(CultureInfo.InvariantCulture));

			if (value != null)
            {
				missingRows = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}

			if (missingRows > 0)
			{
				//if we have other values newer then the previous allocated range find the biggest one
				value = this.Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + tableName + "]");
				if (value != null) range = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}
			//update key table
			this.Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (range + rowsToAllocate).ToString(CultureInfo.InvariantCulture) + " WHERE [tablename]=" + Renterel.DataLayer.Database.EscapeString(tableName));
			//return the first allocatable id
			range++;
			return range;
		}

	}
}
