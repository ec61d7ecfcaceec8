/*
 * Maps rows of the SQLite debcred table to DebCred entities and builds the SQL that writes them
 * back. Reads go one of two ways: SelectID and Select(Query, count) build a SearchCommand shaped
 * by a DebCredQueryProcessorSQLite, while Select(ids, deleted) writes its SQL by hand. Rows run
 * through Database.ExecuteSql and become entities, with GetEntity filling a DebCred from one
 * DataRow. InsertCommand and UpdateCommand both take their column/value pairs from
 * InsertUpdateValues. The delete, undelete, flag-delete and purge methods only return SQL text.
 * AllocateRows reserves blocks of ids through the keys table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Data;
using MelriNor.Data;
using MelriNor.Xml;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using System.Linq;
using CommonTypes;

namespace Renterel.DataLayer.Tables.SQLite {
	/// <summary>
	/// SQLite implementation of the DebCredTable members; it stays abstract and gets its
	/// Administratie through the base constructor.
	/// </summary>
	public abstract class DebCredTableSQLiteBase : Renterel.DataLayer.Tables.DebCredTable {
		protected DebCredTableSQLiteBase(Administratie database) : base(database) {}
		/// <summary>
		/// Excutes the generic sql select command for the selected table, to work correctly the GetEntity method needs the overriding.
		/// </summary>
		/// <returns></returns>
		public override RawTable SelectAllRaw() {
			// Delegates to the base overload with the table name; GetEntity below fills the
			// entities from the raw rows.
			return SelectAllRaw("debcred");
		}
		/// <summary>
		/// Returns lightweight entities that carry only id and parentid, with count passed to the
		/// command as its row limit.
		/// </summary>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count) {
			HierarchicalBaseEntityCollection debcreds = new HierarchicalBaseEntityCollection();
			SearchCommand cmd = Database.GetSearchCommand("[debcred]", Mode.Normal, Database);
			cmd.Count = count;
			QueryProcessor debcredProcessor = GetClauseProcessor();
			// The select list is narrowed to the two columns that the loop below reads back.
			cmd.SelectFields.Add("[debcred].id");
			cmd.SelectFields.Add("[debcred].parentid");
			debcredProcessor.Init(cmd);
			debcredProcessor.ProcessQuery(cmd, q);
			System.Data.DataSet debcredSet = Database.ExecuteSql(cmd.GenerateSql());
			if (debcredSet != null) {
				if ((debcredSet.Tables.Count > 0) && (debcredSet.Tables.Count > 0)) {
					foreach (System.Data.DataRow dr in debcredSet.Tables[0].Rows) {
						// The id goes through Convert with the invariant culture, so any numeric
						// type the provider returns is accepted.
						HierarchicalBaseEntity debcred = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
						// Unlike id, parentid is unboxed with a direct cast, so the column must
						// come back as a boxed int and not DBNull.
						debcred.ParentID = (int)dr["parentid"];
						debcreds.Add(debcred);
					}
				}
				// The DataSet is disposed once its rows have been copied into entities, which hold
				// no reference to it.
				debcredSet.Dispose();
			}
			// A null DataSet and an empty result both end here, so callers get an empty collection
			// and never null.
			if (debcreds.Count == 0) {
				return new HierarchicalBaseEntityCollection();
			}
			return debcreds;
		}
		/// <param name="q">The query to filter the debcreds by.</param>
		/// <param name="count">The amount of debcreds to be returned.</param>
		public override DebCredCollection Select(Query q, int count) {
			DebCredCollection debcreds = new DebCredCollection();
			SearchCommand cmd = Database.GetSearchCommand("[debcred]", Mode.Normal, Database);
			cmd.Count = count;
			QueryProcessor debcredProcessor = GetClauseProcessor();
			debcredProcessor.Init(cmd);
			debcredProcessor.ProcessQuery(cmd, q);
			System.Data.DataSet debcredSet = Database.ExecuteSql(cmd.GenerateSql());
			if (debcredSet != null) {
				// Only the first table is used; extra result tables from the generated SQL are
				// ignored.
				if (debcredSet.Tables.Count > 0)
					debcreds = DataTableToCollection(debcredSet.Tables[0]);
				debcredSet.Dispose();
			}
			if (debcreds.Count == 0) {
				return new DebCredCollection();
			}
			return debcreds;
		}
		/// <summary>
		/// Fetches specific rows by id, optionally including soft-deleted ones.
		/// </summary>
		public override DebCredCollection Select(IntCollection ids, bool deleted) {
			// An empty id list returns at once, so no SQL with an empty IN() list is built.
			if (ids.Count == 0)
				return new DebCredCollection();
			DebCredCollection debcreds = new DebCredCollection();
			StringBuilder builder = new StringBuilder();
			builder.Append("SELECT [debcred].*\r\n");
			builder.Append("FROM [debcred]\r\n");
			// ids.ToString() is pasted into the IN list as-is, so it must render as SQL integer
			// literals separated by commas.
			builder.Append("WHERE id IN(" + ids.ToString() + ")");
			// With deleted false only rows with deleted = 0 are returned; with true the flag is
			// not filtered at all.
			if (!deleted)
				builder.Append(" AND deleted = 0");
			builder.Append(";\r\n");
			System.Data.DataSet debcredSet = Database.ExecuteSql(builder.ToString());
			if (debcredSet != null) {
				if ((debcredSet.Tables.Count > 0) && (debcredSet.Tables.Count > 0)) {
					debcreds = DataTableToCollection(debcredSet.Tables[0]);
				}
				debcredSet.Dispose();
			}
			if (debcreds.Count == 0) {
				return new DebCredCollection();
			}
			return debcreds;
		}
		internal DebCredCollection DataTableToCollection(System.Data.DataTable dt1, System.Data.DataTable dt2) {
			// currently only dt1 is used
			return DataTableToCollection(dt1);
		}
		/// <summary>
		/// Clears out the debcreds table.
		/// </summary>
		public override void TruncateTable() {
			// Removes every row, flagged or not; the keys table is left alone, so AllocateRows
			// keeps counting on from its stored lastvalue.
			Database.ExecuteNonQuerySql("DELETE FROM [debcred]");
		}
		/// <summary>
		///  Returns a entity by a DataRow.
		/// </summary>
		protected override BaseEntity GetEntity(System.Data.DataRow dr, BaseEntity entity) {
			// The passed entity must already be a DebCred, or this cast throws. Each column is
			// read only if the row's table has it, so a narrowed select leaves the missing
			// properties as they were.
			DebCred debcred = (DebCred)entity;
			#region		// get field values.  
			// Get field values

			entity.ID = dr.Table.Columns.Contains("id") ? dr["id"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;

			// Holds each column's raw value so DBNull can be checked before any conversion.
			object _value;
			if (dr.Table.Columns.Contains("code")) {
				_value = dr["code"];
				if (_value != DBNull.Value) {
					// The cast needs the provider to return the integer column as a boxed long;
					// NULL clears Code.
					debcred.Code = new B36((long)_value);
				} else {
					debcred.Code = null;
				}
			}
			if (dr.Table.Columns.Contains("naam")) {
				_value = dr["naam"];
				// Only trailing spaces are trimmed; a NULL name becomes null rather than an empty
				// string.
				debcred.Naam = _value != DBNull.Value ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("type")) {
				_value = dr["type"];
				// Integer columns map NULL to 0, so a NULL foreign key and an id of 0 look the
				// same to callers.
				debcred.Type = _value != DBNull.Value ? Convert.ToInt32(_value, CultureInfo.InvariantCulture) : (int)0;
			}
			if (dr.Table.Columns.Contains("adresvestigingid")) {
				_value = dr["adresvestigingid"];
				debcred.AdresVestigingID = _value != DBNull.Value ? Convert.ToInt32(_value, CultureInfo.InvariantCulture) : (int)0;
			}
			if (dr.Table.Columns.Contains("adresfactuurid")) {
				_value = dr["adresfactuurid"];
				debcred.AdresFactuurID = _value != DBNull.Value ? Convert.ToInt32(_value, CultureInfo.InvariantCulture) : (int)0;
			}
			if (dr.Table.Columns.Contains("adresverzendid")) {
				_value = dr["adresverzendid"];
				debcred.AdresVerzendID = _value != DBNull.Value ? Convert.ToInt32(_value, CultureInfo.InvariantCulture) : (int)0;
			}
			if (dr.Table.Columns.Contains("btwnummer")) {
				_value = dr["btwnummer"];
				debcred.BTWNummer = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("rekeningnr")) {
				_value = dr["rekeningnr"];
				debcred.RekeningNr = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("zoekcode")) {
				_value = dr["zoekcode"];
				debcred.ZoekCode = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("parentid")) {
				_value = dr["parentid"];
				debcred.ParentID = (_value != DBNull.Value) ? Convert.ToInt32(_value, CultureInfo.InvariantCulture) : (int)0;
			}
			if (dr.Table.Columns.Contains("deleted")) {
				_value = dr["deleted"];
				// Deleted is kept as an int; the SQL below treats 1 as flagged and 0 as live.
				debcred.Deleted = (_value != DBNull.Value) ? Convert.ToInt32(_value, CultureInfo.InvariantCulture) : (int)0;
			}
			if (dr.Table.Columns.Contains("kortingspercentage")) {
				_value = dr["kortingspercentage"];
				// The cast requires the provider to hand back a boxed decimal; NULL leaves the
				// percentage null.
				debcred.KortingPercentage = (_value != DBNull.Value) ? new CommonTypes.Entities.Decimal((decimal)_value) : null;
			}
			if (dr.Table.Columns.Contains("memo")) {
				_value = dr["memo"];
				// On NULL the existing Memo object stays; otherwise a new Document is built from
				// the text, with the previous Memo passed along.
				debcred.Memo = (_value != DBNull.Value) ? new MelriNor.Xml.Document(_value.ToString().TrimEnd(" ".ToCharArray()), debcred.Memo) : debcred.Memo;
			}
			if (dr.Table.Columns.Contains("extra1")) {
				_value = dr["extra1"];
				debcred.Extra1 = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra2")) {
				_value = dr["extra2"];
				debcred.Extra2 = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra3")) {
				_value = dr["extra3"];
				debcred.Extra3 = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra4")) {
				_value = dr["extra4"];
				debcred.Extra4 = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra5")) {
				_value = dr["extra5"];
				debcred.Extra5 = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra6")) {
				_value = dr["extra6"];
				debcred.Extra6 = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra7")) {
				_value = dr["extra7"];
				debcred.Extra7 = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra8")) {
				_value = dr["extra8"];
				debcred.Extra8 = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra9")) {
				_value = dr["extra9"];
				debcred.Extra9 = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("extra10")) {
				_value = dr["extra10"];
				debcred.Extra10 = (_value != DBNull.Value) ? _value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("modified")) {
				_value = dr["modified"];
				// Stored timestamps are tagged as UTC, which matches the writers below that stamp
				// with DateTime.UtcNow.
				debcred.Modified = (_value != DBNull.Value) ? new CommonTypes.Entities.DateTime((System.DateTime)_value, DateTimeKind.Utc) : null;
			}
			if (dr.Table.Columns.Contains("created")) {
				_value = dr["created"];
				debcred.Created = (_value != DBNull.Value) ? new CommonTypes.Entities.DateTime((System.DateTime)_value, DateTimeKind.Utc) : null;
			}
			if (dr.Table.Columns.Contains("parentid")) {
				// DataRow lookup falls back to a case-insensitive match, so "ParentID" reaches the
				// same parentid column. This overwrites the converted value above with a direct
				// unbox that needs a boxed int.
				debcred.ParentID = (dr["ParentID"] != DBNull.Value) ? (int)dr["ParentID"] : 0;
			}
			// Check if result is a 'GroupSearch'
			if (dr.Table.Columns.Contains("cnt")) {
				// No DBNull check here, so when a cnt column is present it must be non-null or
				// Convert throws.
				debcred.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			}

			#endregion
			// return item
			return entity;
		}

		/// <summary>
		/// Builds the column list and then the value list from the same unchanged dictionary, so
		/// each key lines up with its value. For example, fields {[id]=5, [code]=null} give "INSERT
		/// INTO [debcred] ([id],[code]) VALUES (5,null);".
		/// </summary>
		internal override string InsertCommand(BaseEntity item, bool keepCM) {
			StringBuilder builder = new StringBuilder();
			DebCred actualItem = (DebCred)item;
			builder.Append("INSERT INTO [debcred] (");
			Dictionary<string, string> fields = InsertUpdateValues(actualItem, true, keepCM);
			bool first = true;
			foreach (KeyValuePair<string, string> attr in fields) {
				if (first) {
					builder.Append(attr.Key);
					first = false;
				} else {
					builder.Append("," + attr.Key);
				}
			}
			builder.Append(") VALUES (");
			first = true;
			foreach (KeyValuePair<string, string> attr in fields) {
				if (first) {
					builder.Append(attr.Value);
					first = false;
				} else {
					builder.Append("," + attr.Value);
				}
			}
			builder.Append(");");
			return builder.ToString();
		}
		/// <summary>
		/// Produces ready-to-paste SQL literals keyed by bracketed column name. Numbers use the
		/// invariant culture, strings go through EscapeString, and null objects become the bare
		/// literal null.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(DebCred actualItem, bool insert, bool keepCM) {
			Dictionary<string, string> fields = new Dictionary<string, string>();
			// Add fields to the dictionary
			fields.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			fields.Add("[code]", actualItem.Code == null ? "null" : actualItem.Code.Value.ToString(CultureInfo.InvariantCulture));
			fields.Add("[naam]", Renterel.DataLayer.Database.EscapeString(actualItem.Naam));
			fields.Add("[type]", actualItem.Type.ToString(CultureInfo.InvariantCulture));
			fields.Add("[adresvestigingid]", actualItem.AdresVestigingID.ToString(CultureInfo.InvariantCulture));
			fields.Add("[adresfactuurid]", actualItem.AdresFactuurID.ToString(CultureInfo.InvariantCulture));
			fields.Add("[adresverzendid]", actualItem.AdresVerzendID.ToString(CultureInfo.InvariantCulture));
			fields.Add("[btwnummer]", Renterel.DataLayer.Database.EscapeString(actualItem.BTWNummer));
			fields.Add("[rekeningnr]", Renterel.DataLayer.Database.EscapeString(actualItem.RekeningNr));
			fields.Add("[zoekcode]", Renterel.DataLayer.Database.EscapeString(actualItem.ZoekCode));
			fields.Add("[parentid]", actualItem.ParentID.ToString(CultureInfo.InvariantCulture));
			fields.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			// The "g" format with the invariant culture keeps the decimal point a dot whatever the
			// thread culture is.
			fields.Add("[kortingspercentage]", actualItem.KortingPercentage == null ? "null" : actualItem.KortingPercentage.Value.ToString("g", CultureInfo.InvariantCulture));
			// OuterXml is read without a null check, so Memo must be non-null whenever a command
			// is built.
			fields.Add("[memo]", Renterel.DataLayer.Database.EscapeString(actualItem.Memo.OuterXml));
			fields.Add("[extra1]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra1));
			fields.Add("[extra2]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra2));
			fields.Add("[extra3]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra3));
			fields.Add("[extra4]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra4));
			fields.Add("[extra5]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra5));
			fields.Add("[extra6]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra6));
			fields.Add("[extra7]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra7));
			fields.Add("[extra8]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra8));
			fields.Add("[extra9]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra9));
			fields.Add("[extra10]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra10));

			if (!fields.ContainsKey("[parentid]"))
				fields.Add("[parentid]", actualItem.ParentID.ToString(CultureInfo.InvariantCulture));
			// With keepCM the entity's own created/modified values are copied, and null ones
			// become NULL. Otherwise an insert stamps both with the current UTC time, while an
			// update stamps only modified, so created is never overwritten.
			if (keepCM) {
				fields.Add("[created]", actualItem.Created == null ? "null" : Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.Created.Value)));
				fields.Add("[modified]", actualItem.Modified == null ? "null" : Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.Modified.Value)));
			} else {
				if (insert)
					fields.Add("[created]", Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
				fields.Add("[modified]", Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
			}
			return fields;
		}
		/// <summary>
		/// Rewrites every column from InsertUpdateValues as "key = value", comma-separated, for the
		/// single row whose id matches the item.
		/// </summary>
		internal override string UpdateCommand(BaseEntity item, bool keepCM) {
			StringBuilder builder = new StringBuilder();
			DebCred actualItem = (DebCred)item;
			builder.Append("UPDATE [debcred] SET ");
			Dictionary<string, string> fields = InsertUpdateValues(actualItem, false, keepCM);
			bool first = true;
			foreach (KeyValuePair<string, string> attr in fields) {
				if (first) {
					builder.Append(attr.Key + " = " + attr.Value);
					first = false;
				} else {
					builder.Append("," + attr.Key + " = " + attr.Value);
				}
			}
			builder.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");
			return builder.ToString();
		}
		/// <summary>
		/// A hard delete of the listed rows, whatever their deleted flag; like the other command
		/// builders it only returns the SQL text.
		/// </summary>
		internal override string DeleteCommand(IntCollection ids) {
			StringBuilder builder = new StringBuilder();
			builder.Append("DELETE FROM [debcred] WHERE id IN (" + ids.ToString() + ");\r\n");
			return builder.ToString();
		}
		internal override string UndeleteCommand(IntCollection ids) {
			StringBuilder builder = new StringBuilder();
			// Only rows currently flagged deleted=1 change, and those get a fresh modified
			// timestamp.
			builder.Append("Update [debcred] SET deleted=0, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
			return builder.ToString();
		}

		internal override string PurgeCommand() {
			StringBuilder builder = new StringBuilder();
			// Permanently removes every soft-deleted row, whichever ids they have.
			builder.Append("DELETE FROM [debcred] WHERE deleted=1;\r\n");
			return builder.ToString();
		}

		internal override string FlagDeleteCommand(IntCollection ids) {
			StringBuilder builder = new StringBuilder();
			// A soft delete: rows already flagged keep their old modified time because of the
			// deleted=0 condition.
			builder.Append("Update [debcred] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
			return builder.ToString();
		}
		#region QueryProcessing
		/// <summary>
		/// A new processor is returned on each call, so no clause state carries over between Select
		/// calls, which call Init before ProcessQuery.
		/// </summary>
		protected override QueryProcessor GetClauseProcessor() {
			return new DebCredQueryProcessorSQLite();
		}
		#endregion
		#region Misc
		/// <summary>
		/// Reserves rowsToAllocate consecutive ids for tableName and returns the first one; asking
		/// for zero returns 0 without touching the keys table. Example: if lastvalue is 10 and 5
		/// are asked for, ids 11 to 15 are checked; if they are free, lastvalue becomes 15 and 11
		/// is returned.
		/// </summary>
		internal override int AllocateRows(string tableName, int rowsToAllocate) {
			if (rowsToAllocate == 0)
				return 0;
			int newLastvalue = 0;
			object obj = null;
			obj = Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Renterel.DataLayer.Database.EscapeString(tableName));
			// A table with no keys row yet gets one starting at 0, so its first block begins at id
			// 1.
			if (obj == null) {
				Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)");
				newLastvalue = 0;
			} else {
				newLastvalue = Convert.ToInt32(obj, CultureInfo.InvariantCulture);
			}
			// check if record does not already exist
			int testVal = newLastvalue + rowsToAllocate;
			int count = 0;
			// Counts existing rows inside the block about to be handed out; tableName goes in here
			// without escaping, inside brackets.
			obj = Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + newLastvalue.ToString() + " AND id <=" + testVal.ToString());
			if (obj != null) {
				count = Convert.ToInt32(obj, CultureInfo.InvariantCulture);
			}
			// If the block overlaps existing rows, counting restarts above the highest id. For
			// example, if MAX(id) is 40 and 5 are asked for, lastvalue becomes 45 and 41 is
			// returned.
			if (count > 0) {
				obj = Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + tableName + "]");
				if (obj != null) {
					newLastvalue = Convert.ToInt32(obj, CultureInfo.InvariantCulture);
				}
			}
			Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (newLastvalue + rowsToAllocate).ToString() + " WHERE [tablename]=" + Renterel.DataLayer.Database.EscapeString(tableName));
			// lastvalue holds the last id in use, so the first reserved id is one above it.
			newLastvalue++;
			return newLastvalue;
		}
		#endregion

	}
}
