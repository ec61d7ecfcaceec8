/*
 * Builds and runs SQL Server statements for the banksettings table and maps result rows to
 * BankSettings entities. Reads either go through a SearchCommand filled by the table's query
 * processor or use hand-built SQL for an id list. The Select methods convert rows with
 * DataTableToCollection, and GetEntity copies one row onto an entity. InsertCommand and
 * UpdateCommand share the column map from InsertUpdateValues, and they and the delete variants
 * only return SQL text. AllocateRows reserves a block of consecutive ids through the Keys table in
 * one serializable transaction.
 */
using System.Collections.Generic;
using CommonTypes.Entities;
using System;
using System.Globalization;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables.SQL;
using MelriNor.Xml;
using CommonTypes.Clauses;
using MelriNor.Data;

#pragma warning disable 1591

namespace Renterel.DataLayer.Tables.SQL
{
   public abstract class BankSettingsTableSQLBase
      : BankSettingsTable
   {
      protected BankSettingsTableSQLBase( Administratie database )
         : base( database )
      {
      }

      public override RawTable SelectAllRaw()
      {
         return SelectAllRaw( "banksettings" );
      }

      /// <summary>
      /// Returns only keys: each result row becomes a HierarchicalBaseEntity carrying nothing but
      /// its id.
      /// </summary>
      public override CommonTypes.Entities.HierarchicalBaseEntityCollection SelectID( Query q, int count )
      {
         HierarchicalBaseEntityCollection items = new HierarchicalBaseEntityCollection();

         SearchCommand cmd = Database.GetSearchCommand( "[banksettings]", Mode.Normal, Database );
         cmd.Count = count;
         QueryProcessor clauseProcessor = GetClauseProcessor();
         // The loop below reads dr["id"], so the generated SELECT has to include this column.
         cmd.SelectFields.Add( "[banksettings].id" );
         // Init and ProcessQuery both run before GenerateSql, because the SQL text is produced
         // from the state they leave on cmd.
         clauseProcessor.Init( cmd );
         clauseProcessor.ProcessQuery( cmd, q );
		  DataSet ds = Database.ExecuteSql( cmd.GenerateSql() );
		  // A null DataSet or one without tables leaves items empty, so the caller gets an empty
		  // collection rather than null. The DataSet is disposed after its rows have been copied.
		  if ( ds != null )
			{
				if ( ds.Tables.Count > 0 )
				{
					if ( ds.Tables.Count > 0 )
					{
						foreach ( DataRow dr in ds.Tables[ 0 ].Rows )
						{
							// Convert.ToInt32 with the invariant culture accepts any numeric id
							// type; a DBNull id throws here.
							HierarchicalBaseEntity item = new HierarchicalBaseEntity( Convert.ToInt32( dr[ "id" ], CultureInfo.InvariantCulture ) );
							items.Add( item );
						}
					}
				}
				ds.Dispose();
			}
         if ( items.Count == 0 )
         {
            return new HierarchicalBaseEntityCollection();
         }
         else
         {
            return items;
         }
      }

		/// <summary>
		/// Returns a BankSettingsCollection of banksettings items that match the criteria of the supplied query.
		/// </summary>
		/// <param name="q">The query to match.</param>
		/// <param name="count">The number of item to return.</param>
		/// <returns>A BankSettingsCollection containing the collection of BankSettings
		/// that match the query passed in.</returns>
      public override BankSettingsCollection Select( Query q, int count )
      {
         BankSettingsCollection items = new BankSettingsCollection();

         // No select field is added here, unlike SelectID; GetEntity reads each column only if it
         // is present.
         SearchCommand cmd = Database.GetSearchCommand( "[banksettings]", Mode.Normal, Database );
         cmd.Count = count;
         QueryProcessor clauseProcessor = GetClauseProcessor();
         clauseProcessor.Init( cmd );
         clauseProcessor.ProcessQuery( cmd, q );
		  DataSet ds = Database.ExecuteSql( cmd.GenerateSql() );
		  if ( ds != null )
			{
				if ( ds.Tables.Count > 0 )
				{
					items = DataTableToCollection( ds.Tables[ 0 ] );
				}
				ds.Dispose();
			}
         if ( items.Count == 0 )
         {
            return new BankSettingsCollection();
         }
         else
         {
            return items;
         }
      }

		/// <summary>
		/// Returns a BankSettingsCollection of banksettings items that match the criteria of the supplied ids.
		/// </summary>
		/// <param name="ids">The ids to match.</param>
		/// <returns>A BankSettingsCollection containing the collection 
		/// of BankSettings that match the supplied ids.</returns>
      public override BankSettingsCollection Select( IntCollection ids, bool deleted )
      {
         // An empty id list returns at once, so the statement below is never sent with IN (),
         // which SQL Server rejects.
         if ( ids.Count == 0 )
         {
            return new BankSettingsCollection();
         }
         BankSettingsCollection items = new BankSettingsCollection();
         StringBuilder sql = new StringBuilder();
         sql.Append( "SELECT [banksettings].*\r\n" );
         sql.Append( "FROM [banksettings]\r\n" );
         // The id list text comes straight from IntCollection.ToString() and is placed inside IN
         // (...).
         sql.Append( "WHERE ID IN (" + ids.ToString() + ")" );
         sql.Append( ";\r\n" );
		  DataSet ds = Database.ExecuteSql( sql.ToString() );
		  if ( ds != null )
			{
				if ( ds.Tables.Count > 0 )
				{
					if ( ds.Tables.Count > 0 )
					{
						items = DataTableToCollection( ds.Tables[ 0 ] );
					}
				}
				ds.Dispose();
			}
         if ( items.Count == 0 )
         {
            return new BankSettingsCollection();
         }
         else
         {
            return items;
         }
      }

      internal BankSettingsCollection DataTableToCollection( DataTable dt1, DataTable dt2 )
      {
         return DataTableToCollection( dt1 );
      }

		/// <summary>
		/// Remove all banksettings.
		/// </summary>
      public override void TruncateTable()
      {
         // Deletes every row, flagged or not. The counter in Keys is untouched, so later
         // AllocateRows calls keep counting upward.
         Database.ExecuteNonQuerySql( "DELETE FROM [banksettings]" );
      }

	  /// <summary>
	  /// Copies one row onto the passed-in entity, which must be a BankSettings or the cast throws.
	  /// Each column is read only when the row's table contains it, so a narrower select leaves the
	  /// other properties at their current values.
	  /// </summary>
	  protected override BaseEntity GetEntity( DataRow dr, BaseEntity entity )
         {
            BankSettings item = ( BankSettings ) entity;

            // DataColumnCollection and DataRow look up names case-insensitively, so "ID" and "id"
            // refer to the same column. A missing or DBNull id gives 0.
            entity.ID = dr.Table.Columns.Contains( "ID" ) ? ( dr[ "ID" ] != DBNull.Value ? Convert.ToInt32( dr[ "id" ], CultureInfo.InvariantCulture ) : 0 ) : 0;
            object columnValue;
            if ( dr.Table.Columns.Contains( "name" ) )
            {
               columnValue = dr[ "name" ];
               item.Name = ( columnValue != DBNull.Value ? columnValue.ToString().TrimEnd( " ".ToCharArray() ) : null );
            }
            if ( dr.Table.Columns.Contains( "filetype" ) )
            {
               columnValue = dr[ "filetype" ];
               item.FileType = ( columnValue != DBNull.Value ? columnValue.ToString().TrimEnd( " ".ToCharArray() ) : null );
            }
            if ( dr.Table.Columns.Contains( "rek" ) )
            {
               columnValue = dr[ "rek" ];
               // rek and last hold the OuterXml written by InsertUpdateValues. A value builds a
               // new Document from the trimmed text and the current Document, while DBNull keeps
               // the current Document instead of clearing it.
               item.Rek = ( columnValue != DBNull.Value ? new Document( columnValue.ToString().TrimEnd( " ".ToCharArray() ), item.Rek ) : item.Rek );
            }
            if ( dr.Table.Columns.Contains( "last" ) )
            {
               columnValue = dr[ "last" ];
               item.Last = ( columnValue != DBNull.Value ? new Document( columnValue.ToString().TrimEnd( " ".ToCharArray() ), item.Last ) : item.Last );
            }
            if ( dr.Table.Columns.Contains( "filename" ) )
            {
               columnValue = dr[ "filename" ];
               item.FileName = ( columnValue != DBNull.Value ? columnValue.ToString().TrimEnd( " ".ToCharArray() ) : null );
            }
            if ( dr.Table.Columns.Contains( "volgnr" ) )
            {
               columnValue = dr[ "volgnr" ];
               // The direct (int) unbox needs volgnr as a boxed Int32; DBNull gives 0.
               item.Volgnr = ( columnValue != DBNull.Value ? ( int ) columnValue : 0 );
            }
            if ( dr.Table.Columns.Contains( "cnt" ) )
            {
               // Unlike the other columns, cnt is converted without a DBNull check, so a null cnt
               // throws.
               entity.GroupCount = Convert.ToInt32( dr[ "cnt" ], CultureInfo.InvariantCulture );
            }

            return entity;
         }

      /// <summary>
      /// Builds one INSERT from the InsertUpdateValues map. The first loop joins the keys into the
      /// column list and the second joins the values. Both enumerate the same unmodified
      /// Dictionary, so the n-th column lines up with the n-th value. Example: [ID] 7 and [name]
      /// give INSERT INTO [banksettings] ([ID],[name]) VALUES (7,&lt;escaped name&gt;);
      /// </summary>
      internal override string InsertCommand( BaseEntity item, bool keepCM )
      {
         StringBuilder sql = new StringBuilder();

         BankSettings banksettings = ( BankSettings ) item;

         sql.Append( "INSERT INTO [banksettings] (" );
         Dictionary<string, string> insertValues = InsertUpdateValues( banksettings, true, keepCM );
         StringBuilder columns = new StringBuilder();
         StringBuilder values = new StringBuilder();
         bool first = true;
         foreach ( var item2 in insertValues )
         {
            if ( first )
            {
               columns.Append( item2.Key );
               first = false;
            }
            else
            {
               columns.Append( "," + item2.Key );
            }
         }
         sql.Append( columns.ToString() );
         sql.Append( ") VALUES (" );
         first = true;
         foreach ( var item2 in insertValues )
         {
            if ( first )
            {
               values.Append( item2.Value );
               first = false;
            }
            else
            {
               values.Append( "," + item2.Value );
            }
         }
         sql.Append( values.ToString() );
         sql.Append( ");" );

         return sql.ToString();
      }

      /// <summary>
      /// Column-to-SQL-literal map shared by INSERT and UPDATE; the table has no created or
      /// modified columns.
      /// </summary>
      protected override Dictionary<string, string> InsertUpdateValues( BankSettings actualItem, bool insert, bool keepCM )
      {
         // Values are literal SQL text ready to concatenate: numbers as invariant-culture digits,
         // and strings and the OuterXml of Rek and Last through Database.EscapeString. Because
         // [ID] is written explicitly, the entity must already carry its id before the INSERT, and
         // UPDATE rewrites [ID] with the same value.
         Dictionary<string, string> values = new Dictionary<string, string>();
         values.Add( "[ID]", actualItem.ID.ToString( CultureInfo.InvariantCulture ) );
         values.Add( "[name]", Database.EscapeString( actualItem.Name ) );
         values.Add( "[filetype]", Database.EscapeString( actualItem.FileType ) );
         values.Add( "[rek]", Database.EscapeString( actualItem.Rek.OuterXml ) );
         values.Add( "[last]", Database.EscapeString( actualItem.Last.OuterXml ) );
         values.Add( "[filename]", Database.EscapeString( actualItem.FileName ) );
         values.Add( "[volgnr]", actualItem.Volgnr.ToString( CultureInfo.InvariantCulture ) );
         return values;
      }

      /// <summary>
      /// For an entity with ID 7 this yields UPDATE [banksettings] SET [ID] = 7,[name] =
      /// ...,[volgnr] = ... WHERE ID=7; with every map entry joined as key = value.
      /// </summary>
      internal override string UpdateCommand( BaseEntity item, bool keepCM )
      {
         StringBuilder sql = new StringBuilder();

         BankSettings banksettings = ( BankSettings ) item;

         sql.Append( "UPDATE [banksettings] SET " );
         Dictionary<string, string> updateValues = InsertUpdateValues( banksettings, false, keepCM );
         bool first = true;
         foreach ( var item2 in updateValues )
         {
            if ( first )
            {
               sql.Append( item2.Key + " = " + item2.Value );
               first = false;
            }
            else
            {
               sql.Append( "," + item2.Key + " = " + item2.Value );
            }
         }
         
         sql.Append( " WHERE ID=" + item.ID.ToString() + ";\r\n" );

         return sql.ToString();
      }

      internal override string DeleteCommand( IntCollection ids )
      {
         StringBuilder sql = new StringBuilder();

         sql.Append( "DELETE FROM [banksettings] WHERE ID IN (" + ids.ToString() + ");\r\n" );

         return sql.ToString();
      }

      internal override string PurgeCommand()
      {
         StringBuilder sql = new StringBuilder();

         sql.Append( "DELETE FROM [banksettings] WHERE DELETED=1;\r\n" );

         return sql.ToString();
      }

      internal override string FlagDeleteCommand( IntCollection ids )
      {
         StringBuilder sql = new StringBuilder();

         // The deleted=0 guard limits the update to rows that are not yet flagged. UndeleteCommand
         // below mirrors it with deleted=1.
         sql.Append( "Update [banksettings] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n" );

         return sql.ToString();
      }

      internal override string UndeleteCommand( IntCollection ids )
      {
         StringBuilder sql = new StringBuilder();

         sql.Append( "Update [banksettings] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n" );

         return sql.ToString();
      }

      protected override QueryProcessor GetClauseProcessor()
      {
         return new BankSettingsQueryProcessorSQL();
      }

		/// <summary>
		/// Reserves rowsToAllocate consecutive ids for tableName and returns the first one. The
		/// Keys row for the table holds the last id handed out; it is read under TABLOCKX, created
		/// at 0 if absent, and advanced by the block size before the commit. Example: LastValue 100
		/// and rowsToAllocate 5 store 105 and return 101. Zero rows returns 0 without any database
		/// call.
		/// </summary>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
         if ( rowsToAllocate == 0 )
         {
            return 0;
         }
		    StringBuilder sql = new StringBuilder();

			// NOCOUNT keeps row-count messages from the intermediate statements out of the result.
			// XACT_ABORT rolls back the whole transaction on any runtime error, so Keys is not
			// left half-updated.
			sql.Append("SET NOCOUNT ON;\r\n");
			sql.Append("SET XACT_ABORT ON;\r\n");
			// SERIALIZABLE together with TABLOCKX on Keys makes concurrent callers wait for each
			// other, so two batches cannot read the same LastValue.
			sql.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
			sql.Append("BEGIN TRANSACTION;\r\n");
			sql.Append("DECLARE @NewID int;\r\n");
			sql.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Renterel.DataLayer.Database.EscapeString( tableName ) + ");\r\n");
			sql.Append("IF @NewID is null\r\n");
			sql.Append("    BEGIN\r\n");
			sql.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Renterel.DataLayer.Database.EscapeString( tableName ) + ", 0)\r\n");
			sql.Append("        SET @NewID = 0\r\n");
			sql.Append("    END\r\n");
			sql.Append("DECLARE @Sql nvarchar(MAX);\r\n");
			sql.Append("DECLARE @temp table\t(cnt int);\r\n");
			sql.Append("DECLARE @LastId\t int;\r\n");
			sql.Append("SET @LastID = @NewID + "+rowsToAllocate.ToString()+";\r\n");
			// Dynamic SQL is used because the table name is only known at run time. It counts
			// existing rows whose id already lies in the reserved range above @NewID up to
			// @LastID.
			sql.Append("SET @Sql= 'select COUNT(*) as cnt from [" + tableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
			sql.Append("INSERT INTO @temp exec(@Sql);\r\n");
			sql.Append("DECLARE @doublecheck INT;\r\n");
			sql.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
			// If any id in the range is taken, the block moves to just after MAX(id). Example:
			// LastValue 100, 5 rows, id 103 exists and MAX(id) is 250; LastValue becomes 255 and
			// 251 is returned.
			sql.Append("IF @doublecheck > 0\r\n");
			sql.Append("    BEGIN\r\n");
			sql.Append("        DELETE FROM @temp;\r\n");
			// @temp is cleared first so the scalar subquery below sees a single row; MAX lands in
			// the cnt column by position.
			sql.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + tableName + "]';\r\n");
			sql.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
			sql.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
			sql.Append("    END\r\n");
			sql.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate.ToString() + " where TableName=" + Renterel.DataLayer.Database.EscapeString( tableName ) + ";\r\n");
			// @NewID becomes the first id of the block, while LastValue already holds its last id.
			sql.Append("SET @NewID = @NewID + 1\r\n");
			sql.Append("COMMIT TRANSACTION\r\n");
			// The isolation level persists for the session, so it is set back to READ COMMITTED
			// for later statements on the same connection.
			sql.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
			sql.Append("SELECT ISNULL(@NewID,1);\r\n");

			object o = this.Database.ExecuteScalarSql(sql.ToString());
			return ((int)o);
		}
	}
}
