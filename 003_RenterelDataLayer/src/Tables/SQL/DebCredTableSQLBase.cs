/*
 * Maps rows of the debcred table to DebCred entities and builds the T-SQL that writes them back.
 * Reads run either through a SearchCommand, which the query processor from GetClauseProcessor
 * fills in from a Query, or through hand-built SELECT text. Either way, the rows of the resulting
 * DataSet become entities, and GetEntity copies whichever columns a row actually carries. Writes
 * are returned as SQL strings rather than executed: InsertCommand and UpdateCommand both take
 * their column/value pairs from InsertUpdateValues, and the delete, purge, flag-delete and
 * undelete builders return statements for the caller to run. AllocateRows reserves a block of ids
 * from a Keys table inside one locked transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;


using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

using CommonTypes.Entities;

using System.Globalization;


namespace Renterel.DataLayer.Tables.SQL
{

	/// <summary>
	/// Abstract implementation of DebCredTable that targets the bracket-quoted [debcred] table, so
	/// a concrete instance must come from a derived class.
	/// </summary>
	public abstract class DebCredTableSQLBase : DebCredTable
	{
		protected DebCredTableSQLBase(Administratie database) :
			base(database)
		{
		}

		public override RawTable SelectAllRaw()
		{
			// Hands the table name to the inherited overload, which does the actual read.
			return base.SelectAllRaw("debcred");
		}


		/// <summary>
		/// Returns only the id and parentid of matching rows, as lightweight HierarchicalBaseEntity
		/// objects, for callers that need the tree shape but not full records.
		/// </summary>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection res = new HierarchicalBaseEntityCollection();

			// The search command is built for [debcred]; count caps how many rows the generated
			// SQL returns.
			SearchCommand cmdSelect = this.Database.GetSearchCommand("[debcred]", Mode.Normal, this.Database);

			//Set max rows
			cmdSelect.Count = count;

			QueryProcessor proc = this.GetClauseProcessor();

			//Add the fields
			cmdSelect.SelectFields.Add("[debcred].id");
			// Only these two columns are selected, so each row below has exactly id and parentid.
			cmdSelect.SelectFields.Add("[debcred].parentid");

			// Init must run before ProcessQuery so that the processor is bound to this command
			// before it adds the clauses from q.
			proc.Init(cmdSelect);
			proc.ProcessQuery(cmdSelect, q);

			DataSet ds = this.Database.ExecuteSql(cmdSelect.GenerateSql());
			if (ds != null)
			{
				if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
				{
					foreach (DataRow dr in ds.Tables[0].Rows)
					{
						// The id goes through Convert and so accepts any numeric column type,
						// while parentid is unboxed directly and must come back as an int.
						HierarchicalBaseEntity hbe = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
						hbe.ParentID = (int)dr["parentid"];
						res.Add(hbe);
					}
				}
				// Disposing the DataSet after copying its rows releases it; the entities hold
				// plain values, not rows.
				ds.Dispose();
			}

			if (res.Count == 0)
				return new HierarchicalBaseEntityCollection();

			return res;
		}

		/// <summary>
		/// Full-record query: unlike SelectID it adds no explicit select fields, and it converts
		/// the first result table into a DebCredCollection.
		/// </summary>
		public override DebCredCollection Select(Query q, int count)
		{
			DebCredCollection res = new DebCredCollection();

			SearchCommand cmdSelect = Database.GetSearchCommand("[debcred]", Mode.Normal, this.Database);

			//Set max rows
			cmdSelect.Count = count;

			QueryProcessor proc = GetClauseProcessor();

			proc.Init(cmdSelect);
			proc.ProcessQuery(cmdSelect, q);

			DataSet ds = Database.ExecuteSql(cmdSelect.GenerateSql());
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					// Only the first table of the DataSet is converted; any further result sets
					// are ignored.
					res = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}

			if (res.Count == 0)
				return new DebCredCollection();

			return res;
		}

		/// <summary>
		/// Loads records by id, optionally including soft-deleted ones (deleted = 1).
		/// </summary>
		public override CommonTypes.Entities.DebCredCollection Select(IntCollection ids, bool deleted)
		{
			// Returning early on an empty collection avoids sending a statement with an empty IN
			// () list.
			if (ids.Count == 0)
				return new DebCredCollection();

			DebCredCollection res = new DebCredCollection();

			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT [debcred].*\r\n");
			sql.Append("FROM [debcred]\r\n");
			// The id list's string form is placed inside the IN clause as is.
			sql.Append("WHERE ID IN (" + ids.ToString() + ")");

			// With deleted false, flagged rows are filtered out; with true, rows are returned
			// whatever their flag.
			if (!deleted)
				sql.Append(" AND deleted = 0");

			sql.Append(";\r\n");

			DataSet ds = Database.ExecuteSql(sql.ToString());
			if (ds != null)
			{
				if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
				{
					res = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}

			if (res.Count == 0)
				return new DebCredCollection();

			return res;
		}

		/// <summary>
		/// Converts only dt1; dt2 is accepted but not read.
		/// </summary>
		internal DebCredCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			return DataTableToCollection(dt1);
		}

		public override void TruncateTable()
		{
			// Removes every row with a plain DELETE and does not touch the Keys counter that
			// AllocateRows maintains.
			this.Database.ExecuteNonQuerySql("DELETE FROM [debcred]");
		}

		/// <summary>
		/// Copies a DataRow onto the given DebCred. Each column is read only if the row's table has
		/// it, so partial selects leave the missing properties as they were. NULL maps to null for
		/// strings, Code and KortingPercentage, and to 0 for int fields. Text values lose trailing
		/// spaces.
		/// </summary>
		protected override CommonTypes.Entities.BaseEntity GetEntity(DataRow dr, CommonTypes.Entities.BaseEntity entity)
		{
			DebCred de = (DebCred)entity;

			// The ID falls back to 0 both when the column is absent and when it holds NULL.
			entity.ID = dr.Table.Columns.Contains("ID") ?
				dr["ID"] != DBNull.Value ?
					Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;

			object val;
			if (dr.Table.Columns.Contains("code"))
			{
				val = dr["code"];
				if (val != DBNull.Value)
					de.Code = new B36((long)val);
				else
					de.Code = null;
			}
			if (dr.Table.Columns.Contains("naam"))
			{
				val = dr["naam"];
				de.Naam = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("type"))
			{
				val = dr["type"];
				// Direct (int) casts like this one require the column to be a 32-bit int; other
				// numeric types would throw an InvalidCastException.
				de.Type = val != DBNull.Value ? (int)val : 0;
			}
			if (dr.Table.Columns.Contains("adresvestigingid"))
			{
				val = dr["adresvestigingid"];
				de.AdresVestigingID = val != DBNull.Value ? (int)val : 0;
			}
			if (dr.Table.Columns.Contains("adresfactuurid"))
			{
				val = dr["adresfactuurid"];
				de.AdresFactuurID = val != DBNull.Value ? (int)val : 0;
			}
			if (dr.Table.Columns.Contains("adresverzendid"))
			{
				val = dr["adresverzendid"];
				de.AdresVerzendID = val != DBNull.Value ? (int)val : 0;
			}
			if (dr.Table.Columns.Contains("btwnummer"))
			{
				val = dr["btwnummer"];
				de.BTWNummer = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("rekeningnr"))
			{
				val = dr["rekeningnr"];
				de.RekeningNr = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("zoekcode"))
			{
				val = dr["zoekcode"];
				de.ZoekCode = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("parentid"))
			{
				val = dr["parentid"];
				de.ParentID = val != DBNull.Value ? (int)val : 0;
			}
			if (dr.Table.Columns.Contains("deleted"))
			{
				val = dr["deleted"];
				de.Deleted = val != DBNull.Value ? (int)val : 0;
			}
			if (dr.Table.Columns.Contains("kortingspercentage"))
			{
				val = dr["kortingspercentage"];
				de.KortingPercentage = val != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)val) : null;
			}
			if (dr.Table.Columns.Contains("memo"))
			{
				val = dr["memo"];
				// A non-null memo builds a new Document from the text and the existing Memo; a
				// NULL memo keeps the entity's current Memo instead of clearing it.
				de.Memo = val != DBNull.Value ? new Document(val.ToString().TrimEnd(" ".ToCharArray()), de.Memo) : de.Memo;
			}
			if (dr.Table.Columns.Contains("extra1"))
			{
				val = dr["extra1"];
				de.Extra1 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra2"))
			{
				val = dr["extra2"];
				de.Extra2 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra3"))
			{
				val = dr["extra3"];
				de.Extra3 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra4"))
			{
				val = dr["extra4"];
				de.Extra4 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra5"))
			{
				val = dr["extra5"];
				de.Extra5 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra6"))
			{
				val = dr["extra6"];
				de.Extra6 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra7"))
			{
				val = dr["extra7"];
				de.Extra7 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra8"))
			{
				val = dr["extra8"];
				de.Extra8 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra9"))
			{
				val = dr["extra9"];
				de.Extra9 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra10"))
			{
				val = dr["extra10"];
				de.Extra10 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("modified"))
			{
				val = dr["modified"];
				// Stored timestamps are treated as UTC, matching InsertUpdateValues, which writes
				// DateTime.UtcNow.
				de.Modified = val != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null;
			}
			if (dr.Table.Columns.Contains("created"))
			{
				val = dr["created"];
				de.Created = val != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null;
			}

			if (dr.Table.Columns.Contains("parentid"))
			{
				de.ParentID = dr["ParentID"] != DBNull.Value ? (int)dr["ParentID"] : 0;
			}

			// cnt is present only in grouped results; its value becomes GroupCount, converted so
			// that any numeric type is accepted.
			if (dr.Table.Columns.Contains("cnt"))
				de.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);

			return entity;
		}

		/// <summary>
		/// Builds an INSERT whose column list and value list come from the same dictionary. Both
		/// loops enumerate it unchanged, so the nth column lines up with the nth value, e.g. INSERT
		/// INTO [debcred] ([id],[code],...) VALUES (5,null,...);
		/// </summary>
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sql = new StringBuilder();

			DebCred actualItem = (DebCred)item;

			sql.Append("INSERT INTO [debcred] (");
			// insert = true, so a new created stamp is added unless keepCM asks to keep the
			// entity's own.
			Dictionary<string, string> dict = InsertUpdateValues(actualItem, true, keepCM);
			bool first = true;
			foreach (KeyValuePair<string, string> kp in dict)
			{
				if (first)
				{
					sql.Append(kp.Key);
					first = false;
				}
				else
				{
					sql.Append("," + kp.Key);
				}
			}
			sql.Append(") VALUES (");
			first = true;
			foreach (KeyValuePair<string, string> kp in dict)
			{
				if (first)
				{
					sql.Append(kp.Value);
					first = false;
				}
				else
				{
					sql.Append("," + kp.Value);
				}
			}
			sql.Append(");");
			return sql.ToString();
		}

		/// <summary>
		/// Maps each bracketed column name to a ready-to-use SQL literal. Strings pass through
		/// EscapeString, a null Code or KortingPercentage becomes the bare keyword null, and
		/// numbers use the invariant culture, so the decimal separator is always a dot.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(DebCred actualItem, bool insert, bool keepCM)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();

			//Note: When we set item.ID, the order of fields is changed

			data.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			data.Add("[code]", actualItem.Code == null ? "null" : actualItem.Code.Value.ToString(CultureInfo.InvariantCulture));
			data.Add("[naam]", Renterel.DataLayer.Database.EscapeString(actualItem.Naam));
			data.Add("[type]", actualItem.Type.ToString(CultureInfo.InvariantCulture));
			data.Add("[adresvestigingid]", actualItem.AdresVestigingID.ToString(CultureInfo.InvariantCulture));
			data.Add("[adresfactuurid]", actualItem.AdresFactuurID.ToString(CultureInfo.InvariantCulture));
			data.Add("[adresverzendid]", actualItem.AdresVerzendID.ToString(CultureInfo.InvariantCulture));
			data.Add("[btwnummer]", Renterel.DataLayer.Database.EscapeString(actualItem.BTWNummer));
			data.Add("[rekeningnr]", Renterel.DataLayer.Database.EscapeString(actualItem.RekeningNr));
			data.Add("[zoekcode]", Renterel.DataLayer.Database.EscapeString(actualItem.ZoekCode));
			data.Add("[parentid]", actualItem.ParentID.ToString(CultureInfo.InvariantCulture));
			data.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			// The "g" format with the invariant culture writes 12.5 as 12.5 in every locale.
			data.Add("[kortingspercentage]", actualItem.KortingPercentage == null ? "null" : actualItem.KortingPercentage.Value.ToString("g",CultureInfo.InvariantCulture));
			// Memo must be non-null here, because its OuterXml is read directly and stored as
			// escaped XML text.
			data.Add("[memo]", Renterel.DataLayer.Database.EscapeString(actualItem.Memo.OuterXml));
			data.Add("[extra1]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra1));
			data.Add("[extra2]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra2));
			data.Add("[extra3]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra3));
			data.Add("[extra4]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra4));
			data.Add("[extra5]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra5));
			data.Add("[extra6]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra6));
			data.Add("[extra7]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra7));
			data.Add("[extra8]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra8));
			data.Add("[extra9]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra9));
			data.Add("[extra10]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra10));

			if (!data.ContainsKey("[parentid]"))
			{
				//Situation: Insert without temp copy
				data.Add("[parentid]", actualItem.ParentID.ToString(CultureInfo.InvariantCulture));
			}
			// keepCM copies the entity's own created/modified values, for example when moving
			// data. Otherwise created is stamped only on insert, so an update leaves the stored
			// created untouched, while modified is set to the current UTC time on both paths.
			if (keepCM)
			{
				data.Add("[created]", actualItem.Created == null ? "null" : Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(actualItem.Created.Value)));
				data.Add("[modified]", actualItem.Modified == null ? "null" : Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(actualItem.Modified.Value)));
			}
			else
			{

				if (insert)
				{
					data.Add("[created]", Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
				}
				data.Add("[modified]", Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));

			}
			return data;
		}

		/// <summary>
		/// Builds a single UPDATE that sets every column from InsertUpdateValues, [id] included,
		/// and targets the row whose ID equals item.ID.
		/// </summary>
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sql = new StringBuilder();

			DebCred actualItem = (DebCred)item;

			sql.Append("UPDATE [debcred] SET ");
			// insert = false, so no [created] entry is produced unless keepCM is set.
			Dictionary<string, string> dict = InsertUpdateValues(actualItem, false, keepCM);
			bool first = true;
			foreach (KeyValuePair<string, string> kp in dict)
			{
				if (first)
				{
					sql.Append(kp.Key + " = " + kp.Value);
					first = false;
				}
				else
				{
					sql.Append("," + kp.Key + " = " + kp.Value);
				}
			}
			sql.Append(" WHERE ID=" + item.ID.ToString() + ";\r\n");
			return sql.ToString();
		}
		

		/// <summary>
		/// Hard delete: the listed rows are removed whatever their deleted flag.
		/// </summary>
		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();

			sql.Append("DELETE FROM [debcred] WHERE ID IN (" + ids.ToString() + ");\r\n");
			return sql.ToString();
		}
		
		/// <summary>
		/// Physically removes every row previously soft-deleted through FlagDeleteCommand.
		/// </summary>
		internal override string PurgeCommand()
		{
			StringBuilder sql = new StringBuilder();

			sql.Append("DELETE FROM [debcred] WHERE DELETED=1;\r\n");
			return sql.ToString();
		}

		/// <summary>
		/// Soft delete: sets deleted to 1 and stamps modified. The AND deleted=0 condition means
		/// rows that are already flagged keep their earlier modified time.
		/// </summary>
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();

			sql.Append("Update [debcred] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
			return sql.ToString();
		}
		
		/// <summary>
		/// Mirror of FlagDeleteCommand: only rows currently flagged are cleared and re-stamped.
		/// </summary>
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();

			sql.Append("Update [debcred] SET deleted=0, [modified]=" + Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
			return sql.ToString();
		}

		/// <summary>
		/// A new processor is created on each call, so no clause state carries over between
		/// queries.
		/// </summary>
		protected override QueryProcessor GetClauseProcessor()
		{
			return new DebCredQueryProcessorSQL();
		}

		/// <summary>
		/// Reserves rowsToAllocate consecutive ids for tableName and returns the first one. For
		/// example, with LastValue 100 and 5 rows requested, ids 101 to 105 are checked; if they
		/// are free, Keys becomes 105 and 101 is returned. Asking for 0 rows returns 0 without
		/// touching the database.
		/// </summary>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			if (rowsToAllocate == 0)
				return 0;

			StringBuilder sql = new StringBuilder();

			//In SQL, a transaction is always created, even if we don't specify anything
			//The issue is the lock on the Keys table disappears when the select is performed,
			//if autocommit is enabled!
			//This is why we need to specify a transaction ourselves, to hold the lock!
			//see http://support.microsoft.com/kb/200586/
			sql.Append("SET NOCOUNT ON;\r\n");
			// XACT_ABORT makes any runtime error roll back the whole transaction, so a failure
			// cannot leave Keys locked or half-updated.
			sql.Append("SET XACT_ABORT ON;\r\n");
			sql.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
			sql.Append("BEGIN TRANSACTION;\r\n");
			sql.Append("DECLARE @NewID int;\r\n");
			// TABLOCKX takes an exclusive lock on Keys, held until COMMIT, so concurrent
			// allocators wait in line instead of reading the same LastValue.
			sql.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName="+Renterel.DataLayer.Database.EscapeString(tableName)+");\r\n");
			sql.Append("IF @NewID is null\r\n");
			sql.Append("    BEGIN\r\n");
			// The first allocation for a table creates its Keys row, starting the counter at 0.
			sql.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES ("+Renterel.DataLayer.Database.EscapeString(tableName)+", 0)\r\n");
			sql.Append("        SET @NewID = 0\r\n");
			sql.Append("    END\r\n");
			//Sanity check, make sure keys is in order, if not fix it to the highers known ID
			sql.Append("DECLARE @Sql nvarchar(MAX);\r\n");
			sql.Append("DECLARE @temp table\t(cnt int);\r\n");
			sql.Append("DECLARE @LastId\t int;\r\n");
			sql.Append("SET @LastID = @NewID + " + rowsToAllocate.ToString() + ";\r\n");
			// The count is built as dynamic SQL because the table name is only known at run time;
			// it checks whether any id in the range about to be handed out already exists.
			sql.Append("SET @Sql= 'select COUNT(*) as cnt from [" + tableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
			sql.Append("INSERT INTO @temp exec(@Sql);\r\n");
			sql.Append("DECLARE @doublecheck INT;\r\n");
			sql.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
			sql.Append("IF @doublecheck > 0\r\n");
			sql.Append("    BEGIN\r\n");
			sql.Append("        DELETE FROM @temp;\r\n");
			// If that range is taken, the counter restarts from the table's current MAX(id). The
			// result is stored in the cnt column of the same temp table. For example, if the max
			// id is 230 and 5 rows are requested, Keys becomes 235 and 231 is returned.
			sql.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + tableName + "]';\r\n");
			sql.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
			sql.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
			sql.Append("    END\r\n");
			// The stored counter becomes the last reserved id, so the next call starts right after
			// this block.
			sql.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate.ToString() + " where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ";\r\n");
			sql.Append("SET @NewID = @NewID + 1\r\n");
			sql.Append("COMMIT TRANSACTION\r\n");
			// The isolation level is a session setting, so it is set back to READ COMMITTED for
			// later statements on the same connection.
			sql.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
			// The first reserved id is selected as the single scalar result, with 1 as the
			// fallback if it is null.
			sql.Append("SELECT ISNULL(@NewID,1);\r\n");
			object obj = Database.ExecuteScalarSql(sql.ToString());
			// The scalar is unboxed as an int, matching the int type of @NewID.
			return (int)obj;
		}
	}
}
