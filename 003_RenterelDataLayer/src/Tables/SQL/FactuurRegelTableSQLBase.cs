/*
 * Reads and writes rows of the [factuurregel] table against SQL Server by building T-SQL text and
 * running it through the Administratie database object. Queries go through a SearchCommand that
 * FactuurRegelQueryProcessorSQL fills from a Query, and the resulting DataSet is turned into
 * entities through DataTableToCollection, which relies on the GetEntity override to copy column
 * values onto each FactuurRegel. Inserts and updates share the column-to-literal dictionary
 * produced by InsertUpdateValues, while the delete variants only build SQL strings for the caller
 * to run. AllocateRows reserves a block of IDs in the Keys table inside one serializable
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Globalization;
using Renterel.DataLayer;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using CommonTypes.Entities;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
	///<summary>
	///   Base interface voor SQL based implementaties
	///</summary>
	public abstract class FactuurRegelTableSQLBase : FactuurRegelTable
	{

		///<summary>
		///   Constructor
		///</summary>
		///<param name="database">De RenteRel Database waarop je hebt ingelogd</param>
		protected FactuurRegelTableSQLBase(Administratie database) : base(database) { }

		///<summary>
		///   Haalt de hele tabel op in een Raw object.
		///</summary>
		///<returns>De hele tabel als een RawTable object</returns>
		public override RawTable SelectAllRaw()
		{
			// Delegates to the base overload with the bare table name, so the whole table comes
			// back unfiltered.
			return this.SelectAllRaw("factuurregel");
		}
		///<summary>
		///   Haalt de ID's van factuurregels op volgens een Query object
		///</summary>
		///<param name="q">Het Idquery object</param>
		///<param name="count">Het maximum aantal elementen dat wordt gelezen</param>
		///<returns>Een HierarchicalBaseEntityCollection object</returns>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection result = new HierarchicalBaseEntityCollection();
			// The command is set up for the bracketed [factuurregel] table; the Query then adds
			// the conditions, sorting and grouping, and Count caps the number of rows.
			SearchCommand cmd = this.Database.GetSearchCommand("[factuurregel]", Mode.Normal, this.Database);
			cmd.Count = count;
			QueryProcessor clp = GetClauseProcessor();
			// Only the id column is requested, and it is added before Init and ProcessQuery so the
			// processor works on a command that already has its select list.
			cmd.SelectFields.Add("[factuurregel].id");
			clp.Init(cmd);
			clp.ProcessQuery(cmd, q);
			DataSet dataSet = this.Database.ExecuteSql(cmd.GenerateSql());
			// A null DataSet, or one without tables, leaves result empty and the method returns an
			// empty collection.
			if (dataSet != null)
			{
				if (dataSet.Tables.Count > 0 && dataSet.Tables.Count > 0)
				{
					foreach (DataRow dr in dataSet.Tables[0].Rows)
					{
						// Convert.ToInt32 with InvariantCulture accepts any numeric column type,
						// and each row becomes a one-element array holding a
						// HierarchicalBaseEntity that carries only that ID.
						HierarchicalBaseEntity f = new HierarchicalBaseEntity(System.Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
						result.Add(new CommonTypes.Entities.HierarchicalBaseEntity[] { f });
					}
				}
				dataSet.Dispose();
			}
			// Empty results always come back as a newly created collection rather than the
			// instance filled above.
			if (result.Count == 0)
				return new CommonTypes.Entities.HierarchicalBaseEntityCollection();
			else
				return result;
		}
		///<summary>
		///   Haalt een FactuurRegelCollectie op volgens een Query object
		///</summary>
		///<param name="q">Het Query object</param>
		///<param name="count">Het maximum aantal elementen dat wordt gelezen</param>
		///<returns>Een FactuurRegelCollection object</returns>
		public override FactuurRegelCollection Select(Query q, int count)
		{
			FactuurRegelCollection result = new FactuurRegelCollection();
			// Same flow as SelectID, except that no select fields are added here, so the column
			// list is left to the SearchCommand and the query processor.
			SearchCommand cmd = this.Database.GetSearchCommand("[factuurregel]", Mode.Normal, this.Database);
			cmd.Count = count;
			QueryProcessor clp = GetClauseProcessor();
			clp.Init(cmd);
			clp.ProcessQuery(cmd, q);
			DataSet dataSet = this.Database.ExecuteSql(cmd.GenerateSql());
			if (dataSet != null)
			{
				if (dataSet.Tables.Count > 0)
				{
					// Only the first table of the DataSet is converted; any further result sets
					// are ignored.
					result = DataTableToCollection(dataSet.Tables[0]);
				}
				dataSet.Dispose();
			}
			if (result.Count == 0)
				return new CommonTypes.Entities.FactuurRegelCollection();
			else
				return result;
		}
		///<summary>
		///   Haalt een FactuurRegelCollection op a.d.h.v. een collectie met ID's
		///</summary>
		///<param name="ids">De lijst met ID's van de te halen elementen</param>
		///<returns>Een FactuurRegelCollection object</returns>
		public override FactuurRegelCollection Select(IntCollection ids, bool deleted)
		{
			// An empty ID list returns at once, so no SQL with an empty IN list is ever built or
			// executed.
			if (ids.Count == 0) return new CommonTypes.Entities.FactuurRegelCollection();
			FactuurRegelCollection result = new FactuurRegelCollection();
			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT [factuurregel].*\r\n");
			sql.Append("FROM [factuurregel]\r\n");
			// The IN list is the text of ids.ToString(); the deleted flag is not used in this
			// statement, so flagged and unflagged rows alike are returned.
			sql.Append("WHERE ID IN (" + ids.ToString() + ")");
			sql.Append(";\r\n");
			DataSet dataSet = this.Database.ExecuteSql(sql.ToString());
			if (dataSet != null)
			{
				if (dataSet.Tables.Count > 0 && dataSet.Tables.Count > 0)
				{
					result = DataTableToCollection(dataSet.Tables[0]);
				}
				dataSet.Dispose();
			}
			if (result.Count == 0)
				return new CommonTypes.Entities.FactuurRegelCollection();
			else
				return result;
		}
		internal FactuurRegelCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			return DataTableToCollection(dt1);
		}

		///<summary>
		///   Leegt de hele tabel
		///</summary>
		public override void TruncateTable()
		{
			// A DELETE without a WHERE clause removes every row, including rows flagged as
			// deleted.
			this.Database.ExecuteNonQuerySql("DELETE FROM [factuurregel]");
		}

		/// <summary>
		/// Copies one DataRow onto the given FactuurRegel. Every column is optional: a column
		/// missing from the result leaves its property as it was, which lets partial selects such
		/// as the id-only query in SelectID be mapped. A DBNull gives 0, false or null depending on
		/// the type. Apart from ID and cnt, the values are unboxed with direct casts, so the column
		/// types must match exactly (int, long, decimal, bool); any other type throws
		/// InvalidCastException.
		/// </summary>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			FactuurRegel actualItem = (FactuurRegel)entity;
			// The ID falls back to 0 when the column is absent or NULL, and Convert.ToInt32
			// tolerates any numeric type here.
			entity.ID = dr.Table.Columns.Contains("ID") ? (dr["ID"] != System.DBNull.Value ? System.Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;

			object tempValue;

			if (dr.Table.Columns.Contains("factuurid"))
			{
				tempValue = dr["factuurid"];
				actualItem.FactuurID = tempValue != System.DBNull.Value ? (int)tempValue : 0;
			}
			if (dr.Table.Columns.Contains("rank"))
			{
				tempValue = dr["rank"];
				actualItem.Rank = tempValue != System.DBNull.Value ? (int)tempValue : 0;
			}
			if (dr.Table.Columns.Contains("type"))
			{
				tempValue = dr["type"];
				actualItem.Type = tempValue != System.DBNull.Value ? (int)tempValue : 0;
			}
			if (dr.Table.Columns.Contains("artikelnummer"))
			{
				tempValue = dr["artikelnummer"];
				// Trailing spaces are trimmed, so padded fixed-width text comes back without its
				// padding; NULL maps to null rather than an empty string.
				actualItem.ArtikelNummer = tempValue != System.DBNull.Value ? tempValue.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("OmzetKaartNr"))
			{
				tempValue = dr["OmzetKaartNr"];
				if (tempValue != System.DBNull.Value)
				{
					// The stored long is wrapped in a B36; NULL clears the property to null.
					actualItem.OmzetKaartNr = new B36((long)tempValue);
				}
				else
				{
					actualItem.OmzetKaartNr = null;
				}
			}
			if (dr.Table.Columns.Contains("omschrijving"))
			{
				tempValue = dr["omschrijving"];
				actualItem.Omschrijving = tempValue != System.DBNull.Value ? tempValue.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("aantal"))
			{
				tempValue = dr["aantal"];
				// Decimal columns are wrapped in the entity's own Decimal or Money types, and NULL
				// becomes null, matching the "null" literal InsertUpdateValues writes back.
				actualItem.Aantal = tempValue != System.DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)tempValue) : null;
			}
			if (dr.Table.Columns.Contains("prijs"))
			{
				tempValue = dr["prijs"];
				actualItem.Prijs = tempValue != System.DBNull.Value ? new Money((decimal)tempValue) : null;
			}
			if (dr.Table.Columns.Contains("prijsper"))
			{
				tempValue = dr["prijsper"];
				actualItem.PrijsPer = tempValue != System.DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)tempValue) : null;
			}
			if (dr.Table.Columns.Contains("prijsincbtw"))
			{
				tempValue = dr["prijsincbtw"];
				// A NULL flag reads as false, so on a later save it is written back as 0, not
				// NULL.
				actualItem.PrijsIncBTW = tempValue != System.DBNull.Value ? (bool)tempValue : false;
			}
			if (dr.Table.Columns.Contains("btwcode"))
			{
				tempValue = dr["btwcode"];
				if (tempValue != System.DBNull.Value)
				{
					actualItem.BTWCode = new B36((long)tempValue);
				}
				else
				{
					actualItem.BTWCode = null;
				}
			}
			if (dr.Table.Columns.Contains("btwpercentage"))
			{
				tempValue = dr["btwpercentage"];
				actualItem.BTWPercentage = tempValue != System.DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)tempValue) : null;
			}
			if (dr.Table.Columns.Contains("kortingspercentage"))
			{
				tempValue = dr["kortingspercentage"];
				actualItem.KortingPercentage = tempValue != System.DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)tempValue) : null;
			}
			if (dr.Table.Columns.Contains("kortingsbedrag"))
			{
				tempValue = dr["kortingsbedrag"];
				actualItem.KortingBedrag = tempValue != System.DBNull.Value ? new Money((decimal)tempValue) : null;
			}
			if (dr.Table.Columns.Contains("regeltotaal"))
			{
				tempValue = dr["regeltotaal"];
				actualItem.RegelTotaal = tempValue != System.DBNull.Value ? new Money((decimal)tempValue) : null;
			}
			if (dr.Table.Columns.Contains("btwtotaal"))
			{
				tempValue = dr["btwtotaal"];
				actualItem.BTWTotaal = tempValue != System.DBNull.Value ? new Money((decimal)tempValue) : null;
			}
			if (dr.Table.Columns.Contains("extra"))
			{
				tempValue = dr["extra"];
				// The trimmed text is passed together with the current Extra into the new
				// Document. On NULL the existing Extra is kept rather than cleared, so
				// InsertUpdateValues can still read its OuterXml.
				actualItem.Extra = tempValue != System.DBNull.Value ? new Document(tempValue.ToString().TrimEnd(" ".ToCharArray()), actualItem.Extra) : actualItem.Extra;
			}
			if (dr.Table.Columns.Contains("cnt"))
			{
				// GroupCount is set only when the result has a cnt column; its value is converted
				// with Convert.ToInt32, so any numeric type works.
				actualItem.GroupCount = System.Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			}
			return entity;
		}

		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sql = new StringBuilder();
			FactuurRegel actualItem = (FactuurRegel)item;
			sql.Append("INSERT INTO [factuurregel] (");
			// The column list and the VALUES list are built in two passes over the same unmodified
			// dictionary, which enumerates in the same order both times, so each value lines up
			// with its column.
			Dictionary<string, string> insertUpdateValues = InsertUpdateValues(actualItem, true, keepCM);
			bool firsttime = true;
			foreach (KeyValuePair<string, string> pair in insertUpdateValues)
			{
				if (firsttime)
				{
					// The first entry is written without a comma and every later one is prefixed
					// with one, giving for example "[id],[factuurid],..." with no trailing
					// separator.
					sql.Append(pair.Key);
					firsttime = false;
				}
				else
				{
					sql.Append("," + pair.Key);
				}
			}
			sql.Append(") VALUES (");
			firsttime = true;
			foreach (KeyValuePair<string, string> pair in insertUpdateValues)
			{
				if (firsttime)
				{
					sql.Append(pair.Value);
					firsttime = false;
				}
				else
				{
					sql.Append("," + pair.Value);
				}
			}
			sql.Append(");");
			return sql.ToString();
		}

		protected override Dictionary<string, string> InsertUpdateValues(FactuurRegel actualItem, bool insert, bool keepCM)
		{
			// Every value is already a finished SQL literal: numbers use invariant formatting (an
			// Aantal of 2.5 with "g" gives "2.5"), booleans become 1 or 0, nulls become the bare
			// word null, and text goes through Database.EscapeString. The id is included as well,
			// so the entity must carry its ID before an insert. Extra must not be null, since its
			// OuterXml is read without a check.
			return new Dictionary<string, string>
			{
				{ "[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture) },
				{ "[factuurid]", actualItem.FactuurID.ToString(CultureInfo.InvariantCulture) },
				{ "[rank]", actualItem.Rank.ToString(CultureInfo.InvariantCulture) },
				{ "[type]", actualItem.Type.ToString(CultureInfo.InvariantCulture) },
				{ "[artikelnummer]", Database.EscapeString(actualItem.ArtikelNummer) },
				{ "[omzetkaartnr]", actualItem.OmzetKaartNr == null ? "null" : actualItem.OmzetKaartNr.Value.ToString(CultureInfo.InvariantCulture) },
				{ "[omschrijving]", Database.EscapeString(actualItem.Omschrijving) },
				{ "[aantal]", actualItem.Aantal == null ? "null" : actualItem.Aantal.Value.ToString("g", CultureInfo.InvariantCulture) },
				{ "[prijs]", actualItem.Prijs == null ? "null" : Conversions.DecimalToString(actualItem.Prijs.Value) },
				{ "[prijsper]", actualItem.PrijsPer == null ? "null" : actualItem.PrijsPer.Value.ToString("g", CultureInfo.InvariantCulture) },
				{ "[prijsincbtw]", actualItem.PrijsIncBTW ? "1" : "0" },
				{ "[btwcode]", actualItem.BTWCode == null ? "null" : actualItem.BTWCode.Value.ToString(CultureInfo.InvariantCulture) },
				{ "[btwpercentage]", actualItem.BTWPercentage == null ? "null" : actualItem.BTWPercentage.Value.ToString("g", CultureInfo.InvariantCulture) },
				{ "[kortingspercentage]", actualItem.KortingPercentage == null ? "null" : actualItem.KortingPercentage.Value.ToString("g", CultureInfo.InvariantCulture) },
				{ "[kortingsbedrag]", actualItem.KortingBedrag == null ? "null" : Conversions.DecimalToString(actualItem.KortingBedrag.Value) },
				{ "[regeltotaal]", actualItem.RegelTotaal == null ? "null" : Conversions.DecimalToString(actualItem.RegelTotaal.Value) },
				{ "[btwtotaal]", actualItem.BTWTotaal == null ? "null" : Conversions.DecimalToString(actualItem.BTWTotaal.Value) },
				{ "[extra]", Database.EscapeString(actualItem.Extra.OuterXml) }
			};
		}

		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sql = new StringBuilder();
			FactuurRegel actualItem = (FactuurRegel)item;
			// The same dictionary is used as for inserts, so every column, [id] included, is
			// rewritten as "column = value".
			sql.Append("UPDATE [factuurregel] SET ");

			Dictionary<string, string> insertUpdateValues = InsertUpdateValues(actualItem, false, keepCM);
			bool firsttime = true;
			foreach (KeyValuePair<string, string> pair in insertUpdateValues)
			{
				if (firsttime)
				{
					sql.Append(pair.Key + " = " + pair.Value);
					firsttime = false;
				}
				else
				{
					sql.Append("," + pair.Key + " = " + pair.Value);
				}
			}
			// The row is selected by the entity's own ID, so an update with an ID that does not
			// exist changes no rows.
			sql.Append(" WHERE ID=" + item.ID.ToString() + ";\r\n");
			return sql.ToString();
		}

		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();
			// Rows are removed physically, unlike FlagDeleteCommand below, which only sets the
			// Deleted flag; the method only returns the SQL for the caller to run.
			sql.Append("DELETE FROM [factuurregel] WHERE ID IN (" + ids.ToString() + ");\r\n");
			return sql.ToString();
		}

		internal override string PurgeCommand()
		{
			StringBuilder sql = new StringBuilder();
			// Removes physically only the rows that were flagged before with Deleted=1.
			sql.Append("DELETE FROM [factuurregel] WHERE DELETED=1;\r\n");
			return sql.ToString();
		}

		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();
			// The deleted=0 filter touches only rows that are not yet flagged, so running the
			// command twice changes nothing the second time.
			sql.Append("Update [factuurregel] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");
			return sql.ToString();
		}

		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();
			// The opposite of the flag command: only rows that are currently flagged are reset to
			// 0.
			sql.Append("Update [factuurregel] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");
			return sql.ToString();
		}

		///<summary>
		///   Een processor object om volgens een array van Clauses een native SQL query te genereren
		///</summary>
		protected override QueryProcessor GetClauseProcessor()
		{
			// A new processor is created for each query, so no state from Init or ProcessQuery
			// carries over between calls.
			return new FactuurRegelQueryProcessorSQL();
		}

		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			// A request for zero rows returns 0 without touching the database.
			if (rowsToAllocate == 0)
			{
				return 0;
			}
			// The name is placed inside a bracketed identifier within a quoted dynamic-SQL string,
			// so "]" and "'" are doubled for those two levels of quoting.
			string quotedTableName = (tableName ?? "").Replace("]", "]]").Replace("'", "''");
			StringBuilder sql = new StringBuilder();
			sql.Append("SET NOCOUNT ON;\r\n");
			// With XACT_ABORT on, any runtime error rolls back the whole transaction, so Keys is
			// never left half updated.
			sql.Append("SET XACT_ABORT ON;\r\n");
			// Serializable isolation, together with the TABLOCKX hint below, holds an exclusive
			// lock on Keys until the commit, so two callers cannot reserve the same range.
			sql.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
			sql.Append("BEGIN TRANSACTION;\r\n");
			sql.Append("DECLARE @NewID int;\r\n");
			sql.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Database.EscapeString(tableName) + ");\r\n");
			// A table with no Keys row yet starts counting from 0.
			sql.Append("IF @NewID is null\r\n");
			sql.Append("    BEGIN\r\n");
			sql.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Database.EscapeString(tableName) + ", 0)\r\n");
			sql.Append("        SET @NewID = 0\r\n");
			sql.Append("    END\r\n");
			sql.Append("DECLARE @Sql nvarchar(MAX);\r\n");
			sql.Append("DECLARE @temp table	(cnt int);\r\n");
			sql.Append("DECLARE @LastId	 int;\r\n");
			sql.Append("SET @LastID = @NewID + " + rowsToAllocate.ToString() + ";\r\n");
			// Counts the existing rows whose id falls in the range about to be handed out, (NewID,
			// NewID + rowsToAllocate]. The dynamic SQL lets the table name be a parameter.
			sql.Append("SET @Sql= 'select COUNT(*) as cnt from [" + quotedTableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
			sql.Append("INSERT INTO @temp exec(@Sql);\r\n");
			sql.Append("DECLARE @doublecheck INT;\r\n");
			sql.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
			// If the range is already in use, the counter jumps to the table's current MAX(id).
			// The result lands in the cnt column of @temp by position. For example, with LastValue
			// 100, 5 rows and an existing id of 103 while MAX(id) is 250, NewID becomes 250.
			sql.Append("IF @doublecheck > 0\r\n");
			sql.Append("    BEGIN\r\n");
			sql.Append("        DELETE FROM @temp;\r\n");
			sql.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + quotedTableName + "]';\r\n");
			sql.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
			sql.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
			sql.Append("    END\r\n");
			// Stores the end of the reserved block; in the example above this is 255, or 105 when
			// the range 101–105 was free.
			sql.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate.ToString() + " where TableName=" + Database.EscapeString(tableName) + ";\r\n");
			// The value returned is the first ID of the block (251 or 101 in the examples); the
			// caller owns IDs up to and including this value + rowsToAllocate − 1.
			sql.Append("SET @NewID = @NewID + 1\r\n");
			sql.Append("COMMIT TRANSACTION\r\n");
			// The isolation level persists on the session after the commit, so it is set back to
			// READ COMMITTED for later statements on the same connection.
			sql.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
			sql.Append("SELECT ISNULL(@NewID,1);\r\n");
			// The final SELECT yields an int, and ISNULL makes it 1 if @NewID is null, so the cast
			// receives a number rather than NULL.
			return (int)Database.ExecuteScalarSql(sql.ToString());
		}
	}
}
