/*
 * Maps the Criteria table of a SQLite database to Criteria entities and back, in the same pattern
 * as the btwgroep table. Queries go through a SearchCommand filled by
 * CriteriaQueryProcessorSQLite, and rows are turned into entities by GetEntity. INSERT and UPDATE
 * text is built from one dictionary returned by InsertUpdateValues. Unlike btwgroep, the entity's
 * Name lives in the code column, criteria and values hold XML documents, and neither writes nor
 * deletes stamp created or modified times. AllocateRows reserves id blocks through the same keys
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Globalization;
using System.Text;

using MelriNor.Data;
using MelriNor.Xml;

using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;

using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables.SQLite
{
	/// <summary>
	/// Holds all Criteria SQL for SQLite; the derived class supplies nothing else here.
	/// </summary>
	public abstract class CriteriaTableSQLiteBase : CriteriaTable
	{
		protected CriteriaTableSQLiteBase(Administratie database) : base(database)
		{
		}

		public override RawTable SelectAllRaw()
		{
			return this.SelectAllRaw("Criteria");
		}

		/// <summary>
		/// Returns ids only, because "[Criteria].id" is the sole select field added before the
		/// query is processed.
		/// </summary>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection entities = new HierarchicalBaseEntityCollection();

			SearchCommand cmd = this.Database.GetSearchCommand("[Criteria]", Mode.Normal, this.Database);
			cmd.Count = count;

			QueryProcessor p = this.GetClauseProcessor();
			cmd.SelectFields.Add("[Criteria].id");

			p.Init(cmd);
			p.ProcessQuery(cmd, q);

			DataSet ds = this.Database.ExecuteSql(cmd.GenerateSql());

			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow dr in ds.Tables[0].Rows)
					{
						HierarchicalBaseEntity entity = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
						entities.Add(entity);
					}
				}
				ds.Dispose();
			}

			if (entities.Count == 0)
			{
				return new HierarchicalBaseEntityCollection();
			}
			else
			{
				return entities;
			}
		}

		/// <summary>
		/// Uses the command's default field list and converts whole rows through the inherited
		/// single-table DataTableToCollection.
		/// </summary>
		public override CriteriaCollection Select(Query q, int count)
		{
			CriteriaCollection entities = new CriteriaCollection();

			SearchCommand cmd = this.Database.GetSearchCommand("[Criteria]", Mode.Normal, this.Database);
			cmd.Count = count;

			QueryProcessor p = this.GetClauseProcessor();

			p.Init(cmd);
			p.ProcessQuery(cmd, q);

			DataSet ds = this.Database.ExecuteSql(cmd.GenerateSql());

			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					entities = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}

			if (entities.Count == 0)
			{
				return new CriteriaCollection();
			}
			else
			{
				return entities;
			}
		}

		/// <summary>
		/// An empty id list returns without querying. No deleted filter is added, so the deleted
		/// argument does not change the SQL, and soft-deleted rows are returned too.
		/// </summary>
		public override CriteriaCollection Select(IntCollection ids, bool deleted)
		{
			if (ids.Count == 0)
			{
				return new CriteriaCollection();
			}

			CriteriaCollection entities = new CriteriaCollection();

			StringBuilder sb = new StringBuilder();

			sb.Append("SELECT [Criteria].*\r\n");
			sb.Append("FROM [Criteria]\r\n");
			sb.Append("WHERE id IN(" + ids.ToString() + ")");
			sb.Append(";\r\n");

			DataSet ds = this.Database.ExecuteSql(sb.ToString());

			if (ds != null)
			{
				if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
				{
					entities = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}

			if (entities.Count == 0)
			{
				return new CriteriaCollection();
			}
			else
			{
				return entities;
			}
		}

		/// <summary>
		/// Only dt1 is converted; dt2 is ignored.
		/// </summary>
		internal CriteriaCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			return DataTableToCollection(dt1);
		}

		/// <summary>
		/// Deletes every row but leaves the keys entry, so later allocations continue from the
		/// stored lastvalue.
		/// </summary>
		public override void TruncateTable()
		{
			this.Database.ExecuteNonQuerySql("DELETE FROM [Criteria]");
		}

		/// <summary>
		/// Columns are read only when present, so a narrower result leaves the other properties
		/// unchanged. A missing or NULL id gives 0.
		/// </summary>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			Criteria e = (Criteria)entity;
			entity.ID = (dr.Table.Columns.Contains("id") ? (dr["id"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0);
			object o;
			// The code column feeds the entity's Name property, mirroring InsertUpdateValues,
			// which writes Name to [code].
			if (dr.Table.Columns.Contains("Code"))
			{
				o = dr["Code"];
				e.Name = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("criteria"))
			{
				o = dr["criteria"];
				// A NULL criteria keeps the existing Document. Otherwise the trimmed text is
				// parsed with the existing Document passed in. Values below follows the same rule.
				e.Criteria = o != DBNull.Value ? new Document(o.ToString().TrimEnd(" ".ToCharArray()), e.Criteria) : e.Criteria;
			}
			if (dr.Table.Columns.Contains("values"))
			{
				o = dr["values"];
				e.Values = o != DBNull.Value ? new Document(o.ToString().TrimEnd(" ".ToCharArray()), e.Values) : e.Values;
			}
			if (dr.Table.Columns.Contains("rank"))
			{
				o = dr["rank"];
				// NULL rank and volgnr both become 0, so a NULL cannot be told apart from a stored
				// 0 after loading.
				e.Rank = o != DBNull.Value ? Convert.ToInt32(o, CultureInfo.InvariantCulture) : 0;
			}
			if (dr.Table.Columns.Contains("volgnr"))
			{
				o = dr["volgnr"];
				e.Volgnr = o != DBNull.Value ? Convert.ToInt32(o, CultureInfo.InvariantCulture) : 0;
			}
			if (dr.Table.Columns.Contains("cnt"))
			{
				e.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			}

			return (BaseEntity)entity;
		}

		/// <summary>
		/// Column names and values come from two passes over the same unchanged dictionary, so
		/// their order matches. Example: {[id]=7, [rank]=2} gives "INSERT INTO [Criteria]
		/// ([id],[rank]) VALUES (7,2);".
		/// </summary>
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			Criteria entity = (Criteria)item;
			sb.Append("INSERT INTO [Criteria] (");
			Dictionary<string, string> dic = this.InsertUpdateValues(entity, true, keepCM);
			bool first = true;
			foreach (KeyValuePair<string, string> kvp in dic)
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
			foreach (KeyValuePair<string, string> kvp in dic)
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
		/// Column-to-SQL-literal map shared by INSERT and UPDATE; Name is stored in the code column.
		/// The table has no created or modified columns.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(Criteria actualItem, bool insert, bool keepCM)
		{
			// The insert and keepCM arguments are not used, so INSERT and UPDATE get identical
			// pairs.
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			dic.Add("[code]", Database.EscapeString(actualItem.Name));
			dic.Add("[criteria]", Database.EscapeString(actualItem.Criteria.OuterXml));
			dic.Add("[values]", Database.EscapeString(actualItem.Values.OuterXml));
			dic.Add("[rank]", actualItem.Rank.ToString(CultureInfo.InvariantCulture));
			dic.Add("[volgnr]", actualItem.Volgnr.ToString(CultureInfo.InvariantCulture));
			return dic;
		}

		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			Criteria entity = (Criteria)item;
			sb.Append("UPDATE [Criteria] SET ");
			Dictionary<string, string> dic = this.InsertUpdateValues(entity, false, keepCM);
			bool first = true;
			foreach (KeyValuePair<string, string> kvp in dic)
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
			// The SET list includes [id], which is rewritten to the same value the WHERE matches.
			sb.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");
			return sb.ToString();
		}

		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [Criteria] WHERE id IN (" + ids.ToString() + ");\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Only flagged rows change, and no modified stamp is written. The mixed-case Deleted and
		/// ID work because SQLite identifiers are case-insensitive.
		/// </summary>
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Update [Criteria] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Permanently removes rows flagged deleted=1.
		/// </summary>
		internal override string PurgeCommand()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [Criteria] WHERE deleted=1;\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Soft delete of the listed rows that are not yet flagged.
		/// </summary>
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Update [Criteria] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");
			return sb.ToString();
		}

		protected override QueryProcessor GetClauseProcessor()
		{
			return (QueryProcessor)new CriteriaQueryProcessorSQLite();
		}


		/// <summary>
		/// Same id reservation as in the btwgroep table. Example: no keys row yet and 3 rows
		/// requested inserts lastvalue 0, checks ids 1–3, stores 3 if they are free, and returns 1.
		/// </summary>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			if (rowsToAllocate == 0)
			{
				return 0;
			}
			int id = 0;

			object o = null;
			o = this.Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Database.EscapeString(tableName));

			if (o == null)
			{
				this.Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Database.EscapeString(tableName) + ", 0)");
				id = 0;
			}
			else
			{
				id = Convert.ToInt32(o, System.Globalization.CultureInfo.InvariantCulture);
			}
			int maxId = id + rowsToAllocate;

			int recordsInRange = 0;

			// Only ids inside (id, id+n] are counted. If any exist, the block moves past MAX(id)
			// of the whole table.
			o = this.Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + id.ToString() + " AND id <=" + maxId.ToString());
			if (o != null)
			{
				recordsInRange = Convert.ToInt32(o, System.Globalization.CultureInfo.InvariantCulture);
			}

			if (recordsInRange > 0)
			{
				o = this.Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + tableName + "]");
				if (o != null)
				{
					id = Convert.ToInt32(o, System.Globalization.CultureInfo.InvariantCulture);
				}
			}

			this.Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (id + rowsToAllocate).ToString() + " WHERE [tablename]=" + Database.EscapeString(tableName));

			id++;
			return id;
		}

	}
}
