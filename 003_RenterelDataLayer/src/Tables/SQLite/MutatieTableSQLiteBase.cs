/*
 * Maps rows of the mutatie table in a SQLite database to Mutatie entities and builds the SQL that
 * writes them back. The select methods build a query, either through a SearchCommand shaped by the
 * query processor or as hand-written SQL. They run it with Database.ExecuteSql and turn the first
 * result table into a collection. The write side gets INSERT and UPDATE statements from one
 * column-to-literal dictionary built by InsertUpdateValues, so both statements cover the same
 * columns. Deletion is either a hard DELETE by id, a soft delete that flips the deleted flag and
 * stamps modified, or a purge of flagged rows. AllocateRows reserves blocks of ids through a
 * shared keys table.
 */
using System;
using System.Data;
using CommonTypes;
using CommonTypes.Clauses;
using System.Collections.Generic;
using System.Globalization;
using CommonTypes.Entities;
using MelriNor.Data;
using Conversions = MelriNor.Conversions;

namespace Renterel.DataLayer.Tables.SQLite {
/// <summary>
/// Abstract base for the SQLite mutatie table: it supplies the mutatie-specific SQL text and row
/// mapping on top of MutatieTable.
/// </summary>
public abstract class MutatieTableSQLiteBase : MutatieTable {

#region Constructors

	protected MutatieTableSQLiteBase( Administratie database ) : base( database ) {}

#endregion

#region Base Methods

	/// <summary>
	/// Delegates to the table-name overload with the fixed table name "mutatie".
	/// </summary>
	public override RawTable SelectAllRaw() {
		return SelectAllRaw( "mutatie" );
	}

	/// <summary>
	/// Returns only the id and parentid of each matching row as lightweight hierarchy entries,
	/// instead of full Mutatie objects; count is handed to the search command unchanged.
	/// </summary>
	public override HierarchicalBaseEntityCollection SelectID( Query q, int count ) {
		HierarchicalBaseEntityCollection items = new HierarchicalBaseEntityCollection();
		// Create the search command
		SearchCommand sc = Database.GetSearchCommand("[mutatie]", Mode.Normal, Database);
		sc.Count = count;
		QueryProcessor queryProcessor = GetClauseProcessor();
		// The two fields are added to the command before the processor is initialised with it and
		// the query clauses are applied.
		sc.SelectFields.Add("[mutatie].id");
		sc.SelectFields.Add("[mutatie].parentid");
		queryProcessor.Init( sc );
		queryProcessor.ProcessQuery( sc, q );
		DataSet ds =  this.Database.ExecuteSql(sc.GenerateSql());
		if(ds != null) {
			if(ds.Tables.Count > 0) {
				if(ds.Tables.Count > 0) {
					foreach(DataRow dr in ds.Tables[0].Rows) {
						HierarchicalBaseEntity hBase = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
						// Unlike id, parentid is unboxed directly rather than converted, so every
						// returned row must carry a non-null Int32 value in this column.
						hBase.ParentID = (int)dr["parentid"];
						items.Add(hBase);
					}
				}
			}
			// The dataset is disposed once its rows have been copied into entities, whether or not
			// any rows came back.
			ds.Dispose();
		}
		// An empty result yields a new, empty collection rather than the one that was filled.
		if(items.Count == 0) { 
			return new HierarchicalBaseEntityCollection(); 
		}
		return items;
	}

	/// <summary>
	/// Full-row variant of SelectID: no select fields are added here, and the result rows are
	/// mapped into Mutatie entities.
	/// </summary>
	public override MutatieCollection Select( Query q, int count ) {
		MutatieCollection items = new MutatieCollection();
		// Create the search command
		SearchCommand sc = Database.GetSearchCommand("[mutatie]", Mode.Normal, Database);
		sc.Count = count;
		QueryProcessor queryProcessor = GetClauseProcessor();
		queryProcessor.Init( sc );
		queryProcessor.ProcessQuery( sc, q );
		DataSet ds =  this.Database.ExecuteSql(sc.GenerateSql());
		if(ds != null) {
			if(ds.Tables.Count > 0) {
				// Only the first result table is mapped; any further tables in the dataset are
				// ignored.
				items = DataTableToCollection( ds.Tables[0] );
			}
			ds.Dispose();
		}
		if(items.Count == 0) { 
			return new MutatieCollection(); 
		}
		return items;
	}

