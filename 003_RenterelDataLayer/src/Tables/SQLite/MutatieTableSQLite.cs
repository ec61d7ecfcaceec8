/*
 * Translates search, sort and grouping requests on ClauseEntity values into SQLite SQL fragments
 * over the [mutatie] table, and runs SQLite-specific maintenance and lookup queries against that
 * table. MutatieQueryProcessorSQLiteBase maps each entity to a table-qualified column for WHERE,
 * ORDER BY and GROUP BY, and hands any unmapped entity to QueryProcessor.
 * MutatieQueryProcessorSQLite adds absolute-value expressions, type, month and week, plus a
 * sub-account join, then defers to that base. MutatieTableSQLite sends SQL through the Database it
 * gets from its base class: consistency checks, status and parent updates, invoice-number lookups,
 * and rebuilding the derived btwcode, rektype and tgrtype columns. The stored [week] and [maand]
 * columns are written on insert and update and by the two renumbering methods, and the Month and
 * Week filters read them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using Renterel.DataLayer.Tables;
using DateTime = System.DateTime;
using B36 = CommonTypes.Entities.B36;

namespace Renterel.DataLayer.Tables.SQLite
{
	/// <summary>
	/// Every column is written with its [mutatie] prefix, so a fragment stays unambiguous when a
	/// join, such as the sub-account join in the derived processor, brings other tables into the
	/// same query.
	/// </summary>
	internal abstract class MutatieQueryProcessorSQLiteBase : QueryProcessor
	{
		/// <summary>
		/// Returns the WHERE condition for one clause, or the base result for entities not listed.
		/// The last WhereClause argument is true for description, datum, originalvaluta, status,
		/// guid, mutatiefiles, extra, rektype and tgrtype and false for the others, so a new column
		/// must pick the same flag as the columns of its kind. Created and Modified are sortable
		/// below but are not mapped here, so filters on them go to the base.
		/// </summary>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
				case ClauseEntity.ID:
					return new WhereClause("[mutatie].id", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Rek:
					return new WhereClause("[mutatie].[rek]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.TgrNr:
					return new WhereClause("[mutatie].[tgr]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.BoekNr:
					return new WhereClause("[mutatie].[boeknr]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Bedrag:
					return new WhereClause("[mutatie].[bedrag]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Btw:
					return new WhereClause("[mutatie].[btw]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.OriginalBtw:
					return new WhereClause("[mutatie].[originalbtw]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ParentID:
					return new WhereClause("[mutatie].[parentid]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Description:
					return new WhereClause("[mutatie].[description]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Datum:
					return new WhereClause("[mutatie].[datum]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.AfschriftNr:
					return new WhereClause("[mutatie].[afschriftnr]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.OriginalBedrag:
					return new WhereClause("[mutatie].[originalbedrag]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.OriginalValuta:
					return new WhereClause("[mutatie].[originalvaluta]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Boekjaar:
					return new WhereClause("[mutatie].[boekjaar]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Periode:
					return new WhereClause("[mutatie].[periode]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Status:
					return new WhereClause("[mutatie].[status]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Deleted:
					return new WhereClause("[mutatie].[deleted]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Openingsbalans:
					return new WhereClause("[mutatie].[openingsbalans]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Guid:
					return new WhereClause("[mutatie].[guid]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.BTWCode:
					return new WhereClause("[mutatie].[btwcode]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.MutatieFiles:
					return new WhereClause("[mutatie].[mutatiefiles]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Extra:
					return new WhereClause("[mutatie].[extra]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.RekType:
					return new WhereClause("[mutatie].[rektype]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.TgrType:
					return new WhereClause("[mutatie].[tgrtype]", clause.MatchType, clause.Value, true).ToString();
				default:
					return base.ProcessClauseEntity(clause, batchCmd);
			}
		}

		/// <summary>
		/// Adds one ORDER BY term per call, with the direction placed after any collation. For
		/// example, Description descending yields "[mutatie].[description] COLLATE NOCASE desc".
		/// COLLATE NOCASE is set on the text-like columns and also on bedrag, btw, originalbtw and
		/// originalbedrag. In SQLite it folds only ASCII letters when comparing text.
		/// </summary>
		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			string direction = "";
			if (item.SortingOrder == Direction.Descending)
			{
				direction = " desc";
			}
			switch (item.Entity)
			{
				case ClauseEntity.ID:
					batchCmd.OrderFields.Add("[mutatie].id" + direction);
					break;
				case ClauseEntity.Rek:
					batchCmd.OrderFields.Add("[mutatie].[rek]" + direction);
					break;
				case ClauseEntity.TgrNr:
					batchCmd.OrderFields.Add("[mutatie].[tgr]" + direction);
					break;
				case ClauseEntity.BoekNr:
					batchCmd.OrderFields.Add("[mutatie].[boeknr]" + direction);
					break;
				case ClauseEntity.Bedrag:
					batchCmd.OrderFields.Add("[mutatie].[bedrag] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.Btw:
					batchCmd.OrderFields.Add("[mutatie].[btw] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.OriginalBtw:
					batchCmd.OrderFields.Add("[mutatie].[originalbtw] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.ParentID:
					batchCmd.OrderFields.Add("[mutatie].[parentid]" + direction);
					break;
				case ClauseEntity.Description:
					batchCmd.OrderFields.Add("[mutatie].[description] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.Datum:
					batchCmd.OrderFields.Add("[mutatie].[datum] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.AfschriftNr:
					batchCmd.OrderFields.Add("[mutatie].[afschriftnr]" + direction);
					break;
				case ClauseEntity.OriginalBedrag:
					batchCmd.OrderFields.Add("[mutatie].[originalbedrag] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.OriginalValuta:
					batchCmd.OrderFields.Add("[mutatie].[originalvaluta] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.Boekjaar:
					batchCmd.OrderFields.Add("[mutatie].[boekjaar]" + direction);
					break;
				case ClauseEntity.Periode:
					batchCmd.OrderFields.Add("[mutatie].[periode]" + direction);
					break;
				case ClauseEntity.Status:
					batchCmd.OrderFields.Add("[mutatie].[status] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.Deleted:
					batchCmd.OrderFields.Add("[mutatie].[deleted]" + direction);
					break;
				case ClauseEntity.Openingsbalans:
					batchCmd.OrderFields.Add("[mutatie].[openingsbalans]" + direction);
					break;
				case ClauseEntity.Guid:
					batchCmd.OrderFields.Add("[mutatie].[guid] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.BTWCode:
					batchCmd.OrderFields.Add("[mutatie].[btwcode]" + direction);
					break;
				case ClauseEntity.MutatieFiles:
					batchCmd.OrderFields.Add("[mutatie].[mutatiefiles] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.Extra:
					batchCmd.OrderFields.Add("[mutatie].[extra] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.RekType:
					batchCmd.OrderFields.Add("[mutatie].[rektype] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.TgrType:
					batchCmd.OrderFields.Add("[mutatie].[tgrtype] COLLATE NOCASE" + direction);
					break;
				case ClauseEntity.Created:
					batchCmd.OrderFields.Add("[mutatie].[created]" + direction);
					break;
				case ClauseEntity.Modified:
					batchCmd.OrderFields.Add("[mutatie].[modified]" + direction);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}

		/// <summary>
		/// Grouping terms carry no collation, unlike the sort terms, so groups follow whatever
		/// collation the column itself has. Created and Modified fall to the base here as well.
		/// </summary>
		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			switch (item.Entity)
			{
				case ClauseEntity.ID:
					batchCmd.GroupFields.Add("[mutatie].id");
					break;
				case ClauseEntity.Rek:
					batchCmd.GroupFields.Add("[mutatie].[rek]");
					break;
				case ClauseEntity.TgrNr:
					batchCmd.GroupFields.Add("[mutatie].[tgr]");
					break;
				case ClauseEntity.BoekNr:
					batchCmd.GroupFields.Add("[mutatie].[boeknr]");
					break;
				case ClauseEntity.Bedrag:
					batchCmd.GroupFields.Add("[mutatie].[bedrag]");
					break;
				case ClauseEntity.Btw:
					batchCmd.GroupFields.Add("[mutatie].[btw]");
					break;
				case ClauseEntity.OriginalBtw:
					batchCmd.GroupFields.Add("[mutatie].[originalbtw]");
					break;
				case ClauseEntity.ParentID:
					batchCmd.GroupFields.Add("[mutatie].[parentid]");
					break;
				case ClauseEntity.Description:
					batchCmd.GroupFields.Add("[mutatie].[description]");
					break;
				case ClauseEntity.Datum:
					batchCmd.GroupFields.Add("[mutatie].[datum]");
					break;
				case ClauseEntity.AfschriftNr:
					batchCmd.GroupFields.Add("[mutatie].[afschriftnr]");
					break;
				case ClauseEntity.OriginalBedrag:
					batchCmd.GroupFields.Add("[mutatie].[originalbedrag]");
					break;
				case ClauseEntity.OriginalValuta:
					batchCmd.GroupFields.Add("[mutatie].[originalvaluta]");
					break;
				case ClauseEntity.Boekjaar:
					batchCmd.GroupFields.Add("[mutatie].[boekjaar]");
					break;
				case ClauseEntity.Periode:
					batchCmd.GroupFields.Add("[mutatie].[periode]");
					break;
				case ClauseEntity.Status:
					batchCmd.GroupFields.Add("[mutatie].[status]");
					break;
				case ClauseEntity.Deleted:
					batchCmd.GroupFields.Add("[mutatie].[deleted]");
					break;
				case ClauseEntity.Openingsbalans:
					batchCmd.GroupFields.Add("[mutatie].[openingsbalans]");
					break;
				case ClauseEntity.Guid:
					batchCmd.GroupFields.Add("[mutatie].[guid]");
					break;
				case ClauseEntity.BTWCode:
					batchCmd.GroupFields.Add("[mutatie].[btwcode]");
					break;
				case ClauseEntity.MutatieFiles:
					batchCmd.GroupFields.Add("[mutatie].[mutatiefiles]");
					break;
				case ClauseEntity.Extra:
					batchCmd.GroupFields.Add("[mutatie].[extra]");
					break;
				case ClauseEntity.RekType:
					batchCmd.GroupFields.Add("[mutatie].[rektype]");
					break;
				case ClauseEntity.TgrType:
					batchCmd.GroupFields.Add("[mutatie].[tgrtype]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}
		}
	}

	/// <summary>
	/// Each method builds its SQL as text and runs it through Database. The integer values (years,
	/// ids, account numbers, codes) are placed into the SQL directly, and CheckFactNrUnique passes
	/// the invoice number as a parameter.
	/// </summary>
	public class MutatieTableSQLite:MutatieTableSQLiteBase
	{
		public MutatieTableSQLite(Administratie database) : base(database){}

		/// <summary>
		/// Lists each distinct (rek, boekjaar) pair whose rek code has no row in rekeningschema. A
		/// row with a NULL rek is not returned, because NULL NOT IN (...) evaluates to NULL rather
		/// than true.
		/// </summary>
		public override System.Collections.Generic.List<MutatieRekCheck> GetMissingRek()
		{

		    System.Collections.Generic.List<MutatieRekCheck> res = new System.Collections.Generic.List<MutatieRekCheck>();

		    DataSet ds = Database.ExecuteSql("SELECT DISTINCT [rek],[boekjaar] FROM [mutatie] WHERE [rek] NOT IN (SELECT [code] FROM [rekeningschema])");
		    if (ds != null && ds.Tables.Count > 0)
		    {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    MutatieRekCheck oItem = new MutatieRekCheck();
                    // rek holds an integer account code; it is converted with the invariant
                    // culture and wrapped in B36 for the result.
                    oItem.RekCode = new B36(System.Convert.ToInt64(row[0],System.Globalization.CultureInfo.InvariantCulture));
                    oItem.Boekjaar = System.Convert.ToInt32(row[1], System.Globalization.CultureInfo.InvariantCulture);
                    res.Add(oItem);
                }
		    }
		    return res;
		}

        /// <summary>
        /// The same check as GetMissingRek on the tgr column; the tgr code is carried in the
        /// RekCode field of the result.
        /// </summary>
        public override System.Collections.Generic.List<MutatieRekCheck> GetMissingTgr()
		{
             System.Collections.Generic.List<MutatieRekCheck> res = new System.Collections.Generic.List<MutatieRekCheck>();
		     DataSet ds = Database.ExecuteSql("SELECT DISTINCT [tgr],[boekjaar] FROM [mutatie] WHERE [tgr] NOT IN (SELECT [code] FROM [rekeningschema])");
		     if (ds != null && ds.Tables.Count > 0)
		     {
                 foreach (DataRow row in ds.Tables[0].Rows)
                 {
                     MutatieRekCheck oItem = new MutatieRekCheck();
                     oItem.RekCode = new B36(System.Convert.ToInt64(row[0],System.Globalization.CultureInfo.InvariantCulture));
                     oItem.Boekjaar = System.Convert.ToInt32(row[1], System.Globalization.CultureInfo.InvariantCulture);
                     res.Add(oItem);
                 }
		     }
		     return res;
		}

        /// <summary>
        /// Finds non-deleted entries whose rek and tgr are the same account, one result per
        /// distinct (rek, boekjaar, boeknr, datum) combination.
        /// </summary>
        public override System.Collections.Generic.List<MutatieRekCheck> GetDoubles()
		{
		    System.Collections.Generic.List<MutatieRekCheck> res = new System.Collections.Generic.List<MutatieRekCheck>();
		    DataSet ds = Database.ExecuteSql("SELECT DISTINCT [rek],[boekjaar],[boeknr],[datum] FROM [mutatie] WHERE [rek]=[tgr] AND [deleted] = 0");
		    if (ds != null && ds.Tables.Count > 0)
		    {
		        foreach (DataRow row in ds.Tables[0].Rows)
		        {
		            MutatieRekCheck oItem = new MutatieRekCheck();
		            oItem.RekCode = new B36(System.Convert.ToInt64(row[0],System.Globalization.CultureInfo.InvariantCulture ));
                    oItem.Boekjaar = System.Convert.ToInt32(row[1], System.Globalization.CultureInfo.InvariantCulture);
                    oItem.BoekNr = System.Convert.ToInt32(row[2], System.Globalization.CultureInfo.InvariantCulture);
                    object o_DatumValue = row[3];
                    // datum may be NULL. That case becomes a null Date instead of being cast,
                    // because casting DBNull to DateTime would throw. Non-null values must come
                    // back from the provider as DateTime for the cast to succeed.
                    oItem.Datum = (o_DatumValue != System.DBNull.Value ? new Date((DateTime)o_DatumValue) : (Date)null);
                    res.Add(oItem);
		        }
		    }
		    return res;
		}

		/// <summary>
		/// Moves every row whose parentid is oldParentId under newParentID in a single statement.
		/// Only direct children change; if there are none, nothing is updated.
		/// </summary>
		public override void MoveToParent(int oldParentId, int newParentID)
		{
			Database.ExecuteNonQuerySql("UPDATE [mutatie] SET parentid=" + newParentID.ToString() + " WHERE parentid=" + oldParentId.ToString() + ";");
		}

		/// <summary>
		/// Adds three derived columns to the map from the base class: type as its integer value,
		/// week from Misc.WeekNumber of Datum, and maand as the month 1–12 of Datum. Datum must be
		/// non-null here. Dictionary.Add throws if the base map already holds one of these keys.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(Mutatie actualItem, bool insert, bool keepCM)
		{
			Dictionary<string, string> valueDictionary = base.InsertUpdateValues(actualItem, insert, keepCM);
            valueDictionary.Add("[type]", ((int)actualItem.Type).ToString(CultureInfo.InvariantCulture));
            valueDictionary.Add("[week]", Misc.WeekNumber(actualItem.Datum.Value).ToString(CultureInfo.InvariantCulture));
            valueDictionary.Add("[maand]", actualItem.Datum.Value.Month.ToString(CultureInfo.InvariantCulture));
            return valueDictionary;
        }

        /// <summary>
        /// Sets status in batches of 50 ids, so 120 ids run with currentIndex 0, 50 and 100. Each
        /// batch sends two statements in one call: one for the listed rows and one for rows whose
        /// parentid is in the batch, which covers direct children only. An empty collection
        /// executes nothing.
        /// </summary>
        public override void SetStatus(IntCollection ids, MutatieStatus status)
        {
            if (ids.Count > 0)
            {
                int maxSet = 50;
                int currentIndex = 0;
                while (currentIndex < ids.Count)
                {
                    string strSql = "UPDATE [mutatie] SET [status]=" + ((int)status).ToString(CultureInfo.InvariantCulture) + " WHERE id IN (" + ids.ToString(currentIndex, maxSet) + ");";
                    strSql += "UPDATE [mutatie] SET [status]=" + ((int)status).ToString(CultureInfo.InvariantCulture) + " WHERE parentid IN (" + ids.ToString(currentIndex, maxSet) + ");";
                    Database.ExecuteNonQuerySql(strSql);
                    currentIndex += maxSet;
                }
            }
        }

        /// <summary>
        /// Returns each year in the boekjaar table that has a non-deleted row, once per year
        /// because of the GROUP BY.
        /// </summary>
        public override IntCollection SelectBoekjarenInBoekjaarTabel()
        {
            IntCollection myJaren = new IntCollection();
            DataSet ds = Database.ExecuteSql("SELECT [jaar] FROM [boekjaar] where deleted=0 GROUP BY [jaar]");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // The direct (int) cast unboxes the value, so the provider must return
                        // jaar as Int32 and not NULL. The other readers use Convert instead and
                        // accept any numeric type.
                        myJaren.Add((int)row["jaar"]);
                    }
                }
                ds.Dispose();
            }
            return myJaren;
        }

        /// <summary>
        /// Returns the years that occur on non-deleted entries. The NULL year group that GROUP BY
        /// can produce is skipped.
        /// </summary>
        public override IntCollection SelectBoekjaren()
        {
            IntCollection myJaren = new IntCollection();
            DataSet ds = Database.ExecuteSql("SELECT [boekjaar] FROM [mutatie] where deleted=0 GROUP BY [boekjaar]");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        if (row[0] != System.DBNull.Value)
                        {
                            myJaren.Add(System.Convert.ToInt32(row["boekjaar"], System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
                ds.Dispose();
            }
            return myJaren;
        }

        /// <summary>
        /// Removes every row of the year outright, including rows already flagged as deleted.
        /// </summary>
        public override void DeleteFullBoekjaar(int boekjaar)
        {
            Database.ExecuteNonQuerySql("DELETE FROM [mutatie] WHERE [boekjaar]=" + boekjaar.ToString() + ";");
        }

        /// <summary>
        /// Returns true when a non-deleted type 1 entry in the year already uses this number as
        /// boeknr. With debNrVal 0, the match is limited to entries where rektype or tgrtype is 2.
        /// Otherwise it is limited to entries whose rek equals debNrVal.
        /// </summary>
        public override bool CheckFactNrUnique(int Factuurnummer, int boekjaar, long debNrVal)
        {
            object o;
            List<System.Data.Common.DbParameter> prms = new List<System.Data.Common.DbParameter>();
            prms.Add(Database.CreateParameter("@boeknr", Factuurnummer));
            if (debNrVal == 0)
			{
                // The Factuurnummer argument is matched against boeknr in both queries, together
                // with year and account.
                o = Database.ExecuteScalarSql("SELECT COUNT(*) FROM [mutatie] WHERE [boekjaar]=" + boekjaar.ToString() + " AND [boeknr]=@boeknr AND [type]=1 AND [deleted]=0 and (rektype=2 or tgrtype=2);", prms, null);
			}
			else
			{
				o = Database.ExecuteScalarSql("SELECT COUNT(*) FROM [mutatie] WHERE [boekjaar]=" + boekjaar.ToString() + " AND [boeknr]=@boeknr AND [type]=1 AND [rek]=" + debNrVal.ToString() + " AND [deleted]=0;", prms, null);
			}			
            // COUNT(*) always yields one row, so o is normally a number; any count above zero
            // means the number is taken.
            if (o != null && System.Convert.ToInt32(o, System.Globalization.CultureInfo.InvariantCulture) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the highest boeknr under the same filters as CheckFactNrUnique, or 0 when no
        /// entry matches.
        /// </summary>
        public override int SelectMaxFactNr(int boekjaar, long debNrVal)
		{
			int nr = 0;
			object o;
			if (debNrVal == 0) 
			{
				o = Database.ExecuteScalarSql("SELECT MAX([boeknr]) FROM [mutatie] WHERE [boekjaar]=" + boekjaar.ToString() + " AND [type]=1 AND [deleted]=0 and (rektype=2 or tgrtype=2);");
			} 
			else 
			{
				o = Database.ExecuteScalarSql("SELECT MAX([boeknr]) FROM [mutatie] WHERE [boekjaar]=" + boekjaar.ToString() + " AND [type]=1 AND [rek]=" + debNrVal.ToString() + " AND [deleted]=0;");
			}		
			// MAX over no rows returns NULL; if the call passes that back as DBNull rather than
			// null, it is skipped as well and 0 is returned.
			if (o != null && o != System.DBNull.Value)
            {
                nr = System.Convert.ToInt32(o, System.Globalization.CultureInfo.InvariantCulture);
            }
            return nr;
		}


        /// <summary>
        /// Builds one script with one UPDATE per dictionary entry, where the key is the row id and
        /// the value is the new week. For example, {5:12, 9:13} yields two statements, sent to the
        /// database in a single call.
        /// </summary>
        protected override void ProcessWeeknumUpdates(System.Collections.Generic.Dictionary<int, int> updates)
        {
            StringBuilder strSql = new StringBuilder();
            foreach(System.Collections.Generic.KeyValuePair<int,int> kvp in updates)
            {
                strSql.Append("UPDATE [mutatie] SET [week]=" + kvp.Value.ToString() + " WHERE [id] =" + kvp.Key.ToString() + ";\r\n");
            }
            Database.ExecuteNonQuerySql( strSql.ToString());
        }
        /// <summary>
        /// The same per-id batching as the week updates, writing the month number into [maand].
        /// </summary>
        protected override void ProcessMaandnumUpdates(System.Collections.Generic.Dictionary<int, int> updates)
        {
            StringBuilder strSql = new StringBuilder();
            foreach (System.Collections.Generic.KeyValuePair<int, int> kvp in updates)
            {
                strSql.Append("UPDATE [mutatie] SET [maand]=" + kvp.Value.ToString() + " WHERE [id] =" + kvp.Key.ToString() + ";\r\n");
            }
            Database.ExecuteNonQuerySql(strSql.ToString());
        }

        /// <summary>
        /// Rebuilds btwcode, rektype and tgrtype from rekeningschema. With no codes, the three
        /// clears for all rows go first into the script. With codes, only rows whose rek or tgr is
        /// among them are cleared, and those clears run at once, before the script. Then only NULL
        /// values are refilled, so rows outside the cleared set keep their values.
        /// </summary>
        public override void ResetBTWCodes(B36Collection codes)
        {
            StringBuilder strSql = new StringBuilder();
            if (codes.Count == 0)
            {
                strSql.Append("update mutatie set btwcode = NULL;\r\n");
                strSql.Append("update mutatie set rektype = NULL;\r\n");
                strSql.Append("update mutatie set tgrtype = NULL;\r\n");
            }
            else
            {
                // The string from codes.Values is used as the body of the IN lists, so it must be
                // valid SQL list text.
                string sCodes = codes.Values.ToString();
                Database.ExecuteNonQuerySql("update mutatie set btwcode = NULL where rek in (" + sCodes + ");");
                Database.ExecuteNonQuerySql("update mutatie set btwcode = NULL where tgr in (" + sCodes + ");");
                Database.ExecuteNonQuerySql("update mutatie set rektype = NULL where rek in (" + sCodes + ");");
                Database.ExecuteNonQuerySql("update mutatie set rektype = NULL where tgr in (" + sCodes + ");");
                Database.ExecuteNonQuerySql("update mutatie set tgrtype = NULL where rek in (" + sCodes + ");");
                Database.ExecuteNonQuerySql("update mutatie set tgrtype = NULL where tgr in (" + sCodes + ");");
            }
            IntCollection listBTW = new IntCollection();
            DataSet ds = Database.ExecuteSql("select distinct btwcode from rekeningschema;");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        if (row[0] != System.DBNull.Value)
                        {
                            listBTW.Add(System.Convert.ToInt32(row[0], System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
                ds.Dispose();
            }
            // Each code fills only rows that are still NULL, trying rek before tgr, so the first
            // code in listBTW that matches either side wins. For example, if rek's account has
            // code 21 and tgr's has 6, the row gets whichever of the two comes first in the list.
            // Accounts of type 9 never supply a code.
            foreach (int btw in listBTW)
            {
                // Code 0 is not applied here because the closing statement sets 0 on every row
                // still left NULL.
                if (btw != 0)
                {
                    strSql.Append("update mutatie set btwcode=" + btw + " where rek in (select code from rekeningschema where btwcode=" + btw + " and [type]!=9) and btwcode is null;\r\n");
                    strSql.Append("update mutatie set btwcode=" + btw + " where tgr in (select code from rekeningschema where btwcode=" + btw + " and [type]!=9) and btwcode is null;\r\n");
                }
            }
            // After this statement no row has a NULL btwcode.
            strSql.Append("update mutatie set btwcode=0 where btwcode is null;\r\n");
            

            IntCollection listRt = new IntCollection();
            ds = Database.ExecuteSql("select distinct type from rekeningschema;");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        if (row[0] != System.DBNull.Value)
                        {
                            listRt.Add(System.Convert.ToInt32(row[0], System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
                ds.Dispose();
            }
            // rektype takes the type of the rek account and tgrtype the type of the tgr account,
            // each only where still NULL. Unlike btwcode, type 9 accounts are included here.
            foreach (int rt in listRt)
            {
                if (rt != 0)
                {
                    strSql.Append("update mutatie set rektype=" + rt + " where rek in (select code from rekeningschema where [type]=" + rt + ") and rektype is null;\r\n");
                    strSql.Append("update mutatie set tgrtype=" + rt + " where tgr in (select code from rekeningschema where [type]=" + rt + ") and tgrtype is null;\r\n");
                }
            }

            // Rows whose accounts have no nonzero type end with 0 instead of NULL.
            strSql.Append("update mutatie set rektype=0 where rektype is null;\r\n");
            strSql.Append("update mutatie set tgrtype=0 where tgrtype is null;\r\n");
            // The whole accumulated script runs in one call, so in the no-codes case the clears
            // run before the refills in the same call.
            Database.ExecuteNonQuerySql(strSql.ToString());
        }
	}

	/// <summary>
	/// Handles absolute amounts, type, month, week and sub-account matching, and passes every other
	/// entity to the base mapping.
	/// </summary>
	internal class MutatieQueryProcessorSQLite : MutatieQueryProcessorSQLiteBase
	{
		/// <summary>
		/// ABS sorts by size, ignoring sign: ascending, the amounts -30 and 20 come out as 20, then
		/// -30.
		/// </summary>
		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			string direction = "";
			if (item.SortingOrder == Direction.Descending)
			{
				direction = " DESC";
			}
			switch (item.Entity)
			{
				case ClauseEntity.AbsBedrag:
					batchCmd.OrderFields.Add("ABS([mutatie].[bedrag])" + direction);
					break;
				case ClauseEntity.AbsBtw:
					batchCmd.OrderFields.Add("ABS([mutatie].[btw])" + direction);
					break;
				case ClauseEntity.Type:
					batchCmd.OrderFields.Add("[mutatie].[type]" + direction);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}

		/// <summary>
		/// Grouping by ABS puts opposite amounts together; for example, 50 and -50 fall into one
		/// group.
		/// </summary>
		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			switch (item.Entity)
			{
				case ClauseEntity.AbsBedrag:
					batchCmd.GroupFields.Add("ABS([mutatie].[bedrag])");
					break;
				case ClauseEntity.AbsBtw:
					batchCmd.GroupFields.Add("ABS([mutatie].[btw])");
					break;
				case ClauseEntity.Type:
					batchCmd.GroupFields.Add("[mutatie].[type]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}
		}

		/// <summary>
		/// Month and Week filter the stored maand and week columns, not datum, so they depend on
		/// those columns having been written.
		/// </summary>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
				case ClauseEntity.AbsBedrag:
					// On the absolute value, an equality filter of 100 matches amounts of both 100
					// and -100.
					return new WhereClause("abs([mutatie].[bedrag])", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Rek:
					// A SubItemMatch filter on rek is matched through the sub-account link table, so
					// a listed account also selects entries booked on its sub-accounts. Other
					// match types fall through to the plain column comparison in the base.
					if (clause.MatchType == ClauseMatchType.SubItemMatch)
					{
						// The inner join keeps only entries whose rek appears as subrek in the
						// link table, so an account's own entries match only if it is linked to
						// itself. An entry linked to several listed accounts is returned once per
						// link. clause.Value is inserted as raw list text.
						batchCmd.Joins.Add("inner join rekeningkaart_subrekeningkaart [rsr] on mutatie.rek=rsr.subrek");
						return "rsr.rek in (" + clause.Value + ")";
					}
					break;
				case ClauseEntity.TgrNr:
					if (clause.MatchType == ClauseMatchType.SubItemMatch)
					{
						// This uses its own alias, rst, so the tgr join can sit next to the rek
						// join, with alias rsr, in one query.
						batchCmd.Joins.Add("inner join rekeningkaart_subrekeningkaart [rst] on mutatie.tgr=rst.subrek");
						return "rst.rek in (" + clause.Value + ")";
					}
					break;
				case ClauseEntity.Type:
					return new WhereClause("[mutatie].[type]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Month:
					return new WhereClause("[mutatie].[maand]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Week:
					return new WhereClause("[mutatie].[week]", clause.MatchType, clause.Value, false).ToString();
			}
			// Reached for the entities not returned above, including Rek and TgrNr with any match
			// type other than SubItemMatch.
			return base.ProcessClauseEntity(clause, batchCmd);
		}
	}
}
