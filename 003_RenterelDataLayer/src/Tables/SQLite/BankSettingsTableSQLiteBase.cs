/*
 * Reads and writes bank settings rows in the SQLite [banksettings] table. Queries run either
 * through a SearchCommand shaped by a fresh BankSettingsQueryProcessorSQLite or through a plain id
 * list, and GetEntity fills entity properties from whichever columns come back. INSERT and UPDATE
 * text is built from the one column-to-literal map in InsertUpdateValues, and the delete-related
 * methods likewise return SQL strings without running them. TruncateTable and AllocateRows execute
 * SQL at once; AllocateRows reserves blocks of ids through a per-table row in [keys].
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using MelriNor.Data;
using MelriNor.Xml;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQLite
{
  abstract public class BankSettingsTableSQLiteBase : BankSettingsTable
  {
    #region Constructor

    protected BankSettingsTableSQLiteBase(Administratie database)
      : base(database)
    {
    }

    #endregion

    #region Methods

    public override RawTable SelectAllRaw()
    {
      return SelectAllRaw("banksettings");
    }

    /// <summary>
    /// Fetches only ids: the command's one select field is [banksettings].id, and each row becomes
    /// a bare HierarchicalBaseEntity. Convert.ToInt32 throws on a DBNull id. A null DataSet yields
    /// an empty collection rather than null.
    /// </summary>
    public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
    {
      HierarchicalBaseEntityCollection result = new HierarchicalBaseEntityCollection();
      SearchCommand batchCmd = Database.GetSearchCommand("[banksettings]", Mode.Normal, Database);
      batchCmd.Count = count;
      QueryProcessor qp = GetClauseProcessor();
      batchCmd.SelectFields.Add("[banksettings].id");
      qp.Init(batchCmd);
      qp.ProcessQuery(batchCmd, q);
      DataSet ds = this.Database.ExecuteSql(batchCmd.GenerateSql());

      if (ds != null)
      {
        if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
        {
          foreach (DataRow dr in ds.Tables[0].Rows)
          {
            HierarchicalBaseEntity hbe = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
            result.Add(hbe);
          }
        }
        ds.Dispose();
      }

      if (result.Count == 0)
      {
        return new HierarchicalBaseEntityCollection();
      }

      return result;
    }

    /// <summary>
    /// Follows the same flow as SelectID but adds no select field, then converts the first result
    /// table with DataTableToCollection; count is passed on unchanged as batchCmd.Count.
    /// </summary>
    public override BankSettingsCollection Select(Query q, int count)
    {
      BankSettingsCollection result = new BankSettingsCollection();
      SearchCommand batchCmd = Database.GetSearchCommand("[banksettings]", Mode.Normal, Database);
      batchCmd.Count = count;
      QueryProcessor qp = GetClauseProcessor();
      qp.Init(batchCmd);
      qp.ProcessQuery(batchCmd, q);
      DataSet ds = this.Database.ExecuteSql(batchCmd.GenerateSql());

      if (ds != null)
      {
        if (ds.Tables.Count > 0)
        {
          result = DataTableToCollection(ds.Tables[0]);
        }
        ds.Dispose();
      }

      if (result.Count == 0)
      {
        return new BankSettingsCollection();
      }

      return result;
    }

    /// <summary>
    /// Loads the given ids with a hand-written SELECT instead of the query processor. An empty list
    /// returns at once without touching the database. The id text from IntCollection.ToString is
    /// spliced into IN(...) as it stands.
    /// </summary>
    public override BankSettingsCollection Select(IntCollection ids, bool deleted)
    {
      if (ids.Count == 0)
        return new BankSettingsCollection();

      BankSettingsCollection result = new BankSettingsCollection();

      StringBuilder sbSql = new StringBuilder();
      sbSql.Append("SELECT [banksettings].*\r\n");
      sbSql.Append("FROM [banksettings]\r\n");
      sbSql.Append("WHERE id IN(" + ids.ToString() + ")");
      sbSql.Append(";\r\n");

      DataSet ds = this.Database.ExecuteSql(sbSql.ToString());

      if (ds != null)
      {
        if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
        {
          result = DataTableToCollection(ds.Tables[0]);
        }
        ds.Dispose();
      }

      if (result.Count == 0)
        return new BankSettingsCollection();

      return result;
    }

    internal new BankSettingsCollection DataTableToCollection(DataTable dt1, DataTable dt2)
    {
      return DataTableToCollection(dt1);
    }



    /// <summary>
    /// Runs at once and removes every row, flagged or not. The [keys] counter for the table is left
    /// unchanged, so later AllocateRows calls continue from the old value.
    /// </summary>
    public override void TruncateTable()
    {
      this.Database.ExecuteNonQuerySql("DELETE FROM [banksettings]");
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Fills the passed entity, which must be a BankSettings or the cast throws, from whichever
    /// columns the row holds; a missing column leaves that property unchanged. Text loses trailing
    /// spaces, NULL text becomes null, and a NULL volgnr becomes 0.
    /// </summary>
    protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
    {
      BankSettings obj = (BankSettings)entity;

      entity.ID = dr.Table.Columns.Contains("id") ? dr["id"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;

      object oTemp;

      if (dr.Table.Columns.Contains("name"))
      {
        oTemp = dr["name"];
        obj.Name = (oTemp != DBNull.Value ? oTemp.ToString().TrimEnd(" ".ToCharArray()) : null);
      }

      if (dr.Table.Columns.Contains("filetype"))
      {
        oTemp = dr["filetype"];
        obj.FileType = (oTemp != DBNull.Value ? oTemp.ToString().TrimEnd(" ".ToCharArray()) : null);
      }

      if (dr.Table.Columns.Contains("rek"))
      {
        oTemp = dr["rek"];
        // Unlike the text columns, a NULL rek keeps the existing Rek. Non-NULL text is wrapped in
        // a new Document that receives the current value as its second argument.
        obj.Rek = (oTemp != DBNull.Value ? new Document(oTemp.ToString().TrimEnd(" ".ToCharArray()), obj.Rek) : obj.Rek);
      }

      if (dr.Table.Columns.Contains("last"))
      {
        oTemp = dr["last"];
        obj.Last = (oTemp != DBNull.Value ? new Document(oTemp.ToString().TrimEnd(" ".ToCharArray()), obj.Last) : obj.Last);
      }

      if (dr.Table.Columns.Contains("filename"))
      {
        oTemp = dr["filename"];
        obj.FileName = (oTemp != DBNull.Value ? oTemp.ToString().TrimEnd(" ".ToCharArray()) : null);
      }

      if (dr.Table.Columns.Contains("volgnr"))
      {
        oTemp = dr["volgnr"];
        obj.Volgnr = (oTemp != DBNull.Value ? Convert.ToInt32(oTemp, CultureInfo.InvariantCulture) : 0);
      }

      if (dr.Table.Columns.Contains("cnt"))
      {
        // cnt is read only when the result set has such a column, and it has no DBNull check, so a
        // NULL there makes Convert throw.
        obj.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
      }

      return entity;
    }
    /// <summary>
    /// Builds a full INSERT from the shared map and writes the entity's current ID as is. Both
    /// loops walk the same unmodified Dictionary, whose enumeration order is stable, so each column
    /// lines up with its value: "INSERT INTO [banksettings] ([id],[name],...) VALUES (7,...);".
    /// </summary>
    internal override string InsertCommand(BaseEntity item, bool keepCM)
    {
      StringBuilder sbSql = new StringBuilder();
      BankSettings obj = (BankSettings)item;

      sbSql.Append("INSERT INTO [banksettings] (");
      System.Collections.Generic.Dictionary<string, string> values = InsertUpdateValues(obj, true, keepCM);

      bool first = true;
      foreach (System.Collections.Generic.KeyValuePair<string, string> pair in values)
      {
        if (first == true)
        {
          sbSql.Append(pair.Key);
          first = false;
        }
        else
        {
          sbSql.Append("," + pair.Key);
        }
      }

      sbSql.Append(") VALUES (");

      first = true;
      foreach (System.Collections.Generic.KeyValuePair<string, string> pair in values)
      {
        if (first == true)
        {
          sbSql.Append(pair.Value);
          first = false;
        }
        else
        {
          sbSql.Append("," + pair.Value);
        }
      }
      sbSql.Append(");");

      return sbSql.ToString();
    }

    /// <summary>
    /// Column-to-SQL-literal map shared by INSERT and UPDATE; the table has no created or modified
    /// columns.
    /// </summary>
    protected override System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(BankSettings actualItem, bool insert, bool keepCM)
    {
      System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>();
      // Numbers use the invariant culture so the SQL literal never depends on the machine's
      // locale. The id is also in the UPDATE SET list, where it is set to its own value.
      values.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
      values.Add("[name]", Database.EscapeString(actualItem.Name));
      values.Add("[filetype]", Database.EscapeString(actualItem.FileType));
      // Rek and Last are stored as their OuterXml text, so both must be non-null here or a
      // NullReferenceException is thrown.
      values.Add("[rek]", Database.EscapeString(actualItem.Rek.OuterXml));
      values.Add("[last]", Database.EscapeString(actualItem.Last.OuterXml));
      values.Add("[filename]", Database.EscapeString(actualItem.FileName));
      values.Add("[volgnr]", actualItem.Volgnr.ToString(CultureInfo.InvariantCulture));
      return values;
    }

    /// <summary>
    /// Produces "UPDATE [banksettings] SET [id] = 7,[name] = ... WHERE id=7;" from the same map. If
    /// no row has that id, nothing changes.
    /// </summary>
    internal override string UpdateCommand(BaseEntity item, bool keepCM)
    {
      StringBuilder sbSql = new StringBuilder();
      BankSettings obj = (BankSettings)item;

      sbSql.Append("UPDATE [banksettings] SET ");
      System.Collections.Generic.Dictionary<string, string> values = InsertUpdateValues(obj, false, keepCM);

      bool first = true;
      foreach (System.Collections.Generic.KeyValuePair<string, string> pair in values)
      {
        if (first == true)
        {
          sbSql.Append(pair.Key + " = " + pair.Value);
          first = false;
        }
        else
        {
          sbSql.Append("," + pair.Key + " = " + pair.Value);
        }
      }

      sbSql.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");

      return sbSql.ToString();
    }


    internal override string DeleteCommand(IntCollection ids)
    {
      StringBuilder sbSql = new StringBuilder();
      sbSql.Append("DELETE FROM [banksettings] WHERE id IN (" + ids.ToString() + ");\r\n");
      return sbSql.ToString();
    }

    /// <summary>
    /// The deleted flag is changed only by these commands; GetEntity and InsertUpdateValues neither
    /// read nor write it. The deleted=1 condition limits the update to rows that are currently
    /// flagged.
    /// </summary>
    internal override string UndeleteCommand(IntCollection ids)
    {
      StringBuilder sbSql = new StringBuilder();
      sbSql.Append("Update [banksettings] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");
      return sbSql.ToString();
    }

    internal override string PurgeCommand()
    {
      StringBuilder sbSql = new StringBuilder();
      sbSql.Append("DELETE FROM [banksettings] WHERE deleted=1;\r\n");
      return sbSql.ToString();
    }

    internal override string FlagDeleteCommand(IntCollection ids)
    {
      StringBuilder sbSql = new StringBuilder();
      sbSql.Append("Update [banksettings] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");
      return sbSql.ToString();
    }

    /// <summary>
    /// Both Query-based Select methods get a new processor per call, so no clause state carries
    /// over between queries.
    /// </summary>
    protected override QueryProcessor GetClauseProcessor()
    {
      return new BankSettingsQueryProcessorSQLite();
    }


    /// <summary>
    /// Reserves rowsToAllocate consecutive ids for tableName and returns the first one. A request
    /// for zero returns 0 without touching [keys], and a table with no [keys] row starts from 0.
    /// Example: lastvalue 10 and 3 rows gives candidates 11 to 13; if none of these exist,
    /// lastvalue becomes 13 and 11 is returned. If some exist and MAX(id) is 20, lastvalue becomes
    /// 23 and 21 is returned.
    /// </summary>
    internal override int AllocateRows(string tableName, int rowsToAllocate)
    {
      if (rowsToAllocate == 0)
      {
        return 0;
      }
      int firstFreekey = 0;
      object scalar = null;
      scalar = this.Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + DataLayer.Database.EscapeString(tableName));
      if (scalar == null)
      {
        this.Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + DataLayer.Database.EscapeString(tableName) + ", 0)");
        firstFreekey = 0;
      }
      else
      {
        firstFreekey = Convert.ToInt32(scalar, CultureInfo.InvariantCulture);
      }
      int nextCandidateKey = firstFreekey + rowsToAllocate;

      int present = 0;
      // Counts existing ids above firstFreekey up to and including nextCandidateKey, which are
      // exactly the ids about to be handed out.
      scalar = this.Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + firstFreekey + " AND id <=" + nextCandidateKey);
      if (scalar != null) present = Convert.ToInt32(scalar, CultureInfo.InvariantCulture);

      if (present > 0)
      {
        // not all keys can be used (key colissions)
        // ignore these and return the current key instead
        scalar = this.Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + tableName + "]");
        if (scalar != null) firstFreekey = Convert.ToInt32(scalar, CultureInfo.InvariantCulture);
      }
      this.Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (firstFreekey + rowsToAllocate) + " WHERE [tablename]=" + DataLayer.Database.EscapeString(tableName));
      // lastvalue now marks the end of the block, and the first reserved id is one past the
      // starting base.
      firstFreekey++;
      return firstFreekey;
    }

    #endregion
  }
}