	/// <summary>
	/// Select elements based on a collection of id's
	/// </summary>
	/// <param name="ids">ids of the elements to search for</param>
	/// <param name="deleted">return deleted rows</param>
	public override MutatieCollection Select( IntCollection ids, bool deleted ) {
		#region Sanity checking
		// An empty id list returns at once, so no query is run at all.
		if( ids.Count == 0 ) { return new MutatieCollection(); }
		#endregion

		MutatieCollection items = new MutatieCollection();		
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("SELECT [mutatie].*\r\n");
		sb.Append("FROM [mutatie]\r\n");
		// The IN list is the text produced by IntCollection.ToString, so that text must be a
		// comma-separated list of integer ids.
		sb.Append("WHERE id IN(" + ids.ToString() + ")");
		// With deleted false, soft-deleted rows (deleted = 1) are filtered out; with deleted true,
		// rows are returned whatever their flag.
		if(!deleted) { sb.Append(" AND deleted = 0"); }
		sb.Append(";\r\n");
		DataSet ds = this.Database.ExecuteSql(sb.ToString());
		if(ds != null) {
			if(ds.Tables.Count > 0) {
				if(ds.Tables.Count > 0) {
					items = DataTableToCollection( ds.Tables[0] );
				}
			}
			ds.Dispose();
		}
		if(items.Count == 0) { 
			return new MutatieCollection(); 
		}
		return items;
	}

	/// <summary>
	/// dt2 is never read; the result is exactly what mapping dt1 alone gives.
	/// </summary>
	internal MutatieCollection DataTableToCollection( DataTable dt1, DataTable dt2 ) {
		return DataTableToCollection( dt1 );
	}

	public override void TruncateTable() {
		// Removes every row, flagged or not, but leaves the keys table alone, so AllocateRows
		// keeps counting from its stored lastvalue afterwards.
		this.Database.ExecuteNonQuerySql( "DELETE FROM [mutatie]" );
	}

#endregion

#region Base methods for SELECT

