/*
 * Maps the administratieinfo table between SQLite rows and AdministratieInfo entities, and builds
 * the SQL text used to write it. Searches go through a SearchCommand shaped by the
 * AdministratieInfoQueryProcessorSQLite from GetClauseProcessor, with Init called before
 * ProcessQuery. The resulting DataSet is turned into entities through DataTableToCollection, and
 * GetEntity copies a single row's columns into an entity. Insert and update text is assembled from
 * one column-to-literal dictionary, while delete, flag-delete, undelete and purge are single
 * statements over ids or the deleted flag. AllocateRows hands out blocks of new ids from a
 * per-table counter in a keys table.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;

using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;

using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQLite
{
	public abstract partial class AdministratieInfoTableSQLiteBase : AdministratieInfoTable
	{
		protected AdministratieInfoTableSQLiteBase(Master database)
			: base(database)
		{
		}

		#region Selects

		public override RawTable SelectAllRaw()
		{
			return SelectAllRaw("administratieinfo");
		}

		/// <summary>
		/// Runs the caller's query but selects only the id column, so each row becomes a bare
		/// HierarchicalBaseEntity holding its id. A null DataSet or a result with no rows yields an
		/// empty collection.
		/// </summary>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection items = new HierarchicalBaseEntityCollection();

			SearchCommand batchCmd = Database.GetSearchCommand("[administratieinfo]", Mode.Normal, Database);
			batchCmd.Count = count;
			QueryProcessor clauseProcessor = this.GetClauseProcessor();
			batchCmd.SelectFields.Add("[administratieinfo].id");
			// Init prepares the command before ProcessQuery applies the query to it; Select uses
			// the same order.
			clauseProcessor.Init(batchCmd);
			clauseProcessor.ProcessQuery(batchCmd, q);
			DataSet ds = this.Database.ExecuteSql(batchCmd.GenerateSql());

			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					if (ds.Tables.Count > 0)
					{
						foreach (DataRow dr in ds.Tables[0].Rows)
						{
							HierarchicalBaseEntity item = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
							items.Add(item);
						}
					}
				}

				ds.Dispose();
			}

			if (items.Count == 0)
			{
				return new HierarchicalBaseEntityCollection();
			}

			return items;
		}

		/// <summary>
		/// Same flow as SelectID, but no select field is added, so the column list is left to the
		/// search command and whole entities are built from each row.
		/// </summary>
		public override AdministratieInfoCollection Select(Query q, int count)
		{
			AdministratieInfoCollection items = new AdministratieInfoCollection();

			SearchCommand batchCmd = Database.GetSearchCommand("[administratieinfo]", Mode.Normal, Database);
			batchCmd.Count = count;
			QueryProcessor clauseProcessor = this.GetClauseProcessor();
			clauseProcessor.Init(batchCmd);
			clauseProcessor.ProcessQuery(batchCmd, q);
			DataSet ds = this.Database.ExecuteSql(batchCmd.GenerateSql());

			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					items = DataTableToCollection(ds.Tables[0]);
				}

				ds.Dispose();
			}

			// An empty result comes back as a new collection rather than the one
			// DataTableToCollection produced.
			if (items.Count == 0)
			{
				return new AdministratieInfoCollection();
			}

			return items;
		}

		/// <summary>
		/// Fetches entities by id with hand-written SQL instead of a SearchCommand. An empty id
		/// list returns at once without touching the database. When deleted is false, rows flagged
		/// deleted are left out; passing true returns both flagged and unflagged rows.
		/// </summary>
		public override AdministratieInfoCollection Select(IntCollection ids, bool deleted)
		{
			if (ids.Count == 0)
			{
				return new AdministratieInfoCollection();
			}

			AdministratieInfoCollection items = new AdministratieInfoCollection();

			StringBuilder sql = new StringBuilder();

			sql.Append("SELECT [administratieinfo].*\r\n");

			sql.Append("FROM [administratieinfo]\r\n");

			sql.Append("WHERE id IN(" + ids.ToString() + ")");
			if (!deleted)
			{
				sql.Append(" AND deleted = 0");
			}

			sql.Append(";\r\n");

			DataSet ds = Database.ExecuteSql(sql.ToString());

			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					if (ds.Tables.Count > 0)
					{
						items = DataTableToCollection(ds.Tables[0]);
					}
				}

				ds.Dispose();
			}

			if (items.Count == 0)
			{
				return new AdministratieInfoCollection();
			}

			return items;
		}


		/// <summary>
		/// The second table is ignored; only dt1 is converted.
		/// </summary>
		internal AdministratieInfoCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			return DataTableToCollection(dt1);
		}
		#endregion

		#region Mandatory action contracts
		/// <summary>
		/// Removes every row regardless of the deleted flag, unlike PurgeCommand.
		/// </summary>
		public override void TruncateTable()
		{
			Database.ExecuteNonQuerySql("DELETE FROM [administratieinfo]");
		}

		#endregion

		#region Mandatory actions

		/// <summary>
		/// Copies each column only when the row's table has it, so partial result sets such as
		/// SelectID's id-only rows still map, and a missing column leaves that property as it was.
		/// DBNull gives null for text columns, 0 for deleted and DatabaseType.Anders for type. Text
		/// values lose trailing spaces only, so "abc  " becomes "abc" while leading spaces stay.
		/// </summary>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			AdministratieInfo temp = (AdministratieInfo)entity;

			// The id is set on the entity itself and falls back to 0 both when the column is
			// missing and when its value is null.
			entity.ID = dr.Table.Columns.Contains("id") ? ((dr["id"] != DBNull.Value) ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;

			object o;

			if (dr.Table.Columns.Contains("naam"))
			{
				o = dr["naam"];
				temp.Naam = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
			}

			if (dr.Table.Columns.Contains("type"))
			{
				o = dr["type"];
				// The raw value is cast straight to DatabaseType; InsertUpdateValues writes type
				// as the enum's integer value.
				temp.Type = o != DBNull.Value ? ((CommonTypes.DatabaseType)o) : CommonTypes.DatabaseType.Anders;
			}

			if (dr.Table.Columns.Contains("dbnaam"))
			{
				o = dr["dbnaam"];
				temp.DBNaam = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
			}

			if (dr.Table.Columns.Contains("dbserver"))
			{
				o = dr["dbserver"];
				temp.DBServer = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
			}

			if (dr.Table.Columns.Contains("username"))
			{
				o = dr["username"];
				temp.UserName = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
			}

			if (dr.Table.Columns.Contains("password"))
			{
				o = dr["password"];
				temp.Password = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
			}

			if (dr.Table.Columns.Contains("deleted"))
			{
				o = dr["deleted"];
				temp.Deleted = (o != DBNull.Value) ? Convert.ToInt32(o, CultureInfo.InvariantCulture) : 0;
			}

			if (dr.Table.Columns.Contains("lastfqpath"))
			{
				o = dr["lastfqpath"];
				temp.LastFQPath = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
			}

			// A cnt column, when the query produced one, becomes the entity's GroupCount.
			if (dr.Table.Columns.Contains("cnt"))
			{
				((BaseEntity)temp).GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			}

			return entity;
		}


		/// <summary>
		/// Walks the same InsertUpdateValues dictionary twice, once for column names and once for
		/// values. Because the dictionary is not changed between the two loops, both walks yield
		/// the same order, so each value lines up with its column. The entity's current ID is
		/// written as the id value, giving text like INSERT INTO [administratieinfo]
		/// ([id],[naam],...) VALUES (5,...);
		/// </summary>
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sql = new StringBuilder();
			AdministratieInfo ai = (AdministratieInfo)item;
			sql.Append("INSERT INTO [administratieinfo] (");

			System.Collections.Generic.Dictionary<string, string> nameValues = this.InsertUpdateValues(ai, true, keepCM);

			//(i)dentifier, (v)alue
			bool first = true;
			foreach (System.Collections.Generic.KeyValuePair<string, string> idv in nameValues)
			{
				if (first)
				{
					sql.Append(idv.Key);
					first = false;
				}
				else
				{
					sql.Append("," + idv.Key);
				}
			}

			sql.Append(") VALUES (");

			//(i)dentifier, (v)alue
			first = true;
			foreach (System.Collections.Generic.KeyValuePair<string, string> idv in nameValues)
			{
				if (first)
				{
					sql.Append(idv.Value);
					first = false;
				}
				else
				{
					sql.Append("," + idv.Value);
				}
			}

			sql.Append(");");

			return sql.ToString();
		}

		/// <summary>
		/// Column-to-SQL-literal map shared by INSERT and UPDATE; the table has no created or
		/// modified columns, so insert and keepCM change nothing.
		/// </summary>
		protected override System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(AdministratieInfo actualItem, bool insert, bool keepCM)
		{
			System.Collections.Generic.Dictionary<string, string> nameValues = new System.Collections.Generic.Dictionary<string, string>();
			// The output of EscapeString is placed into the SQL unchanged as the column's value,
			// and type is stored as its integer value.
			nameValues.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			nameValues.Add("[naam]", Database.EscapeString(actualItem.Naam));
			nameValues.Add("[type]", ((int)actualItem.Type).ToString(CultureInfo.InvariantCulture));
			nameValues.Add("[dbnaam]", Database.EscapeString(actualItem.DBNaam));
			nameValues.Add("[dbserver]", Database.EscapeString(actualItem.DBServer));
			nameValues.Add("[username]", Database.EscapeString(actualItem.UserName));
			nameValues.Add("[password]", Database.EscapeString(actualItem.Password));
			nameValues.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			nameValues.Add("[lastfqpath]", Database.EscapeString(actualItem.LastFQPath));
			return nameValues;
		}

		/// <summary>
		/// SET covers every column from InsertUpdateValues, id included, so the whole row is
		/// rewritten. The row is matched by the entity's ID, and id is set to that same value.
		/// </summary>
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sql = new StringBuilder();
			AdministratieInfo ai = (AdministratieInfo)item;
			sql.Append("UPDATE [administratieinfo] SET ");


			System.Collections.Generic.Dictionary<string, string> nameValues = this.InsertUpdateValues(ai, false, keepCM);


			bool first = true;
			foreach (System.Collections.Generic.KeyValuePair<string, string> idv in nameValues)
			{
				if (first)
				{
					sql.Append(idv.Key + " = " + idv.Value);
					first = false;
				}
				else
				{
					sql.Append("," + idv.Key + " = " + idv.Value);
				}
			}

			sql.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");
			return sql.ToString();
		}

		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();

			sql.Append("DELETE FROM [administratieinfo] WHERE id IN (" + ids.ToString() + ");\r\n");

			return sql.ToString();
		}

		/// <summary>
		/// Undelete and FlagDelete only touch rows whose flag currently holds the opposite value,
		/// so running either one again changes nothing. The names Deleted and ID reach the
		/// lowercase columns because SQLite treats column names case-insensitively.
		/// </summary>
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();

			sql.Append("Update [administratieinfo] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");

			return sql.ToString();
		}

		/// <summary>
		/// Removes only the rows whose deleted flag is 1.
		/// </summary>
		internal override string PurgeCommand()
		{
			StringBuilder sql = new StringBuilder();

			sql.Append("DELETE FROM [administratieinfo] WHERE deleted=1;\r\n");

			return sql.ToString();
		}

		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();

			sql.Append("Update [administratieinfo] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");

			return sql.ToString();
		}

		/// <summary>
		/// Creates a new processor on every call.
		/// </summary>
		protected override QueryProcessor GetClauseProcessor()
		{
			QueryProcessor qp = new AdministratieInfoQueryProcessorSQLite();
			return qp;
		}

		/// <summary>
		/// Reserves rowsToAllocate consecutive ids for tableName and returns the first one,
		/// treating the [keys] row for that table as the last id handed out. A request for zero ids
		/// returns 0 with no database access. A null scalar result is taken to mean there is no
		/// [keys] row yet, so one is inserted starting at 0.
		/// </summary>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			if (rowsToAllocate == 0)
			{
				return 0;
			}

			int res = 0;
			object value = null;

			value = Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Database.EscapeString(tableName));
			if (value == null)
			{
				Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Database.EscapeString(tableName) + ", 0)");
				res = 0;
			}
			else
			{
				res = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}

			// controleer eerst of ze beschikbaar zijn voordat we ze toekennen
			int op = res + rowsToAllocate;
			int result = 0;
			// Counts existing rows in the range just above the counter. For example, with
			// lastvalue 10 and 5 ids requested, it checks ids 11 to 15. If none exist, lastvalue
			// becomes 15 and 11 is returned, so the caller uses ids 11 to 15.
			value = Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + res.ToString() + " AND id <=" + op.ToString());
			if (value != null)
			{
				result = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}

			// If any id in that range is taken, the block starts after the table's highest id
			// instead. With MAX(id) 20 and 5 ids requested, lastvalue becomes 25 and 21 is
			// returned; the table cannot be empty here because the count was above 0.
			if (result > 0)
			{
				// op en neer is niet betrouwbaar daarom kijken we wat is h aller hoogste
				value = Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + tableName + "]");
				if (value != null)
				{
					res = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
			}

			// id's aan het einde van de tabel worden pas toegekend na exlicet hogerzetten
			Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (res + rowsToAllocate).ToString() + " WHERE [tablename]=" + Database.EscapeString(tableName));
			// res still holds the last id before the block, so the first reserved id is one
			// higher.
			res++;

			return res;

		}
		#endregion
	}
}
