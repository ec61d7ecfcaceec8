/*
 * Maps the [adres] table between SQL rows and Adres entities. The query methods build a
 * SearchCommand, let AdresQueryProcessorSQL turn the Query's clauses into WHERE, ORDER BY and
 * GROUP BY fields, run the generated SQL and convert the first result table into entities, with
 * GetEntity filling each one. The write-side methods only build and return SQL text (insert,
 * update, hard delete, soft-delete flag and its undo, purge) from the column map in
 * InsertUpdateValues, and leave running it to the caller. AllocateRows reserves a block of ids
 * through a Keys table inside one serializable transaction, jumping past ids that already exist in
 * the target table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Renterel.DataLayer;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL
{
	/// <summary>
	/// Summary description for AdresTableSQLBase.
	/// </summary>
	public abstract class AdresTableSQLBase : AdresTable
	{
		#region Constructors
		//###########################################################################
		//##
		//##  CONSTRUCTORS
		//##
		//###########################################################################
		
		protected AdresTableSQLBase(Administratie database) : base(database)
		{
		}
		#endregion


	
		//###########################################################################
		//##
		//##  PUBLIC METHODS
		//##
		//###########################################################################
		/// <summary>
		/// Select all the raw rows
		/// </summary>
		/// <returns>A data structure from the database</returns>
		public override RawTable  SelectAllRaw()
		{
			return this.SelectAllRaw("adres");
		}

		/// <summary>
		/// Select an ID collection for the given query
		/// </summary>
		/// <param name="q">Query</param>
		/// <param name="count">The amount of records to select</param>
		/// <returns>ID collection</returns>
		public override HierarchicalBaseEntityCollection SelectID(CommonTypes.Clauses.Query q, int count)
		{
            HierarchicalBaseEntityCollection coll = new HierarchicalBaseEntityCollection();
            // The search command targets the bracketed table name in Normal mode; the same command
            // object is filled by the processor below and then rendered by GenerateSql.
            SearchCommand cmd = this.Database.GetSearchCommand("[adres]", Mode.Normal, this.Database);
            // The row limit is handed to the command unchanged; how it is applied is left to the
            // command's SQL generation.
            cmd.Count = count;
            QueryProcessor clauseProc = this.GetClauseProcessor();
            // Only the id column is requested, so each result row yields a bare
            // HierarchicalBaseEntity that carries just its ID.
            cmd.SelectFields.Add("[adres].id");
            // Init runs on the command before ProcessQuery applies the clauses of q; both change
            // the same cmd, so its SQL is generated only after both calls.
            clauseProc.Init(cmd);
            clauseProc.ProcessQuery(cmd, q);
            // ExecuteSql may hand back null, which is handled below by returning an empty
            // collection.
            DataSet results2 = this.Database.ExecuteSql(cmd.GenerateSql());
            if (results2 != null)
            {
                if (results2.Tables.Count > 0 && results2.Tables.Count > 0)
                {
                    // Only the first result table is read; any further result sets are ignored.
                    foreach (DataRow dr in results2.Tables[0].Rows)
                    {
                        // A DBNull id would make Convert.ToInt32 throw InvalidCastException; the
                        // invariant culture keeps the conversion independent of locale.
                        HierarchicalBaseEntity entity = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                        coll.Add(entity);
                    }
                }
                    // The DataSet is disposed once the ids are copied out, because the entities
                    // hold only integers.
                    results2.Dispose();
            }
            // An empty result returns a fresh empty collection, so callers always get a non-null
            // collection, also when ExecuteSql returned null.
            if (coll.Count == 0)
            {
                return new HierarchicalBaseEntityCollection();
            }
            return coll;
		}

		/// <summary>
		/// Select a collection for the given query
		/// </summary>
		/// <param name="q">Query</param>
		/// <param name="count">The amount of records to select</param>
		/// <returns>Collection</returns>
		public override AdresCollection Select(CommonTypes.Clauses.Query q, int count)
		{
            AdresCollection coll = new AdresCollection();
            // Same flow as SelectID, but no select field is added here, so the columns come from
            // whatever the command and processor supply.
            SearchCommand cmd = this.Database.GetSearchCommand("[adres]", Mode.Normal, this.Database);
            cmd.Count = count;
			QueryProcessor clauseProc = this.GetClauseProcessor();
            clauseProc.Init(cmd);
            clauseProc.ProcessQuery(cmd, q);
            DataSet results2 = this.Database.ExecuteSql(cmd.GenerateSql());
            if (results2 != null)
            {
                if (results2.Tables.Count > 0)
                {
                    // GetEntity checks every column before reading it, so entities can be built
                    // from whatever subset of columns the query returned.
                    coll = this.DataTableToCollection(results2.Tables[0]);
                }
                // Disposed after conversion; the entities keep copies of the values they need.
                results2.Dispose();
            }
            if (coll.Count == 0)
            {
                return new AdresCollection();
            }
            return coll;
		}

		/// <summary>
		/// Select a collection for the given primary key
		/// </summary>
		/// <param name="ids">IntCollection with keys</param>
        /// <param name="deleted">If you would like to obtain deleted records.</param>
		/// <returns></returns>
		public override AdresCollection Select(IntCollection ids, bool deleted) 
		{
			// An empty key list returns early, which also keeps the query from ending up with "IN
			// ()", which is not valid SQL.
			if (ids.Count == 0)
			{
				return new AdresCollection();
			}
			
			AdresCollection coll = new AdresCollection();
			
			StringBuilder sb = new StringBuilder();
			sb.Append("SELECT [adres].*\r\n");
			sb.Append("FROM [adres]\r\n");
			// The key list is the text of IntCollection.ToString(), which must form a valid SQL IN
			// list; for example ids 3 and 7 give "WHERE ID IN (3,7)".
			sb.Append("WHERE ID IN ("+ids.ToString()+")");
            // With deleted false, rows flagged by FlagDeleteCommand (deleted = 1) are left out;
            // with true every matching row is returned whatever its flag.
            if (!deleted)
            {
                sb.Append(" AND deleted = 0");
            }
            sb.Append(";\r\n");

			DataSet results2 = this.Database.ExecuteSql(sb.ToString());
			if (results2 != null)
			{
                if (results2.Tables.Count > 0 && results2.Tables.Count > 0)
                {
                    // Only the first result table is converted.
                    coll = DataTableToCollection(results2.Tables[0]);
                }
                results2.Dispose();
			}
			// An empty or failed query returns a fresh empty collection rather than null.
			if (coll.Count==0)
			{
				return new AdresCollection();
			}
			else
			{
				return coll;
			}
		}

		//###########################################################################
		//##
		//##  INTERNAL METHODS
		//##
		//###########################################################################

		internal AdresCollection DataTableToCollection(DataTable dt1, DataTable dt2) 
		{
			//adres fields are in dt1
			return DataTableToCollection(dt1);
		}
		
		//###########################################################################
		//##
		//##  PROTECTED METHODS
		//##
		//###########################################################################

		/// <summary>
		/// Truncate the table.
		/// </summary>
		public override void TruncateTable()
		{
			// Rows are removed with DELETE; the table's row in Keys is not touched, so
			// AllocateRows carries on numbering from the stored LastValue.
			this.Database.ExecuteNonQuerySql("DELETE FROM [adres]");
		}
		
		/// <summary>
		/// Build a new entity from a row
		/// </summary>
		/// <param name="dr">DataRow</param>
        /// <param name="entity">New entity</param>
		/// <returns>Entity</returns>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			// entity and c refer to the same object; a non-Adres entity makes this cast throw
			// InvalidCastException.
			Adres c = (Adres)entity;
			
			// ID becomes 0 when the column is missing or null; DataColumnCollection.Contains and
			// the DataRow indexer match names case-insensitively, so "ID" and "id" find the same
			// column.
			entity.ID = dr.Table.Columns.Contains("ID") ? (dr["ID"] != System.DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;
            object o;
            // Every column is optional: a missing column leaves that property as it was on the
            // passed-in entity, so an id-only result still maps.
            if (dr.Table.Columns.Contains("naam1"))
            {
                o = dr["naam1"];
                // Trailing spaces are cut off, so "Ab  " becomes "Ab"; DBNull becomes null rather
                // than an empty string.
                c.Naam1 = (o != System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : (string)null);
            }

            if (dr.Table.Columns.Contains("naam2"))
            {
                o = dr["naam2"];
                c.Naam2 = (o != System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : (string)null);
            }

            if (dr.Table.Columns.Contains("adres"))
            {
                o = dr["adres"];
                c.Adres = (o != System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : (string)null);
            }

            if (dr.Table.Columns.Contains("postcode"))
            {
                o = dr["postcode"];
                c.Postcode = (o != System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : (string)null);
            }

            if (dr.Table.Columns.Contains("plaats"))
            {
                o = dr["plaats"];
                c.Plaats = (o != System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : (string)null);
            }

            if (dr.Table.Columns.Contains("staat"))
            {
                o = dr["staat"];
                c.Staat = (o != System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : (string)null);
            }

            if (dr.Table.Columns.Contains("land"))
            {
                o = dr["land"];
                c.Land = (o != System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : (string)null);
            }

            if (dr.Table.Columns.Contains("tel"))
            {
                o = dr["tel"];
                c.Tel = (o != System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : (string)null);
            }

            if (dr.Table.Columns.Contains("fax"))
            {
                o = dr["fax"];
                c.Fax = (o != System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : (string)null);
            }

            if (dr.Table.Columns.Contains("mail"))
            {
                o = dr["mail"];
                c.Mail = (o != System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : (string)null);
            }

            if (dr.Table.Columns.Contains("format"))
            {
                o = dr["format"];
                c.Format = (o != System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : (string)null);
            }

            if (dr.Table.Columns.Contains("deleted"))
            {
                o = dr["deleted"];
                // This is an unboxing cast, not a conversion: the value must be a boxed Int32 or
                // an InvalidCastException follows; DBNull maps to 0.
                c.Deleted = (o != System.DBNull.Value ? (int)o : (int)0);
            }

            if (dr.Table.Columns.Contains("type"))
            {
                o = dr["type"];
                // Same unboxing rule as deleted: the column must come back as Int32, and DBNull
                // becomes 0.
                c.Type = (o != System.DBNull.Value ? (int)o : (int)0);
            }

            if (dr.Table.Columns.Contains("modified"))
            {
                o = dr["modified"];
                // The stored value is tagged as UTC, which matches the DateTime.UtcNow stamps that
                // InsertUpdateValues writes.
                c.Modified = (o != System.DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)o, System.DateTimeKind.Utc) : null);
            }

            if (dr.Table.Columns.Contains("created"))
            {
                o = dr["created"];
                // A null created value gives a null Created rather than a default date.
                c.Created = (o != System.DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)o, System.DateTimeKind.Utc) : null);
            }


			//count
			if (dr.Table.Columns.Contains("cnt")) entity.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			
			// The same object that was passed in is returned, now filled; GroupCount is copied
			// only when a cnt column exists in the result.
			return entity;
		}
		
		/// <summary>
		/// Builds "INSERT INTO [adres] (cols) VALUES (vals);" by walking the same dictionary twice;
		/// an unchanged Dictionary enumerates in the same order both times, so each column lines up
		/// with its value.
		/// </summary>
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			Adres c = (Adres)item;
			
			//Insert 
			sb.Append("INSERT INTO [adres] (");
			// insert is true here, so a fresh created stamp is included unless keepCM keeps the
			// entity's own stamps.
			Dictionary<string,string> columnsAndValues = this.InsertUpdateValues(c,true,keepCM);

			// The flag puts a comma before every item except the first, so the lists have no
			// leading comma.
			bool firstValue = true;
			foreach (KeyValuePair<string,string>KeyValue in columnsAndValues)
			{
				if (firstValue) 
				{
					sb.Append(KeyValue.Key);
					firstValue=false;
				}
				else
				{
					sb.Append("," + KeyValue.Key);
				}
			}
            
			sb.Append(") VALUES (");

			// Reset before the value pass so the values list also starts without a comma.
			firstValue = true;
			foreach (KeyValuePair<string,string>KeyValue in columnsAndValues)
			{
				if (firstValue)
				{
					sb.Append(KeyValue.Value);
					firstValue = false;
				}
				else
				{
					sb.Append("," + KeyValue.Value);
				}
			}
			
			sb.Append(");");
			return sb.ToString();
		}

		/// <summary>
		/// Column-to-SQL-literal map shared by INSERT and UPDATE. Created is written only on insert
		/// unless keepCM keeps the entity's own stamps.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(Adres actualItem, bool insert, bool keepCM)
		{
			// Keys are bracketed column names and values are ready SQL text: numbers in invariant
			// culture and strings from EscapeString, placed into the statement as they are.
			Dictionary<string, string> columnsAndValues = new Dictionary<string, string>();
			// The id is part of the map, so an UPDATE also sets [id] to the entity's current ID.
			columnsAndValues.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			columnsAndValues.Add("[naam1]", Database.EscapeString(actualItem.Naam1));
			columnsAndValues.Add("[naam2]", Database.EscapeString(actualItem.Naam2));
			columnsAndValues.Add("[adres]", Database.EscapeString(actualItem.Adres));
			columnsAndValues.Add("[postcode]", Database.EscapeString(actualItem.Postcode));
			columnsAndValues.Add("[plaats]", Database.EscapeString(actualItem.Plaats));
			columnsAndValues.Add("[staat]", Database.EscapeString(actualItem.Staat));
			columnsAndValues.Add("[land]", Database.EscapeString(actualItem.Land));
			columnsAndValues.Add("[tel]", Database.EscapeString(actualItem.Tel));
			columnsAndValues.Add("[fax]", Database.EscapeString(actualItem.Fax));
			columnsAndValues.Add("[mail]", Database.EscapeString(actualItem.Mail));
			columnsAndValues.Add("[format]", Database.EscapeString(actualItem.Format));
			// Invariant culture keeps locale-specific characters out of numeric literals.
			columnsAndValues.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			columnsAndValues.Add("[type]", actualItem.Type.ToString(CultureInfo.InvariantCulture));
			// With keepCM the entity's own stamps are written; a null stamp becomes the bare SQL
			// keyword null.
			if (keepCM)
			{
				columnsAndValues.Add("[created]", actualItem.Created == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Created.Value)));
				columnsAndValues.Add("[modified]", actualItem.Modified == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Modified.Value)));
			}
			else
			{
				// Without keepCM, an update (insert false) gets only [modified], so its SET leaves
				// created as stored; an insert gets both, taken from two separate UtcNow reads.
				if (insert)
				{
					columnsAndValues.Add("[created]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
				}
				columnsAndValues.Add("[modified]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
			}
			return columnsAndValues;
		}

		/// <summary>
		/// Builds "UPDATE [adres] SET [id] = 5,[naam1] = ...,[modified] = ... WHERE ID=5;" from the
		/// same column map that InsertCommand uses.
		/// </summary>
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			Adres c = (Adres)item;
			
			sb.Append("UPDATE [adres] SET ");
			// insert is false, so created is written only when keepCM is true.
			Dictionary<string,string> columnsAndValues = this.InsertUpdateValues(c,false,keepCM);

			bool firstValue = true;
			foreach (KeyValuePair<string,string>KeyValue in columnsAndValues)
			{
				if (firstValue) 
				{
					sb.Append(KeyValue.Key + " = " + KeyValue.Value);
					firstValue = false;
				}
				else
				{
					sb.Append("," + KeyValue.Key + " = " + KeyValue.Value);
				}
			}
            
			// The row is matched on the entity's ID; an entity whose ID matches no row produces a
			// statement that changes nothing.
			sb.Append(" WHERE ID="+item.ID.ToString()+";\r\n");

			return sb.ToString();
		}
		

		/// <summary>
		/// A hard delete that removes the given rows whatever their deleted flag; ids must render
		/// as an IN list as in Select.
		/// </summary>
		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [adres] WHERE ID IN ("+ids.ToString()+");\r\n");
			return sb.ToString();
		}

        /// <summary>
        /// Removes every row that has been soft-deleted (deleted = 1) by FlagDeleteCommand, across
        /// the whole table.
        /// </summary>
        internal override string PurgeCommand()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM [adres] WHERE DELETED=1;\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Soft delete: sets the flag and a fresh modified stamp; the "AND deleted=0" condition
        /// leaves rows that are already flagged with their earlier modified value.
        /// </summary>
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Update [adres] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Mirror of FlagDeleteCommand: only rows that are currently flagged are cleared and
        /// restamped.
        /// </summary>
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Update [adres] SET deleted=0, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
            return sb.ToString();
        }

		/// <summary>
		/// A new processor is created on each call, so no clause state carries over between
		/// queries.
		/// </summary>
		protected override QueryProcessor GetClauseProcessor()
		{
			return new AdresQueryProcessorSQL();
		}

		/// <summary>
		/// Function that returns next free ID
		/// </summary>
        /// <param name="tableName">Name of the table for which to allocate an ID</param>
		/// <param name="rowsToAllocate">Amount of rows to allocate.</param>
		/// <returns>last allocated ID</returns>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
            // Asking for zero rows returns 0 at once and leaves Keys unchanged.
            if (rowsToAllocate == 0)
            {
                return 0;
            }
			// The name goes inside brackets inside a quoted dynamic SQL string, so "]" and "'" are
			// both doubled to stay inside those delimiters.
			string quotedTableName = (tableName ?? string.Empty).Replace("]", "]]").Replace("'", "''");
			StringBuilder sb = new StringBuilder();
			// NOCOUNT keeps row-count messages out of the batch, and XACT_ABORT rolls back the
			// whole transaction on any runtime error, so Keys is never left partly updated.
			sb.Append("SET NOCOUNT ON;\r\n");
			sb.Append("SET XACT_ABORT ON;\r\n");
			// SERIALIZABLE together with the TABLOCKX hint below makes concurrent allocators wait
			// on Keys, so two callers cannot read the same LastValue.
			sb.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
			sb.Append("BEGIN TRANSACTION;\r\n");
			sb.Append("DECLARE @NewID int;\r\n");
			// @NewID holds the last id handed out for this table; it is null when Keys has no row
			// for the table yet.
			sb.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ");\r\n");
			sb.Append("IF @NewID is null\r\n");
			sb.Append("    BEGIN\r\n");
			// The first allocation for a table creates its Keys row starting at 0.
			sb.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)\r\n");
			sb.Append("        SET @NewID = 0\r\n");
			sb.Append("    END\r\n");
			
			//check if rows have been inserted by user (@NewID <> value retrieved)
			sb.Append("DECLARE @Sql nvarchar(MAX);\r\n");
			sb.Append("DECLARE @temp table\t(cnt int);\r\n");
			sb.Append("DECLARE @LastId\t int;\r\n");
			// Range to check: with LastValue 100 and 5 rows requested, ids 101 to 105.
			sb.Append("SET @LastID = @NewID + " + rowsToAllocate.ToString() + ";\r\n");
			// Dynamic SQL is needed because the table name is only known at run time; the count of
			// existing rows in the range is read with READCOMMITTED.
			sb.Append("SET @Sql= 'select COUNT(*) as cnt from [" + quotedTableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
			
			// The dynamic result is caught in a table variable so the batch can read the number
			// back.
			sb.Append("INSERT INTO @temp exec(@Sql);\r\n");

			sb.Append("DECLARE @doublecheck INT;\r\n");
			sb.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
			// When any id in the range is taken, the start moves to the table's highest id; with
			// MAX(id) 130 and 5 rows, Keys becomes 135 and 131 is returned.
			sb.Append("IF @doublecheck > 0\r\n");
			sb.Append("    BEGIN\r\n");
			sb.Append("        DELETE FROM @temp;\r\n");
			sb.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + quotedTableName + "]';\r\n");
			sb.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
			// MAX(id) lands in the cnt column of @temp; it cannot be null here because at least
			// one row was just counted.
			sb.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
			sb.Append("    END\r\n");


			// Keys now records the last id of the reserved block.
			sb.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate.ToString() + " where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ";\r\n");
			// Adding 1 gives the first id of the block, which is what the method returns.
			sb.Append("SET @NewID = @NewID + 1\r\n");
			sb.Append("COMMIT TRANSACTION\r\n");
			// The isolation level is put back because a SET TRANSACTION ISOLATION LEVEL stays in
			// force for the rest of the session.
			sb.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
			sb.Append("SELECT ISNULL(@NewID,1);\r\n");
			// The scalar is unboxed, which works because @NewID is declared int.
			return (int)this.Database.ExecuteScalarSql(sb.ToString());
		}
	}

	#region Query Processors

	/// <summary>
	/// Query processor
	/// </summary>
	internal class AdresQueryProcessorSQL : AdresQueryProcessorSQLBase
	{
	}

	/// <summary>
	/// ClauseProcessor for derived classes
	/// </summary>
	internal abstract class AdresQueryProcessorSQLBase : QueryProcessor
	{
		/// <summary>
		/// Maps each supported clause entity to a WhereClause on its qualified column; the last
		/// argument is true for the text columns and false for ID, deleted and type.
		/// </summary>
		public override string ProcessClauseEntity(CommonTypes.Clauses.Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
                case ClauseEntity.ID:
                    return new WhereClause("[adres].ID",clause.MatchType,clause.Value,false).ToString();
                case ClauseEntity.Naam1:
                    return new WhereClause("[adres].[naam1]",clause.MatchType,clause.Value,true).ToString();
                case ClauseEntity.Naam2:
                    return new WhereClause("[adres].[naam2]",clause.MatchType,clause.Value,true).ToString();
                case ClauseEntity.Adres:
                    return new WhereClause("[adres].[adres]",clause.MatchType,clause.Value,true).ToString();
                case ClauseEntity.Postcode:
                    return new WhereClause("[adres].[postcode]",clause.MatchType,clause.Value,true).ToString();
                case ClauseEntity.Plaats:
                    return new WhereClause("[adres].[plaats]",clause.MatchType,clause.Value,true).ToString();
                case ClauseEntity.Staat:
                    return new WhereClause("[adres].[staat]",clause.MatchType,clause.Value,true).ToString();
                case ClauseEntity.Land:
                    return new WhereClause("[adres].[land]",clause.MatchType,clause.Value,true).ToString();
                case ClauseEntity.Tel:
                    return new WhereClause("[adres].[tel]",clause.MatchType,clause.Value,true).ToString();
                case ClauseEntity.Fax:
                    return new WhereClause("[adres].[fax]",clause.MatchType,clause.Value,true).ToString();
                case ClauseEntity.Mail:
                    return new WhereClause("[adres].[mail]",clause.MatchType,clause.Value,true).ToString();
                case ClauseEntity.Format:
                    return new WhereClause("[adres].[format]",clause.MatchType,clause.Value,true).ToString();
                case ClauseEntity.Deleted:
                    return new WhereClause("[adres].[deleted]",clause.MatchType,clause.Value,false).ToString();
                case ClauseEntity.Type:
                    return new WhereClause("[adres].[type]",clause.MatchType,clause.Value,false).ToString();
                default:
                    // Any other entity, Created and Modified included, goes to the base processor,
                    // unlike ordering, where they are handled here.
                    return base.ProcessClauseEntity(clause, batchCmd);
			}
		}

		protected override void ProcessOrderEntity(CommonTypes.Clauses.OrderBy item, SearchCommand batchCmd)
		{
			string direction = "";
			
			// Only Descending appends " DESC"; any other direction leaves the field bare, which
			// SQL sorts ascending, so Plaats descending gives "[adres].[plaats] DESC".
			if (item.SortingOrder == Direction.Descending)
			{
				direction = " DESC";
			}

			switch (item.Entity)
			{
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[adres].ID"+direction);
                    break;
                case ClauseEntity.Naam1:
                    batchCmd.OrderFields.Add("[adres].[naam1]"+direction);
                    break;
                case ClauseEntity.Naam2:
                    batchCmd.OrderFields.Add("[adres].[naam2]"+direction);
                    break;
                case ClauseEntity.Adres:
                    batchCmd.OrderFields.Add("[adres].[adres]"+direction);
                    break;
                case ClauseEntity.Postcode:
                    batchCmd.OrderFields.Add("[adres].[postcode]"+direction);
                    break;
                case ClauseEntity.Plaats:
                    batchCmd.OrderFields.Add("[adres].[plaats]"+direction);
                    break;
                case ClauseEntity.Staat:
                    batchCmd.OrderFields.Add("[adres].[staat]"+direction);
                    break;
                case ClauseEntity.Land:
                    batchCmd.OrderFields.Add("[adres].[land]"+direction);
                    break;
                case ClauseEntity.Tel:
                    batchCmd.OrderFields.Add("[adres].[tel]"+direction);
                    break;
                case ClauseEntity.Fax:
                    batchCmd.OrderFields.Add("[adres].[fax]"+direction);
                    break;
                case ClauseEntity.Mail:
                    batchCmd.OrderFields.Add("[adres].[mail]"+direction);
                    break;
                case ClauseEntity.Format:
                    batchCmd.OrderFields.Add("[adres].[format]"+direction);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[adres].[deleted]"+direction);
                    break;
                case ClauseEntity.Type:
                    batchCmd.OrderFields.Add("[adres].[type]"+direction);
                    break;
                case ClauseEntity.Created:
                    batchCmd.OrderFields.Add("[adres].[created]"+direction);
                    break;
                case ClauseEntity.Modified:
                    batchCmd.OrderFields.Add("[adres].[modified]"+direction);
                    break;
                default:
                    // Entities not listed here are passed to the base processor.
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
			}
		}

		protected override void ProcessGroupByEntity(CommonTypes.Clauses.GroupBy item, SearchCommand batchCmd)
		{
			//Dont set sortorder for group by. It generally screws up the aggregate fields,
			//since they are sorted by their multiple count
			
			switch (item.Entity)
			{
                // Group fields carry no direction suffix; Created and Modified fall through to the
                // base processor here as well.
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[adres].ID");
                    break;
                case ClauseEntity.Naam1:
                    batchCmd.GroupFields.Add("[adres].[naam1]");
                    break;
                case ClauseEntity.Naam2:
                    batchCmd.GroupFields.Add("[adres].[naam2]");
                    break;
                case ClauseEntity.Adres:
                    batchCmd.GroupFields.Add("[adres].[adres]");
                    break;
                case ClauseEntity.Postcode:
                    batchCmd.GroupFields.Add("[adres].[postcode]");
                    break;
                case ClauseEntity.Plaats:
                    batchCmd.GroupFields.Add("[adres].[plaats]");
                    break;
                case ClauseEntity.Staat:
                    batchCmd.GroupFields.Add("[adres].[staat]");
                    break;
                case ClauseEntity.Land:
                    batchCmd.GroupFields.Add("[adres].[land]");
                    break;
                case ClauseEntity.Tel:
                    batchCmd.GroupFields.Add("[adres].[tel]");
                    break;
                case ClauseEntity.Fax:
                    batchCmd.GroupFields.Add("[adres].[fax]");
                    break;
                case ClauseEntity.Mail:
                    batchCmd.GroupFields.Add("[adres].[mail]");
                    break;
                case ClauseEntity.Format:
                    batchCmd.GroupFields.Add("[adres].[format]");
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.GroupFields.Add("[adres].[deleted]");
                    break;
                case ClauseEntity.Type:
                    batchCmd.GroupFields.Add("[adres].[type]");
                    break;
                default:
                    // Entities not handled above are passed on unchanged to the base
                    // implementation.
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
			}
		}
	}
	#endregion
}