	/// <summary>
	/// Each column is read only if the row's table contains it, so partial result sets such as the
	/// id/parentid one are accepted. A missing column leaves its property untouched, while a NULL
	/// value sets null, 0 or the stated default. The passed entity must be a Mutatie, or the cast
	/// fails.
	/// </summary>
	protected override BaseEntity GetEntity( DataRow dr, BaseEntity entity ) {
		Mutatie item = (Mutatie)entity;
		entity.ID = dr.Table.Columns.Contains( "id" ) ? 
			( dr["id"] != DBNull.Value ? 
			Convert.ToInt32( dr["id"], CultureInfo.InvariantCulture ) : 0 ) : 0;
		object o;
		if ( dr.Table.Columns.Contains( "rek" ) ) {
			o = dr["rek"];
			// The account number is expected as a boxed Int64 and wrapped in B36; a value of
			// another boxed type would fail the cast.
			if ( o != DBNull.Value ) { item.RekNr = new B36( (long)o ); }
			else { item.RekNr = null; }
		}
		if ( dr.Table.Columns.Contains( "tgr" ) ) {
			o = dr["tgr"];
			if ( o != DBNull.Value ) { item.TgrNr = new B36( (long)o ); }
			else { item.TgrNr = null; }
		}
		if ( dr.Table.Columns.Contains( "boeknr" ) ) {
			o = dr["boeknr"];
			item.BoekNr = o != DBNull.Value ? 
				Convert.ToInt32( o, CultureInfo.InvariantCulture ) : 0;
		}
		if ( dr.Table.Columns.Contains( "bedrag" ) ) {
			o = dr["bedrag"];
			// Money columns are unboxed as decimal, so the provider must return these columns as
			// System.Decimal.
			item.Bedrag = o != DBNull.Value ? 
				new Money( (decimal)o ) : null;
		}
		if ( dr.Table.Columns.Contains( "btw" ) ) {
			o = dr["btw"];
			item.Btw = o != DBNull.Value ? 
				new Money( (decimal)o ) : null;
		}
		if ( dr.Table.Columns.Contains( "originalbtw" ) ) {
			o = dr["originalbtw"];
			item.OriginalBtw = o != DBNull.Value ? 
				new Money( (decimal)o ) : null;
		}
		if ( dr.Table.Columns.Contains( "parentid" ) ) {
			o = dr["parentid"];
			item.ParentID = o != DBNull.Value ? 
				Convert.ToInt32( o, CultureInfo.InvariantCulture ) : 0;
		}
		if ( dr.Table.Columns.Contains( "description" ) ) {
			o = dr["description"];
			// Text columns have trailing spaces trimmed; leading spaces are kept.
			item.Description = o != DBNull.Value ? 
				o.ToString().TrimEnd( " ".ToCharArray() ) : null;
		}
		if ( dr.Table.Columns.Contains( "datum" ) ) {
			o = dr["datum"];
			// The date column must come back as a System.DateTime to be wrapped in Date.
			item.Datum = o != DBNull.Value ? 
				new Date( (System.DateTime)o ) : null;
		}
		if ( dr.Table.Columns.Contains( "afschriftnr" ) ) {
			o = dr["afschriftnr"];
			item.AfschriftNr = o != DBNull.Value ? 
				Convert.ToInt32( o, CultureInfo.InvariantCulture ) : 0;
		}
		if ( dr.Table.Columns.Contains( "originalbedrag" ) ) {
			o = dr["originalbedrag"];
			item.OriginalBedrag = o != DBNull.Value ? 
				new Money( (decimal)o ) : null;
		}
		if ( dr.Table.Columns.Contains( "originalvaluta" ) ) {
			o = dr["originalvaluta"];
			item.OriginalValuta = o != DBNull.Value ? 
				o.ToString().TrimEnd( " ".ToCharArray() ) : null;
		}
		if ( dr.Table.Columns.Contains( "boekjaar" ) ) {
			o = dr["boekjaar"];
			item.Boekjaar = o != DBNull.Value ? 
				Convert.ToInt32( o, CultureInfo.InvariantCulture ) : 0;
		}
		if ( dr.Table.Columns.Contains( "periode" ) ) {
			o = dr["periode"];
			item.Periode = o != DBNull.Value ? 
				Convert.ToInt32( o, CultureInfo.InvariantCulture ) : 0;
		}
		if ( dr.Table.Columns.Contains( "status" ) ) {
			o = dr["status"];
			item.Status = o != DBNull.Value ? 
				(MutatieStatus)o : 0;
		}
		if ( dr.Table.Columns.Contains( "deleted" ) ) {
			o = dr["deleted"];
			item.Deleted = o != DBNull.Value ? 
				Convert.ToInt32( o, CultureInfo.InvariantCulture ) : 0;
		}
		if ( dr.Table.Columns.Contains( "openingsbalans" ) ) {
			o = dr["openingsbalans"];
			// openingsbalans is unboxed as bool; NULL maps to false.
			item.Openingsbalans = o != DBNull.Value ? (bool)o : false;
		}
		if ( dr.Table.Columns.Contains( "guid" ) ) {
			o = dr["guid"];
			item.Guid = o != DBNull.Value ? 
				o.ToString().TrimEnd( " ".ToCharArray() ) : null;
		}
		if ( dr.Table.Columns.Contains( "btwcode" ) ) {
			o = dr["btwcode"];
			if ( o != DBNull.Value ) { item.BTWCode = new B36( (long)o ); }
			else { item.BTWCode = null; }
		}
		if ( dr.Table.Columns.Contains( "mutatiefiles" ) ) {
			o = dr["mutatiefiles"];
			item.MutatieFiles = o != DBNull.Value ? 
				new MelriNor.Xml.Document( o.ToString().TrimEnd( " ".ToCharArray() ), item.MutatieFiles ) : item.MutatieFiles;
		}
		if ( dr.Table.Columns.Contains( "extra" ) ) {
			o = dr["extra"];
			item.Extra = o != DBNull.Value ? 
				o.ToString().TrimEnd( " ".ToCharArray() ) : null;
		}
		if ( dr.Table.Columns.Contains( "rektype" ) ) {
			o = dr["rektype"];
			// A NULL account type falls back to Grootboek, and so does tgrtype below.
			item.RekType = o != DBNull.Value ? (RekeningkaartType)o : RekeningkaartType.Grootboek;
		}
		if ( dr.Table.Columns.Contains( "tgrtype" ) ) {
			o = dr["tgrtype"];
			item.TgrType = o != DBNull.Value ? (RekeningkaartType)o : RekeningkaartType.Grootboek;
		}
		if ( dr.Table.Columns.Contains( "modified" ) ) {
			o = dr["modified"];
			// Timestamps are tagged as UTC, matching the UtcNow values written by the insert,
			// update and flag commands.
			item.Modified = o != DBNull.Value ? new CommonTypes.Entities.DateTime( (System.DateTime)o, DateTimeKind.Utc ) : null;
		}
		if ( dr.Table.Columns.Contains( "created" ) ) {
			o = dr["created"];
			item.Created = o != DBNull.Value ? new CommonTypes.Entities.DateTime( (System.DateTime)o, DateTimeKind.Utc ) : null;
		}
		// parentid is read a second time through the name "ParentID", which DataTable resolves
		// case-insensitively, and this overwrites the value set above; here the value is unboxed
		// directly, so it must be an Int32.
		if ( dr.Table.Columns.Contains( "parentid" ) ) { item.ParentID = dr["ParentID"] != DBNull.Value ? (int)dr["ParentID"] : 0; }
		// A cnt column, when the result set contains one, becomes GroupCount; it has no NULL
		// check.
		if(dr.Table.Columns.Contains("cnt")) { item.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture); }
		return entity;
	}

#endregion

#region Command generation methods for INSERT, DELETE, UPDATE, and UNDELETE

