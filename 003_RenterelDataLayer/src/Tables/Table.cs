/*
 * Forms the base for every table accessor, each of which holds the Database it runs SQL against;
 * the Administratie- and Master-bound variants also keep their owner. Subclasses supply the SQL
 * text for insert, update, delete, undelete, purge and flag-delete, plus row ID allocation. The
 * base turns these into batched executions and result objects. _Insert first reserves a block of
 * consecutive IDs and assigns them in collection order. It then sends the generated statements in
 * chunks once the buffer passes 100000 characters, and _Update batches the same way. The raw
 * methods copy whole tables as column names, type names and value lists.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System.Data;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Data;
using Renterel.DataLayer;
using MelriNor.Data;
using MelriNor;
using DateTime = System.DateTime;
using Conv = MelriNor.Conversions;

namespace Renterel.DataLayer.Tables
{
	/// <summary>
	/// Binds a table to an Administratie and passes its database to the base, so all SQL runs
	/// there.
	/// </summary>
	public abstract class AdministratieTable : Table
	{
		protected Administratie Administratie;

		protected AdministratieTable(Administratie administratie)
			: base(administratie.database)
		{
			this.Administratie = administratie;
		}
	}
	public abstract class DatabaseTable : Table
	{
		protected DatabaseTable(Database database): base(database) { }
	}
	/// <summary>
	/// Binds a table to a Master and passes its database to the base, so all SQL runs there.
	/// </summary>
	public abstract class MasterTable : Table
	{
		protected Master Master;

		protected MasterTable(Master master)
			: base(master.database)
		{
			this.Master = master;
		}
	}

	/// <summary>
	/// made as abstract class and methodname consitancy doenst allow base/inherit construction with generics
	/// to have access to all Database nedded code, but with a clean interface
	/// </summary>
	public abstract class Table
	{
		protected Database Database;

		protected Table(Database database)
		{
			this.Database = database;
		}
		/// <summary>
		/// Returns null unless a subclass overrides it.
		/// </summary>
		protected virtual QueryProcessor GetClauseProcessor()
		{
			return null;
		}
		/// <summary>
		/// Must reserve rowsToAllocate consecutive IDs in tableName and return the first one; 0 or
		/// less makes _Insert stop without writing.
		/// </summary>
		internal abstract int AllocateRows(String tableName, int rowsToAllocate);

		internal abstract String InsertCommand(BaseEntity item, bool keepCM);
		internal abstract String UpdateCommand(BaseEntity item, bool keepCM);
		internal abstract String DeleteCommand(IntCollection ids);
		internal abstract String UndeleteCommand(IntCollection ids);
		internal abstract String PurgeCommand();
		internal abstract String FlagDeleteCommand(IntCollection ids);

		protected TransactionResult _Insert(BaseEntity item, string tableName, bool keepCM)
		{
			BaseEntityCollection col = new BaseEntityCollection();
			col.Add(item);
			return this._Insert(col, tableName, keepCM);
		}
		protected TransactionResult _Insert(BaseEntityCollection items, string tableName, bool keepCM)
		{
			int firstid = 0;
			TransactionResult result = new TransactionResult(false, 0, 0, new TimeSpan(0));

			// An empty collection returns the unsuccessful default result without reserving IDs.
			if (items.Count == 0) return result;

			firstid = this.AllocateRows(tableName, items.Count);
			if (firstid <= 0)
			{
				return new TransactionResult(false, 0, 0, new TimeSpan(0));
			}

			StringBuilder updateString = new StringBuilder();
			int aff = 0;
			DateTime start = DateTime.UtcNow;
			foreach (BaseEntity entity in items)
			{
				// IDs come from the reserved block in enumeration order, e.g. firstid 50 with
				// three items gives 50, 51, 52; the entities are changed in place, and each child
				// result is marked successful before its SQL runs.
				entity.ID = firstid++;
				// Insert commands are appended with no separator, so each must end its own
				// statement for a batch to stay valid.
				updateString.Append(this.InsertCommand(entity, keepCM));
				result.Children.Add(new TransactionResult(true, entity.ID, 1, new TimeSpan(0)));
				// The flush happens after appending, so a batch can run somewhat past 100000
				// characters.
				if (updateString.Length > 100000)
				{
					int i = this.Database.ExecuteNonQuerySql(updateString.ToString());
					aff += i;
					updateString = new StringBuilder();
				}
			}
			if (updateString.Length > 0)
			{
				int i = this.Database.ExecuteNonQuerySql(updateString.ToString());
				aff += i;
			}
			DateTime stop = DateTime.UtcNow;
			result.TimeTaken = stop - start;
			result.RowsAffected = aff;
			result.SetState();
			// Success is set true whenever rows were affected, whatever SetState decided; with
			// zero rows the flag keeps the value SetState left.
			if (result.RowsAffected > 0) result.Success = true;
			return result;
		}

		protected TransactionResult _Update(BaseEntity item, bool keepCM)
		{
			BaseEntityCollection coll = new BaseEntityCollection();
			coll.Add(item);
			return this._Update(coll, keepCM);
		}
		protected TransactionResult _Update(BaseEntityCollection items, bool keepCM)
		{
			StringBuilder updateString = new StringBuilder();
			int aff = 0;
			DateTime start = DateTime.UtcNow;
			foreach (BaseEntity entity in items)
			{
				updateString.Append(this.UpdateCommand(entity, keepCM) + "\r\n");
				if (updateString.Length > 100000)
				{
					int i = this.Database.ExecuteNonQuerySql(updateString.ToString());
					aff += i;
					updateString = new StringBuilder();
				}
			}
			if (updateString.Length > 0)
			{
				int i = this.Database.ExecuteNonQuerySql(updateString.ToString());
				aff += i;
			}
			DateTime stop = DateTime.UtcNow;
			TransactionResult result = new TransactionResult(false, 0, 0, stop - start);
			result.RowsAffected = aff;
			// Any nonzero count means success; unlike _Insert, this result has no per-entity
			// children and no SetState call.
			if (result.RowsAffected != 0) result.Success = true;
			return result;
		}

		public virtual DeleteResult Delete(int id)
		{
			return this.Delete(new IntCollection(id));
		}
		/// <summary>
		/// Delete by ids runs FlagDeleteCommand, so it soft-deletes just like FlagDelete; Purge is
		/// the path that runs DeleteCommand.
		/// </summary>
		protected virtual DeleteResult Delete(IntCollection ids)
		{
			if (ids.Count == 0) return new DeleteResult(0);
			int aff = 0;
			aff = this.Database.ExecuteNonQuerySql(this.FlagDeleteCommand(ids));
			return new DeleteResult(aff, ids);
		}
		public virtual void Undelete(int id)
		{
			this.Undelete(new IntCollection(id));
		}
		public virtual void Undelete(IntCollection ids)
		{
			if (ids.Count == 0) return;
			this.Database.ExecuteNonQuerySql(this.UndeleteCommand(ids));
		}
		public virtual DeleteResult Purge(int id)
		{
			return this.Purge(new IntCollection(id));
		}
		/// <summary>
		/// Runs DeleteCommand to remove the listed rows; an empty list returns a zero result
		/// without touching the database.
		/// </summary>
		public virtual DeleteResult Purge(IntCollection ids)
		{
			if (ids.Count == 0) return new DeleteResult(0);
			int aff = 0;
			aff = this.Database.ExecuteNonQuerySql(this.DeleteCommand(ids));
			return new DeleteResult(aff, ids);
		}
		public void Purge()
		{
			// Runs PurgeCommand with no id filter; the subclass's command decides which rows go.
			this.Database.ExecuteNonQuerySql(this.PurgeCommand());
		}
		public virtual DeleteResult FlagDelete(int id, DeletedBy deletedBy)
		{
			return this.FlagDelete(new IntCollection(id), deletedBy);
		}
		/// <summary>
		/// Returns the affected count together with the requested ids; an empty list skips the
		/// database.
		/// </summary>
		public virtual DeleteResult FlagDelete(IntCollection ids, DeletedBy deletedBy)
		{
			if (ids.Count == 0) return new DeleteResult(0);
			int aff = 0;
			aff = this.Database.ExecuteNonQuerySql(FlagDeleteCommand(ids));
			return new DeleteResult(aff, ids);
		}

		protected virtual BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			// ID is read only when the row has an ID column holding a non-null value, otherwise 0;
			// the cast needs the column to come back as a 32-bit int.
			entity.ID = dr.Table.Columns.Contains("ID") ? (dr["ID"] != DBNull.Value ? (int)dr["ID"] : 0) : 0;
			return entity;
		}
		protected virtual void CleanDeleted()
		{
			//do nothing
		}

		#region Generic Select Methods

		/// <summary>
		/// Copies each column's name and .NET type name, and each row's values in column order; a
		/// null DataSet or one without tables gives an empty RawTable.
		/// </summary>
		public RawTable SelectAllRaw(string table)
		{
			RawTable result = new RawTable();
			DataSet ds = this.Database.ExecuteSql("select * from [" + table + "]");
			if (ds != null && ds.Tables.Count > 0)
			{
				foreach (DataColumn col in ds.Tables[0].Columns)
				{
					result.FieldNames.Add(col.ColumnName);
					result.FieldTypes.Add(col.DataType.Name);
				}
				foreach (DataRow row in ds.Tables[0].Rows)
				{
					List<object> newRow = new List<object>();
					for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
					{
						newRow.Add(row[i]);
					}
					result.Rows.Add(newRow);
				}
			}
			if (ds != null) ds.Dispose();
			return result;
		}
		/// <summary>
		/// Writes one insert per row, repeating the field list each time and optionally starting
		/// with a DELETE of all rows; because flushing happens at 100000 characters, the delete and
		/// the inserts may go out in separate batches.
		/// </summary>
		public virtual void InsertAllRaw(RawTable rt, string table, bool truncate)
		{
			StringBuilder sql = new StringBuilder();
			if (truncate)
			{
				sql.Append("DELETE FROM [" + table + "];\r\n");
			}
			foreach (List<object> row in rt.Rows)
			{
				sql.Append("insert into [" + table + "] (");
				string strFields = "";
				foreach (string fieldName in rt.FieldNames)
					strFields += ",[" + fieldName + "]";
				// Substring(1) drops the leading comma; an empty field list makes this throw.
				strFields = strFields.Substring(1);
				sql.Append(strFields);
				sql.Append(") values (");
				sql.Append(ValuesToSql(row, rt.FieldTypes));
				sql.Append(");\r\n");
				if (sql.Length > 100000)
				{
					this.Database.ExecuteNonQuerySql(sql.ToString());
					sql = new StringBuilder();
				}
			}
			if (sql.Length > 0)
			{
				this.Database.ExecuteNonQuerySql(sql.ToString());
			}
		}
		/// <summary>
		/// Pairs values with type names by index, as SelectAllRaw produced them. String and
		/// DateTime values are trimmed and escaped, the literal text "null" becomes NULL, and any
		/// other type is written as its trimmed text. E.g. ("x ", 5) with (String, Int32) gives the
		/// escaped x followed by ",5".
		/// </summary>
		protected string ValuesToSql(List<object> values, List<string> fields)
		{
			StringBuilder sb = new StringBuilder();
			string strValues = "";
			for (int ind = 0; ind < values.Count; ind++)
			{
				// ToString runs before the type check, so every value must be non-null.
				string value = values[ind].ToString();
				switch (fields[ind].ToLower(CultureInfo.InvariantCulture))
				{
					case "string":
						if (value == "null")
						{
							strValues += ",NULL";
						}
						else
						{
							strValues += "," + Renterel.DataLayer.Database.EscapeString(value.Trim());
						}
						break;
					case "datetime":
						if (value == "null")
						{
							strValues += ",NULL";
						}
						else
						{
							strValues += "," + Renterel.DataLayer.Database.EscapeString(value.Trim());
						}
						break;
					default:
						strValues += "," + value.Trim();
						break;
				}
			}
			sb.Append(strValues.Substring(1));
			return sb.ToString();
		}
		#endregion
	}
}//end namespace
