/*
 * Runs the SQL statements for the mutatie table that go beyond plain row mapping: checks against
 * the account chart, status and parent moves, per-year queries and deletes, invoice-number lookups
 * and bulk rewrites of derived columns. Each method builds statement text, hands it to the
 * Database object from the base class, and reads DataSet rows or a scalar back. InsertUpdateValues
 * adds the type, week and month columns that MutatieQueryProcessorSQL filters on. ResetBTWCodes
 * fills the btwcode, rektype and tgrtype columns that the invoice-number queries rely on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Data;

using CommonTypes;
using CommonTypes.Entities;

using MelriNor.Data;
using DateTime = System.DateTime;

namespace Renterel.DataLayer.Tables.SQL
{
    public class MutatieTableSQL : MutatieTableSQLBase
    {
        public MutatieTableSQL(Administratie database)
            : base(database)
        {
        }

        /// <summary>
        /// Lists each distinct account and year pair whose [rek] code is absent from
        /// rekeningschema; GetMissingTgr does the same for [tgr]. A missing or empty result set
        /// gives an empty list.
        /// </summary>
        public override List<MutatieRekCheck> GetMissingRek()
        {
            List<MutatieRekCheck> list = new List<MutatieRekCheck>();
            DataSet Ds = Database.ExecuteSql("SELECT DISTINCT [rek],[boekjaar] FROM [mutatie] WHERE [rek] NOT IN (SELECT [code] FROM [rekeningschema])");
            if (Ds != null && Ds.Tables.Count > 0)
                foreach (DataRow Row in Ds.Tables[0].Rows)
                {
                    MutatieRekCheck check = new MutatieRekCheck();
                    check.RekCode = new B36(Convert.ToInt64(Row[0], CultureInfo.InvariantCulture));
                    check.Boekjaar = Convert.ToInt32(Row[1], CultureInfo.InvariantCulture);
                    list.Add(check);
                }
            return list;
        }

        public override List<MutatieRekCheck> GetMissingTgr()
        {
            List<MutatieRekCheck> list = new List<MutatieRekCheck>();
            DataSet Ds = Database.ExecuteSql("SELECT DISTINCT [tgr],[boekjaar] FROM [mutatie] WHERE [tgr] NOT IN (SELECT [code] FROM [rekeningschema])");
            if (Ds != null && Ds.Tables.Count > 0)
                foreach (DataRow Row in Ds.Tables[0].Rows)
                {
                    MutatieRekCheck check = new MutatieRekCheck();
                    check.RekCode = new B36(Convert.ToInt64(Row[0], CultureInfo.InvariantCulture));
                    check.Boekjaar = Convert.ToInt32(Row[1], CultureInfo.InvariantCulture);
                    list.Add(check);
                }
            return list;
        }

        /// <summary>
        /// Finds live entries booked to the same account on both sides, one row per distinct
        /// account, year, number and date. A null date becomes a null Datum instead of being cast.
        /// </summary>
        public override List<MutatieRekCheck> GetDoubles()
        {
            List<MutatieRekCheck> list = new List<MutatieRekCheck>();
            DataSet Ds = Database.ExecuteSql("SELECT DISTINCT [rek],[boekjaar],[boeknr],[datum] FROM [mutatie] WHERE [rek]=[tgr] AND [deleted] = 0");
            if (Ds != null && Ds.Tables.Count > 0)
                foreach (DataRow Row in Ds.Tables[0].Rows)
                {
                    MutatieRekCheck check = new MutatieRekCheck();
                    check.RekCode = new B36(Convert.ToInt64(Row[0], CultureInfo.InvariantCulture));
                    check.Boekjaar = Convert.ToInt32(Row[1], CultureInfo.InvariantCulture);
                    check.BoekNr = Convert.ToInt32(Row[2], CultureInfo.InvariantCulture);
                    object d = Row[3];
                    check.Datum = d == DBNull.Value ? null : new Date((DateTime)d);
                    list.Add(check);
                }
            return list;
        }

        /// <summary>
        /// Repoints the direct children of one parent at another. Only rows whose parentid equals
        /// oldParentId change, and grandchildren keep their own parent.
        /// </summary>
        public override void MoveToParent(Int32 oldParentId, Int32 newParentID)
        {
            Database.ExecuteNonQuerySql("UPDATE [mutatie] SET parentid=" + newParentID.ToString() + " WHERE parentid=" + oldParentId.ToString() + ";");
        }

        /// <summary>
        /// Extends the base column map with the entry type as an integer, plus the week number and
        /// the month (1 to 12), both taken from Datum, which must have a value. An entry dated 15
        /// March gets 3 in [maand].
        /// </summary>
        protected override Dictionary<String, String> InsertUpdateValues(Mutatie actualItem, bool insert, bool keepCM)
        {
            Dictionary<String, String> values = base.InsertUpdateValues(actualItem, insert, keepCM);

            values.Add("[type]", ((Int32)actualItem.Type).ToString(CultureInfo.InvariantCulture));
            values.Add("[week]", MelriNor.Misc.WeekNumber(actualItem.Datum.Value).ToString(CultureInfo.InvariantCulture));
            values.Add("[maand]", actualItem.Datum.Value.Month.ToString(CultureInfo.InvariantCulture));

            return values;
        }

        /// <summary>
        /// Updates in batches of 50 ids: for 120 ids the loop runs at offsets 0, 50 and 100, each
        /// sending one command with two updates. The second update gives direct children, found by
        /// parentid, their parent's status. An empty collection returns before any SQL is sent.
        /// </summary>
        public override void SetStatus(IntCollection ids, MutatieStatus status)
        {
            if (ids.Count == 0)
                return;
            int range = 50;
            for (int i = 0; i < ids.Count; i += range)
            {
                string sqlExecString = "UPDATE [mutatie] SET [status]=" + ((Int32)status).ToString(CultureInfo.InvariantCulture) + " WHERE id IN (" + ids.ToString(i, range) + ");";
                sqlExecString += "UPDATE [mutatie] SET [status]=" + ((Int32)status).ToString(CultureInfo.InvariantCulture) + " WHERE parentid IN (" + ids.ToString(i, range) + ");";
                Database.ExecuteNonQuerySql(sqlExecString);
            }
        }

        /// <summary>
        /// Returns each year with at least one live entry, once each. The cast requires the column
        /// to come back as a 32-bit integer.
        /// </summary>
        public override IntCollection SelectBoekjaren()
        {
            IntCollection boekjaren = new IntCollection();
            DataSet Ds = Database.ExecuteSql("SELECT [boekjaar] FROM [mutatie] where deleted=0 GROUP BY [boekjaar]");
            if (Ds != null)
            {
                if (Ds.Tables.Count > 0)
                    foreach (DataRow Row in Ds.Tables[0].Rows)
                        boekjaren.Add((Int32)Row["boekjaar"]);
                Ds.Dispose();
            }
            return boekjaren;
        }

        /// <summary>
        /// Works like SelectBoekjaren but reads the years from the boekjaar table itself, so the
        /// two lists can be compared.
        /// </summary>
        public override IntCollection SelectBoekjarenInBoekjaarTabel()
        {
            IntCollection boekjaren = new IntCollection();
            DataSet Ds = Database.ExecuteSql("SELECT [jaar] FROM [boekjaar] where deleted=0 GROUP BY [jaar]");
            if (Ds != null)
            {
                if (Ds.Tables.Count > 0)
                    foreach (DataRow Row in Ds.Tables[0].Rows)
                        boekjaren.Add((Int32)Row["jaar"]);
                Ds.Dispose();
            }
            return boekjaren;
        }

        /// <summary>
        /// Removes every row of the year outright, including rows already flagged as deleted,
        /// rather than setting the flag.
        /// </summary>
        public override void DeleteFullBoekjaar(Int32 boekjaar)
        {
            Database.ExecuteNonQuerySql("DELETE FROM [mutatie] WHERE [boekjaar]=" + boekjaar.ToString() + ";");
        }

        /// <summary>
        /// Despite its name, it returns true when a live type-1 entry with this invoice number
        /// exists for the year. A debtor of 0 means all entries with an account of type 2 on either
        /// side, and any other value limits the count to that debtor's [rek].
        /// </summary>
        public override bool CheckFactNrUnique(Int32 Factuurnummer, Int32 boekjaar, Int64 debNrVal)
        {
            object o;
            List<System.Data.Common.DbParameter> prms = new List<System.Data.Common.DbParameter>();
            prms.Add(Database.CreateParameter("@boeknr", Factuurnummer));
            // The no-debtor query depends on rektype and tgrtype being filled, which ResetBTWCodes
            // does.
            if (debNrVal == 0)
                o = Database.ExecuteScalarSql("SELECT COUNT(*) FROM [mutatie] WHERE [boekjaar]=" + boekjaar.ToString() + " AND [boeknr]=@boeknr AND [type]=1 AND [deleted]=0 and (rektype=2 or tgrtype=2);", prms, null);
            else
                o = Database.ExecuteScalarSql("SELECT COUNT(*) FROM [mutatie] WHERE [boekjaar]=" + boekjaar.ToString() + " AND [boeknr]=@boeknr AND [type]=1 AND [rek]=" + debNrVal.ToString() + " AND [deleted]=0;", prms, null);
            // A null scalar counts as no match and gives false.
            return o != null && Convert.ToInt32(o, CultureInfo.InvariantCulture) > 0;
        }

        public override Int32 SelectMaxFactNr(Int32 boekjaar, Int64 debNrVal)
        {
            Int32 factNr = 0;
            object o;
            // Uses the same filters as CheckFactNrUnique, so any number above this result makes
            // that check return false for the same year and debtor.
            if (debNrVal == 0)
                o = Database.ExecuteScalarSql("SELECT MAX([boeknr]) FROM [mutatie] WHERE [boekjaar]=" + boekjaar.ToString(CultureInfo.InvariantCulture) + " AND [type]=1 AND [deleted]=0 and (rektype=2 or tgrtype=2);");
            else
                o = Database.ExecuteScalarSql("SELECT MAX([boeknr]) FROM [mutatie] WHERE [boekjaar]=" + boekjaar.ToString(CultureInfo.InvariantCulture) + " AND [type]=1 AND [rek]=" + debNrVal.ToString(CultureInfo.InvariantCulture) + " AND [deleted]=0;");
            // MAX over no rows gives DBNull. DBNull is skipped and factNr stays 0, so an empty year
            // yields 0.
            if (o != null && o != DBNull.Value) factNr = Convert.ToInt32(o, CultureInfo.InvariantCulture);
            return factNr;
        }

        /// <summary>
        /// Each key is an entry id and each value its new week number. All updates go in one
        /// command, one statement per entry; ProcessMaandnumUpdates does the same for the month.
        /// </summary>
        protected override void ProcessWeeknumUpdates(Dictionary<Int32, Int32> updates)
        {
            StringBuilder sql = new StringBuilder();
            foreach (KeyValuePair<Int32, Int32> kvp in updates)
                sql.Append("UPDATE [mutatie] SET [week]=" + kvp.Value.ToString() + " WHERE [id] =" + kvp.Key + ";\r\n");
            Database.ExecuteNonQuerySql(sql.ToString());
        }

        protected override void ProcessMaandnumUpdates(Dictionary<Int32, Int32> updates)
        {
            StringBuilder sql = new StringBuilder();
            foreach (KeyValuePair<Int32, Int32> kvp in updates)
                sql.Append("UPDATE [mutatie] SET [maand]=" + kvp.Value.ToString() + " WHERE [id] =" + kvp.Key + ";\r\n");
            Database.ExecuteNonQuerySql(sql.ToString());
        }

        /// <summary>
        /// Recomputes btwcode, rektype and tgrtype on entries from their accounts in
        /// rekeningschema. An empty codes collection clears and rebuilds every entry. Otherwise
        /// only entries whose rek or tgr is among the codes are cleared, and since each fill
        /// statement touches only null columns, other entries keep their values.
        /// </summary>
        public override void ResetBTWCodes(B36Collection codes)
        {
            StringBuilder sql = new StringBuilder();
            if (codes.Count == 0)
            {
                // These clears are queued first in the batch so they run before the fills. The
                // other branch runs its clears at once, for the same reason.
                sql.Append("update mutatie set btwcode = NULL;\r\n");
                sql.Append("update mutatie set rektype = NULL;\r\n");
                sql.Append("update mutatie set tgrtype = NULL;\r\n");
            }
            else
            {
                var b36Values = codes.Values.ToString();
                Database.ExecuteNonQuerySql("update mutatie set btwcode = NULL where rek in (" + b36Values + ");");
                Database.ExecuteNonQuerySql("update mutatie set btwcode = NULL where tgr in (" + b36Values + ");");

                Database.ExecuteNonQuerySql("update mutatie set rektype = NULL where rek in (" + b36Values + ");");
                Database.ExecuteNonQuerySql("update mutatie set rektype = NULL where tgr in (" + b36Values + ");");
                Database.ExecuteNonQuerySql("update mutatie set tgrtype = NULL where rek in (" + b36Values + ");");
                Database.ExecuteNonQuerySql("update mutatie set tgrtype = NULL where tgr in (" + b36Values + ");");
            }

            IntCollection btwCodeColl = new IntCollection();
            DataSet ds = Database.ExecuteSql("select distinct btwcode from rekeningschema;");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                    foreach (DataRow dataRow in ds.Tables[0].Rows)
                    {
                        if (dataRow[0] != DBNull.Value)
                            btwCodeColl.Add(Convert.ToInt32(dataRow[0], CultureInfo.InvariantCulture));
                    }
                ds.Dispose();
            }

            // For each nonzero code, entries take it from their rek account, then from their tgr
            // account, skipping accounts of type 9. A row is set by the first statement that
            // matches it, so when rek and tgr carry different codes, the code reached first in
            // this loop wins.
            foreach (Int32 code in btwCodeColl)
            {
                if (code == 0) continue;
                sql.Append("update mutatie set btwcode=" + code.ToString() + " where rek in (select code from rekeningschema where btwcode=" + code.ToString() + " and [type]!=9) and btwcode is null;\r\n");
                sql.Append("update mutatie set btwcode=" + code.ToString() + " where tgr in (select code from rekeningschema where btwcode=" + code.ToString() + " and [type]!=9) and btwcode is null;\r\n");
            }
            // Entries with no match, including those whose accounts have code 0 or type 9, end
            // with 0, so no btwcode stays null.
            sql.Append("update mutatie set btwcode=0 where btwcode is null;\r\n");

            IntCollection typenColl = new IntCollection();
            ds = Database.ExecuteSql("select distinct type from rekeningschema;");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                    foreach (DataRow dataRow in ds.Tables[0].Rows)
                    {
                        if (dataRow[0] != DBNull.Value)
                            typenColl.Add(Convert.ToInt32(dataRow[0], CultureInfo.InvariantCulture));
                    }
                ds.Dispose();
            }

            // Account types are copied the same way, rek to rektype and tgr to tgrtype, without
            // the type 9 exclusion. Type 0 is skipped and left to the fallback below, which also
            // gives 0 to entries whose account is missing from the chart.
            foreach (Int32 typeId in typenColl)
            {
                if (typeId == 0) continue;
                sql.Append("update mutatie set rektype=" + typeId.ToString() + " where rek in (select code from rekeningschema where [type]=" + typeId.ToString() + ") and rektype is null;\r\n");
                sql.Append("update mutatie set tgrtype=" + typeId.ToString() + " where tgr in (select code from rekeningschema where [type]=" + typeId.ToString() + ") and tgrtype is null;\r\n");
            }
            sql.Append("update mutatie set rektype=0 where rektype is null;\r\n");
            sql.Append("update mutatie set tgrtype=0 where tgrtype is null;\r\n");

            // All queued statements run as one command, after both distinct lists have been read.
            Database.ExecuteNonQuerySql(sql.ToString());
        }
    }
}