	/// <summary>
	/// Both loops enumerate the same unchanged dictionary, so the column list and the value list
	/// line up pair by pair. For example, {[id]:"5",[rek]:"null"} gives INSERT INTO [mutatie]
	/// ([id],[rek]) VALUES (5,null);
	/// </summary>
	internal override string InsertCommand( BaseEntity item, bool keepCM ) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		Mutatie actualItem = (Mutatie)item;
		sb.Append( "INSERT INTO [mutatie] (" );
		Dictionary<string,string> values = InsertUpdateValues(actualItem, true, keepCM );
		// The first flag writes the first entry without a leading comma; the flag is reset before
		// the value loop.
		bool first = true;
		foreach( KeyValuePair<string,string> valuePair in values ) {
			if( first ) { 
				sb.Append( valuePair.Key ); 
				first = false; 
			} else { 
				sb.Append( "," + valuePair.Key ); 
			}
		}
		sb.Append( ") VALUES (" );
		first = true;
		foreach( KeyValuePair<string,string> valuePair in values ) {
			if( first ) { 
				sb.Append( valuePair.Value ); 
				first = false; 
			} else { 
				sb.Append( "," + valuePair.Value ); 
			}
		}
		sb.Append( ");" );
		return sb.ToString();
	}

	/// <summary>
	/// Every value in the dictionary is already a SQL literal: the unquoted word null for missing
	/// values, EscapeString output for text, and Conversions.DecimalToString for money. Because
	/// Dictionary.Add throws on a duplicate key, each bracketed column can be added only once.
	/// </summary>
	protected override Dictionary<string, string> InsertUpdateValues( Mutatie actualItem, bool insert, bool keepCM ) {
		Dictionary<string, string> values = new Dictionary<string, string>();
		values.Add( "[id]", actualItem.ID.ToString( CultureInfo.InvariantCulture ) );
		values.Add( "[rek]", actualItem.RekNr == null ? "null" : actualItem.RekNr.Value.ToString( CultureInfo.InvariantCulture ) );
		values.Add( "[tgr]", actualItem.TgrNr == null ? "null" : actualItem.TgrNr.Value.ToString( CultureInfo.InvariantCulture ) );
		values.Add( "[boeknr]", actualItem.BoekNr.ToString( CultureInfo.InvariantCulture ) );
		values.Add( "[bedrag]", actualItem.Bedrag == null ? "null" : Conversions.DecimalToString( actualItem.Bedrag.Value ) );
		values.Add( "[btw]", actualItem.Btw == null ? "null" : Conversions.DecimalToString( actualItem.Btw.Value ) );
		values.Add( "[originalbtw]", actualItem.OriginalBtw == null ? "null" : Conversions.DecimalToString( actualItem.OriginalBtw.Value ) );
		values.Add( "[parentid]", actualItem.ParentID.ToString( CultureInfo.InvariantCulture ) );
		values.Add( "[description]", Database.EscapeString( actualItem.Description ) );
		values.Add( "[datum]", actualItem.Datum == null ? 
			"null" : Database.EscapeString( Conversions.ToXmlDate( ((Date)actualItem.Datum).Value ).Substring( 0, 10 ) ) );
		values.Add( "[afschriftnr]", actualItem.AfschriftNr.ToString( CultureInfo.InvariantCulture ) );
		values.Add( "[originalbedrag]", actualItem.OriginalBedrag == null ? "null" : Conversions.DecimalToString( actualItem.OriginalBedrag.Value ) );
		values.Add( "[originalvaluta]", Database.EscapeString( actualItem.OriginalValuta ) );
		values.Add( "[boekjaar]", actualItem.Boekjaar.ToString( CultureInfo.InvariantCulture ) );
		values.Add( "[periode]", actualItem.Periode.ToString( CultureInfo.InvariantCulture ) );
		values.Add( "[status]", ((int)actualItem.Status).ToString( CultureInfo.InvariantCulture ) );
		values.Add( "[deleted]", actualItem.Deleted.ToString( CultureInfo.InvariantCulture ) );
		values.Add( "[openingsbalans]", actualItem.Openingsbalans ? "1" : "0" );
		// guid is written only on insert, so an UPDATE never changes it; a null or empty guid is
		// replaced by a newly generated one.
		if ( insert ) {
			if ( actualItem.Guid == null || actualItem.Guid.Length == 0 ) {
				values.Add( "[guid]", Database.EscapeString( System.Guid.NewGuid().ToString() ) );
			} else {
				values.Add( "[guid]", Database.EscapeString( actualItem.Guid ) );
			}
		}
		values.Add( "[btwcode]", actualItem.BTWCode == null ? "null" : actualItem.BTWCode.Value.ToString( CultureInfo.InvariantCulture ) );
		// MutatieFiles is dereferenced without a null check, so it must be non-null before any
		// insert or update.
		values.Add( "[mutatiefiles]", Database.EscapeString( actualItem.MutatieFiles.OuterXml ) );
		values.Add( "[extra]", Database.EscapeString( actualItem.Extra ) );
		values.Add( "[rektype]", ((int)actualItem.RekType).ToString( CultureInfo.InvariantCulture ) );
		values.Add( "[tgrtype]", ((int)actualItem.TgrType).ToString( CultureInfo.InvariantCulture ) );
		if(!values.ContainsKey("[parentid]")) {
			values.Add("[parentid]", actualItem.ParentID.ToString(CultureInfo.InvariantCulture));
		}
		// With keepCM true, the entity's own created and modified values are copied, and null is
		// allowed. Otherwise modified is set to the current UTC time, and created is set only on
		// insert, so an ordinary update leaves created as it was.
		if ( keepCM ) {
			values.Add( "[created]", actualItem.Created == null ? 
				"null" : Database.EscapeString( Conversions.ToXmlDate( ((CommonTypes.Entities.DateTime)actualItem.Created).Value
				) ) );
			values.Add( "[modified]", actualItem.Modified == null ? 
				"null" : Database.EscapeString( Conversions.ToXmlDate( ((CommonTypes.Entities.DateTime)actualItem.Modified).Value
				) ) );
		} else {
			if ( insert ) {
				values.Add( "[created]", Database.EscapeString( Conversions.ToXmlDate( System.DateTime.UtcNow
					) ) );
			}
			values.Add( "[modified]", Database.EscapeString( Conversions.ToXmlDate( System.DateTime.UtcNow
				) ) );
		}
		return values;
	}

	/// <summary>
	/// Uses the same dictionary with insert false, so guid is absent and [id] appears in the SET
	/// list with its own value, e.g. UPDATE [mutatie] SET [id] = 5,[rek] = null,... WHERE id=5;
	/// </summary>
	internal override string UpdateCommand( BaseEntity item, bool keepCM ) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		Mutatie actualItem = (Mutatie)item;
		sb.Append( "UPDATE [mutatie] SET " );
		Dictionary<string,string> values = InsertUpdateValues(actualItem, false, keepCM );
		bool first = true;
		foreach( KeyValuePair<string,string> valuePair in values ) {
			if( first ) { 
				sb.Append( (valuePair.Key + " = " + valuePair.Value) ); 
				first = false; 
			} else { 
				sb.Append( "," + valuePair.Key + " = " + valuePair.Value );
			}
		}
		sb.Append( " WHERE id=" + item.ID.ToString() + ";\r\n" );
		return sb.ToString();
	}

	/// <summary>
	/// Hard delete: rows are removed whatever their deleted flag, unlike FlagDeleteCommand.
	/// </summary>
	internal override string DeleteCommand( IntCollection ids ) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append( "DELETE FROM [mutatie] WHERE id IN (" );
		sb.Append( ids.ToString() );
		sb.Append( ");\r\n" );
		return sb.ToString();
	}

	/// <summary>
	/// Only rows currently flagged deleted=1 are restored, and their modified time is refreshed.
	/// </summary>
	internal override string UndeleteCommand( IntCollection ids ) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append( "Update [mutatie] SET deleted=0");
		sb.Append( ", [modified]=" + Database.EscapeString( Conversions.ToXmlDate( System.DateTime.UtcNow
			) ) );
		sb.Append( " WHERE id IN (" );
		sb.Append( ids.ToString() );
		sb.Append( ") AND deleted=1;\r\n" );
		return sb.ToString();
	}

	/// <summary>
	/// Permanently removes every soft-deleted row, whatever its id.
	/// </summary>
	internal override string PurgeCommand() {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append( "DELETE FROM [mutatie] WHERE deleted=1;\r\n" );
		return sb.ToString();
	}

	/// <summary>
	/// Soft delete: only rows still at deleted=0 are flagged, so rows already flagged keep their
	/// earlier modified time.
	/// </summary>
	internal override string FlagDeleteCommand( IntCollection ids ) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append( "Update [mutatie] SET deleted=1");
		sb.Append( ", [modified]=" + Database.EscapeString( Conversions.ToXmlDate( System.DateTime.UtcNow
			) ) );
		sb.Append( " WHERE id IN (" );
		sb.Append( ids.ToString() );
		sb.Append( ") AND deleted=0;\r\n" );
		return sb.ToString();
	}

