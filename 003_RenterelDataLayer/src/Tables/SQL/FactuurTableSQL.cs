/*
 * Invoice table for SQL. It copies the debtor's code, name, VAT number and address id, plus totals
 * and currency, into the factuur row, and rebuilds a fresh DebCred from those columns on load.
 * UpdateStatus sends booking updates in batches, TruncateTable also empties the invoice lines, and
 * SelectMaxFactNr finds the highest number per year and type. FactuurQueryProcessorSQL maps sort,
 * group and filter entities onto these columns. It joins adres through adresid for address filters
 * and factuurregel for line filters.
 */
using System;
using System.Data;
using System.Text;
using MelriNor.Data;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQL
{
	public class FactuurTableSQL : FactuurTableSQLBase
	{
        public override void UpdateStatus(System.Collections.Generic.List<FactUpdate> data)
        {
            // An empty list sends no SQL.
            if (data.Count > 0)
            {
                StringBuilder builder = new StringBuilder();

                foreach (FactUpdate fd in data)
                {
                    // Each invoice gets its own UPDATE that sets doorgeboekt to 1 and stores its
                    // boekjaar.
                    builder.Append("UPDATE [factuur] SET [doorgeboekt]=1, [boekjaar]=" + fd.Boekjaar.ToString() + " WHERE [id]=" + fd.FacID.ToString() + ";\r\n");

                    // Once the batch passes 100000 characters it is sent and a new builder is
                    // started, which keeps each command text bounded. At about 75 characters per
                    // statement, a batch is sent after roughly 1330 updates.
                    if (builder.Length > 100000)
                    {
                        Database.ExecuteNonQuerySql(builder.ToString());
                        builder = new StringBuilder();
                    }
                }

                // Sends the remainder. Right after a flush the builder is empty, so no statement
                // is sent twice.
                if (builder.Length > 0)
                {
                    Database.ExecuteNonQuerySql(builder.ToString());
                }
            }
        }

        #region Protected stuff
        public override void TruncateTable()
        {
            // The base truncate runs first, then every invoice line is deleted, so no line is left
            // pointing to a removed invoice.
            base.TruncateTable();

            Database.ExecuteNonQuerySql("DELETE FROM [factuurregel];");
        }

        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
            // The base mapping fills the invoice fields. The debtor is then rebuilt from columns
            // stored on the factuur row itself, not read from the debcred table.
            Factuur result = (Factuur)base.GetEntity(dr,entity);

            result.Debiteur = new DebCred();

            object dbCode = dr["debcode"];
            // debcode is read as an Int64 and wrapped in a B36. DBNull leaves Code null.
            result.Debiteur.Code = (dbCode != DBNull.Value) ? new B36(Convert.ToInt64(dbCode, System.Globalization.CultureInfo.InvariantCulture)) : null;

            dbCode = dr["btwnummer"];
            result.Debiteur.BTWNummer = (dbCode != DBNull.Value) ? dbCode.ToString().Trim() : null;

            dbCode = dr["naam"];
            result.Debiteur.Naam = (dbCode != DBNull.Value) ? dbCode.ToString().Trim() : null;

            object naamId = dr["adresid"];
            // AdresFactuur is a new, empty Adres. Only AdresFactuurID carries data from the row,
            // and DBNull gives 0.
            result.Debiteur.AdresFactuur = new Adres();
            result.Debiteur.AdresFactuurID = (naamId != DBNull.Value) ? Convert.ToInt32(naamId, System.Globalization.CultureInfo.InvariantCulture) : 0;
            
            // totaal, totaalbtw and valuta are read only when the result set contains them, so
            // queries that leave these columns out still map.
            if (dr.Table.Columns.Contains("totaal"))
            {
                dbCode = dr["totaal"];
                // The unboxing cast requires the provider to return System.Decimal. Any other
                // numeric type throws InvalidCastException.
                result.DBTotaal = (dbCode != DBNull.Value) ? new Money((System.Decimal)dbCode) : null;
            }

            if (dr.Table.Columns.Contains("totaalbtw"))
            {
                dbCode = dr["totaalbtw"];
                result.DBBtw = (dbCode != DBNull.Value) ? new Money((System.Decimal)dbCode) : null;
            }

            if (dr.Table.Columns.Contains("valuta"))
            {
                dbCode = dr["valuta"];
                result.Valuta = (dbCode != DBNull.Value) ? new Valuta(dbCode.ToString()) : null;
            }
            
            return result;
		}

        protected override System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(Factuur actualItem, bool insert, bool keepCM)
        {
            // Adds the copied columns to the base dictionary. If the base already holds one of
            // these keys, Add throws ArgumentException.
            System.Collections.Generic.Dictionary<string, string> result = base.InsertUpdateValues(actualItem, insert, keepCM);

            // Values are SQL literal text: a missing total becomes the keyword null, and text
            // values are escaped.
            result.Add("totaal", (actualItem.Totaal == null) ? "null" : MelriNor.Conversions.DecimalToString(actualItem.Totaal.Value));
            result.Add("totaalbtw", (actualItem.TotaalBtw == null) ? "null" : MelriNor.Conversions.DecimalToString(actualItem.TotaalBtw.Value));
            result.Add("valuta", (actualItem.Valuta == null) ? "null" : Database.EscapeString(actualItem.Valuta.Code3));

            if (actualItem.Debiteur != null)
            {
                // A null debtor code is stored as 0, and a null name or VAT number is stored as an
                // empty string.
                result.Add("debcode", (actualItem.Debiteur.Code != null) ? actualItem.Debiteur.Code.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "0");
                result.Add("naam", Database.EscapeString((actualItem.Debiteur.Naam != null) ? actualItem.Debiteur.Naam : ""));
                result.Add("adresid", actualItem.Debiteur.AdresFactuurID.ToString(System.Globalization.CultureInfo.InvariantCulture));
                result.Add("btwnummer", Database.EscapeString((actualItem.Debiteur.BTWNummer != null) ? actualItem.Debiteur.BTWNummer : ""));

            }
            else
            {
                // Without a debtor, debcode gets 0 and naam and btwnummer get empty strings.
                result.Add("debcode", "0");
                result.Add("naam", Database.EscapeString(""));
                result.Add("adresid", "0");
                result.Add("btwnummer", Database.EscapeString(""));
            }

            return result;
        }

        public override int SelectMaxFactNr(int boekjaar, long debNrVal, int type)
        {
            int result=0;

            object value;

            // A debNrVal of 0 means the maximum covers all debtors. Otherwise it is taken per
            // debtor too. Invoices flagged deleted are ignored in both cases.
            if (debNrVal == 0)
            {
                value = Database.ExecuteScalarSql("SELECT MAX([nummer]) FROM [factuur] WHERE [boekjaar]=" + boekjaar.ToString() + " AND [type]=" + type.ToString() + " AND [deleted]=0;");
            }
            else
            {
                value = Database.ExecuteScalarSql("SELECT MAX([nummer]) FROM [factuur] WHERE [boekjaar]=" + boekjaar.ToString() + " AND [debcode]=" + debNrVal.ToString() + " AND [type]=" + type.ToString() + " AND [deleted]=0;");
            }

            // With no matching invoice, MAX returns DBNull and the method returns 0.
            if (value != null && value != DBNull.Value)
            {
                result = Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            
            return result;
        }

        #endregion

        public FactuurTableSQL(Administratie database)
            : base(database)
        {
        }
	}

    /// <summary>
    /// Maps invoice sort, group and filter entities onto factuur columns or joined tables. Anything
    /// it does not handle goes to FactuurQueryProcessorSQLBase.
    /// </summary>
    internal class FactuurQueryProcessorSQL : FactuurQueryProcessorSQLBase
    {
        #region Protected stuff

        /// <summary>
        /// Naam, DebCode and Totaal sort on the factuur row's own copied columns, so no join is
        /// needed.
        /// </summary>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            string dir = "";

            if (item.SortingOrder == Direction.Descending)
            {
                dir = " DESC";
            }

            switch (item.Entity)
            {
                case ClauseEntity.Naam:
                    {
                        batchCmd.OrderFields.Add("[factuur].[naam]" + dir);
                    }
                    break;
                case ClauseEntity.DebCode:
                    {
                        batchCmd.OrderFields.Add("[factuur].[debcode]" + dir);
                    } 
                    break;
                case ClauseEntity.Totaal:
                    {
                        batchCmd.OrderFields.Add("[factuur].[totaal]" + dir);
                    }
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Grouping uses the same three columns as sorting, without a direction.
        /// </summary>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.Naam:
                    {
                        batchCmd.GroupFields.Add("[factuur].[naam]");
                    }
                    break;
                case ClauseEntity.DebCode:
                    {
                        batchCmd.GroupFields.Add("[factuur].[debcode]");
                    }
                    break;
                case ClauseEntity.Totaal:
                    {
                        batchCmd.GroupFields.Add("[factuur].[totaal]");
                    }
                    break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }


        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            WhereClause whereclause;

            switch (clause.Entity)
            {
                // for debiteurs
                case ClauseEntity.AdresVestigingNaam1:
                    // deleted=0 sits in the ON condition of a left join, so invoices whose address
                    // is missing or deleted still appear, with NULL address columns.
                    batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");

                    whereclause = new WhereClause("[adres].[naam1]", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.AdresVestigingNaam2:
                    batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");

                    whereclause = new WhereClause("[adres].[naam2]", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.AdresVestigingAdres:
                    batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");

                    whereclause = new WhereClause("[adres].[adres]", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.AdresVestigingPostcode:
                    batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");

                    whereclause = new WhereClause("[adres].[postcode]", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.AdresVestigingPlaats:
                    batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");

                    whereclause = new WhereClause("[adres].[plaats]", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.AdresVestigingStaat:
                    batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");

                    whereclause = new WhereClause("[adres].[staat]", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.AdresVestigingLand:
                    batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");

                    whereclause = new WhereClause("[adres].[land]", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.Tel:
                    batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");

                    whereclause = new WhereClause("[adres].[tel]", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.Fax:
                    batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");

                    whereclause = new WhereClause("[adres].[fax]", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.Mail:
                    batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");

                    whereclause = new WhereClause("[adres].[mail]", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.DebCode:
                    // debcode and aantal pass false as the last WhereClause argument, while every
                    // text column passes true.
                    whereclause = new WhereClause("[factuur].[debcode]", clause.MatchType,clause.Value, false);
                    break;
                case ClauseEntity.Naam:
                    whereclause = new WhereClause("[factuur].[naam]", clause.MatchType,clause.Value, true);
                    break;
                case ClauseEntity.BTWNummer:
                    whereclause = new WhereClause("[factuur].[btwnummer]", clause.MatchType, clause.Value, true);
                    break;

                //factuurregels
                case ClauseEntity.Aantal:
                    // The join produces one row per invoice line of each invoice, so an invoice
                    // can match once for each of its lines.
                    batchCmd.Joins.Add("LEFT JOIN [factuurregel] ON [factuurregel].[factuurid]=[factuur].[id]");

                    whereclause = new WhereClause("[factuurregel].[aantal]", clause.MatchType, clause.Value, false);
                    break;
                case ClauseEntity.ArtikelNummer:
                    batchCmd.Joins.Add("LEFT JOIN [factuurregel] ON [factuurregel].[factuurid]=[factuur].[id]");

                    whereclause = new WhereClause("[factuurregel].[artikelnummer]", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.Omschrijving:
                    batchCmd.Joins.Add("LEFT JOIN [factuurregel] ON [factuurregel].[factuurid]=[factuur].[id]");

                    whereclause = new WhereClause("[factuurregel].[omschrijving]", clause.MatchType, clause.Value, true);
                    break;

                default:
                    // Unhandled entities return the base processor's fragment directly.
                    return base.ProcessClauseEntity(clause, batchCmd);
            }

            return whereclause.ToString();
        }
        #endregion
    }
}