#endregion

#region Support methods

	/// <summary>
	/// A new SQLite mutatie query processor is created on each call and used by both query-based
	/// selects.
	/// </summary>
	protected override QueryProcessor GetClauseProcessor() {
		return new MutatieQueryProcessorSQLite();
	}

#endregion

#region Identity column support methods

	/// <summary>
	/// Reserves rowsToAllocate consecutive ids for tableName and returns the first one, with [keys]
	/// holding the last id handed out per table. For example, if lastvalue is 10 and 3 rows are
	/// requested, ids 11 to 13 are checked; when none of them exist, lastvalue becomes 13 and 11 is
	/// returned.
	/// </summary>
	internal override int AllocateRows( string tableName, int rowsToAllocate ) {
		// A request for zero rows returns 0 without reading or writing the keys table.
		if( rowsToAllocate == 0 ) { return 0; }
		int key = 0;
		object o = null;
		o = Database.ExecuteScalarSql( "SELECT lastvalue FROM [keys] WHERE [tablename]=" + Database.EscapeString( tableName ) );
		// The first request for a table creates its keys row with lastvalue 0.
		if( o == null ) {
			Database.ExecuteNonQuerySql( "INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Database.EscapeString( tableName ) + ", 0)" );
			key = 0;
		} else {
			key = Convert.ToInt32( o, CultureInfo.InvariantCulture );
		}
		int calculatedKey = key + rowsToAllocate;
		int count = 0;
		o = Database.ExecuteScalarSql( "SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + key.ToString() + " AND id <=" + calculatedKey.ToString() );
		if ( o != null ) {
			count = Convert.ToInt32( o, CultureInfo.InvariantCulture );
		}
		// Any existing row inside the candidate range makes the block start after MAX(id) instead.
		// For example, with MAX(id) 20 and 3 rows requested, lastvalue becomes 23 and 21 is
		// returned.
		if ( count > 0 ) {
			o = Database.ExecuteScalarSql( "SELECT MAX(id) FROM [" + tableName + "]" );
			if( o != null ) {
				key = Convert.ToInt32( o, CultureInfo.InvariantCulture );
			}
		}
		Database.ExecuteNonQuerySql( "UPDATE [keys] SET [lastvalue]=" + ( key + rowsToAllocate ).ToString() + " WHERE [tablename]=" + Database.EscapeString( tableName ) );
		// key holds the last id already in use, so the first id of the reserved block is the next
		// one.
		key++;
		return key;
	}

#endregion

}
}
