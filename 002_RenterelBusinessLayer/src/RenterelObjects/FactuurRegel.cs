/*
 * Business logic for invoice lines: querying lines per invoice, filling linked article and revenue
 * account objects after a load, turning display strings into field values, and normalizing fields
 * before an insert or update. Lines are tied to an invoice through FactuurID, which the
 * InsertFactuur overloads set before inserting. PreUpdate runs on insert and update and
 * recalculates the stored totals from the line's computed properties, so callers only need to set
 * prices, quantities and percentages. Currency handling is kept separate in SetValuta, and VAT
 * percentages are refreshed from the VAT group in FixBTWPercentage.
 */
namespace Renterel.BusinessLayer.RenterelObjects
{
    using System;
    using System.Xml;

    using TTypes = CommonTypes;

    using Renterel.DataLayer.Tables;

    using TractieTypesClauses = CommonTypes.Clauses;
    using TractieTypesData = CommonTypes.Data;
    using TractieTypesEntities = CommonTypes.Entities;

    using MelriNor;
    using MelriNor.Data;

    using ActionType = CommonTypes.Data.Action;

    public class FactuurRegel : FactuurRegelBase
    {

        /// <summary>
        /// Import is refused when SystemRecordsOnly reports true; otherwise it is allowed only if a
        /// query for a line whose ID is not 0 finds at least one row.
        /// </summary>
        public override bool CanImport()
        {
            if (this.SystemRecordsOnly())
            {
                return false;
            }
            else
            {
                TractieTypesClauses.Query q = new TractieTypesClauses.Query();
                q.Clauses.InnerClause.Add(
                new TractieTypesClauses.Clause
                (
                    TractieTypesClauses.ClauseEntity.ID,
                    0,
                    TractieTypesClauses.ClauseMatchType.NotEqual
                )
                );
                if (this.Select(q, 1).Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The deletedBy argument is not used; every delete goes through Purge.
        /// </summary>
        public override TractieTypesData.DeleteResult Delete(int id, TractieTypesData.DeletedBy deletedBy)
        {
            return this.Purge(id);
        }

        /// <summary>
        /// Linked objects are looked up only when their key is set, so a line without an article
        /// number or revenue account keeps those objects unset; the lookups run before the base
        /// PostSelect.
        /// </summary>
        internal override void PostSelect(TractieTypesEntities.FactuurRegel item)
        {
            if (item.ArtikelNummer != null)
            {
                item.Artikel = this.Administratie.Artikelen.Select(item.ArtikelNummer);
            }
            if ((item.OmzetKaartNr != null))
            {
                item.OmzetKaart = this.Administratie.Rekeningschema.Select(item.OmzetKaartNr);
            }

            base.PostSelect(item);
        }

        /// <summary>
        /// The VAT percentage and both totals start at zero, so a new line has defined amounts
        /// before PreUpdate calculates them.
        /// </summary>
        public override TractieTypesEntities.FactuurRegel CreateEmptyItem()
        {
            TractieTypesEntities.FactuurRegel item = base.CreateEmptyItem();

            item.BTWPercentage = (TTypes.Entities.Decimal)0;
            item.BTWTotaal = new TractieTypesEntities.Money(0);
            item.RegelTotaal = new TractieTypesEntities.Money(0);

            return item;
        }

		/// <summary>
		/// Returns the lines of one invoice, sorted by Regelnr so the order matches the
		/// line numbering.
		/// </summary>
		public TractieTypesEntities.FactuurRegelCollection SelectForFactuur(int factuurId)
		{
			TractieTypesClauses.Query q = new TractieTypesClauses.Query();
			q.Clauses.InnerClause.Add(
				new TractieTypesClauses.Clause
				(
					TractieTypesClauses.ClauseEntity.FactuurID,
					factuurId,
					TractieTypesClauses.ClauseMatchType.Equals
				)
			);


			// Rank ascending is the sort key.
			q.OrderBy.Add(
				new TractieTypesClauses.OrderBy(
				TractieTypesClauses.ClauseEntity.Rank,
				TractieTypesClauses.Direction.Ascending));

			return this.Select(q);
		}

		/// <summary>
		/// Returns only lines numbered 1 for the invoices in factuurIDs. Lines are deleted physically, so no purged flag is tested.
		/// </summary>
		public TractieTypesEntities.FactuurRegelCollection SelectFirstLines(IntCollection factuurIDs)
		{
			TractieTypesClauses.Query q = new TractieTypesClauses.Query();
			// Both clauses go into the same inner clause list, so a line must match an invoice in
			// the list and have rank 1.
			q.Clauses.InnerClause.Add(
				new TractieTypesClauses.Clause
				(
					TractieTypesClauses.ClauseEntity.FactuurID,
					factuurIDs,
					TractieTypesClauses.ClauseMatchType.ListMatch
				)
			);
			q.Clauses.InnerClause.Add(
				new TractieTypesClauses.Clause
				(
					TractieTypesClauses.ClauseEntity.Rank,
					1,
					TractieTypesClauses.ClauseMatchType.Equals
				)
			);

			q.OrderBy.Add(
				new TractieTypesClauses.OrderBy(
				TractieTypesClauses.ClauseEntity.Rank,
				TractieTypesClauses.Direction.Ascending));
			return this.Select(q);
		}

        /// <summary>
        /// Delegates wholly to the data layer table's CleanupRegels.
        /// </summary>
        internal void Cleanup()
        {
            this.DLTable.CleanupRegels();
        }

        /// <summary>
        /// Every line in the collection gets the given invoice ID before a single _Insert call for
        /// the whole collection.
        /// </summary>
        internal void InsertFactuur(TractieTypesEntities.FactuurRegelCollection items, int factuurID)
        {
            foreach (TractieTypesEntities.FactuurRegel r in items)
            {
                r.FactuurID = factuurID;
            }
            this._Insert(items, false);
        }

        internal void DeleteFactuur(int factuurId)
        {
            this.DLTable.DeleteLinkAndItem(factuurId);
        }

        /// <summary>
        /// Single-line form of the insert above; it returns the insert result instead of discarding
        /// it.
        /// </summary>
        public TractieTypesData.TransactionResult InsertFactuur(TractieTypesEntities.FactuurRegel item, int factuurID)
        {
            item.FactuurID = factuurID;
            return _Insert(item, false);
        }

        /// <summary>
        /// Names must match the lowercase case labels exactly; an unknown name without a slash
        /// changes nothing. Decimals are parsed with the decimal separator of the business layer's
        /// data format, so with "," as separator "12,5" becomes 12.5.
        /// </summary>
        public void FromDisplayString(TractieTypesEntities.FactuurRegel item, string entityName, string value)
        {

            switch (entityName)
            {
                case "aantal":
                    {
                        // Only this case trims, so a quantity of only spaces becomes 0 rather than
                        // being parsed.
                        if (value.Trim().Length > 0)
                        {
                            item.Aantal = (TTypes.Entities.Decimal)
                                Conversions.StringToDecimal(
                                    value,
                                    this.Administratie.BusinessLayer.DataFormat.DecimalSeparator);
                        }
                        else
                        {
                            item.Aantal = (TTypes.Entities.Decimal)0;
                        }
                    }
                    break;

                case "artikelnummer":
                    {
                        item.ArtikelNummer = value;
                        // The article is looked up again at once so the line's linked object
                        // matches the new number.
                        item.Artikel = this.Administratie.Artikelen.Select(item.ArtikelNummer);
                    }
                    break;
                case "omzetkaartnr":
                    {
                        // An empty or invalid base-36 value leaves the existing account number and
                        // account unchanged.
                        if (value.Length > 0)
                        {
                            if (TTypes.Entities.B36.IsValid(value))
                            {
                                item.OmzetKaartNr = new TTypes.Entities.B36(value);
                                item.OmzetKaart = this.Administratie.Rekeningschema.Select(item.OmzetKaartNr);
                            }
                        }
                    }
                    break;
                case "omschrijving":
                    {
                        item.Omschrijving = value;
                    }
                    break;
                case "prijs":
                    {
                        // An empty price leaves the current price unchanged.
                        if (value.Length > 0)
                        {
                            item.Prijs = this.Administratie.StringToMoney(value, this.Administratie.FactuurValuta);
                        }
                    }
                    break;
                case "prijsper":
                    {
                        if (value.Length > 0)
                        {

                            // The price unit is parsed as money in the invoice currency and then
                            // cast to a decimal.
                            item.PrijsPer = (TTypes.Entities.Decimal)this.Administratie.StringToMoney(value, this.Administratie.FactuurValuta);
                        }
                    }
                    break;
                case "kortingspercentage":
                    {
                        if (value.Length > 0)
                        {
                            item.KortingPercentage = (TTypes.Entities.Decimal)
                                Conversions.StringToDecimal(
                                    value,
                                    this.Administratie.BusinessLayer.DataFormat.DecimalSeparator);
                        }
                        else
                        {
                            // An empty discount clears the discount to null, while an empty VAT
                            // percentage below becomes 0.
                            item.KortingPercentage = null;
                        }
                    }
                    break;
                case "btwinclusief":
                    {
                        item.PrijsIncBTW = Conversions.StringToBool(value);
                    }
                    break;

                case "percentage":
                    {
                        if (value.Length > 0)
                        {
                            item.BTWPercentage = (TTypes.Entities.Decimal)
                                Conversions.StringToDecimal(
                                    value,
                                    this.Administratie.BusinessLayer.DataFormat.DecimalSeparator);
                        }
                        else
                        {
                            item.BTWPercentage = new TTypes.Entities.Decimal((decimal)0);
                        }
                    }
                    break;
            }

            // Names such as "x/y/z" are split at the first slash: "x" selects an XML document
            // field of the line and "y/z" is the path created in it with the value. A slash name
            // matches no case label above, so only this part acts on it.
            if (entityName.Contains("/"))
            {
                int i = entityName.IndexOf("/", System.StringComparison.OrdinalIgnoreCase);
                string pro = entityName.Substring(0, i);
                string p2 = entityName.Substring(i + 1);

                MelriNor.Xml.Document doc = (MelriNor.Xml.Document)(object)item[pro];
                if (doc != null)
                {
                    doc.Root.CreatePath(p2, value);
                }
            }
        }

        /// <summary>
        /// Returns "" for a null item, always "" for "aantal", and "" when the field is null;
        /// entity values are formatted with the data format and other values with ToString.
        /// </summary>
        public string GetDefaultValue(TractieTypesEntities.FactuurRegel item, string entityName)
        {
            string result = "";
            if (item == null)
            {
                return result;
            }

            //get the default content

            if (entityName == "aantal")
            {
                return "";
            }

            object o = item[entityName];
            if (o is TTypes.Entities.BaseEntity)
            {
                return ((TTypes.Entities.BaseEntity)o).ToString(this.Administratie.BusinessLayer.DataFormat);
            }
            else if (o != null)
            {
                return o.ToString();
            }

            return result;
        }

        internal override void PreUpdate(TractieTypesEntities.FactuurRegel item, ActionType action)
        {
            // Deletes and other actions skip the normalization and go straight to the base
            // PreUpdate.
            if (action == ActionType.Insert || action == ActionType.Update)
            {
                if (item.Type == 1)//section item
                {
                    item.ArtikelNummer = "";
                }
                else if (item.Type == 2)//comment item
                {
                    // Every amount field is reset, so only the text of such a line carries
                    // meaning.
                    item.ArtikelNummer = "";
                    item.OmzetKaartNr = null;
                    item.Prijs = new TTypes.Entities.Money(0);
                    item.Aantal = (TTypes.Entities.Decimal)0;
                    item.KortingPercentage = (TTypes.Entities.Decimal)0;
                    item.BTWPercentage = (TTypes.Entities.Decimal)0;
                    item.PrijsIncBTW = false;
                }//default: regular item: nothing to do

                // Totals are taken from the computed properties that include discount and VAT, for
                // example a line whose computed total incl. discount and VAT is 121 stores 121 in
                // RegelTotaal. Type 2 lines are left out here, so their stored totals are not
                // recalculated.
                if (item.Type != 2)
                {
                    item.RegelTotaal = item.RegelTotaalInclKortingInclBtw;
                    item.BTWTotaal = item.RegelBtw;
                }
            }

            base.PreUpdate(item, action);
        }

        public void FixBTWPercentage(TractieTypesEntities.FactuurRegel r)
        {
            // A null VAT code or a code with no matching group leaves the percentage unchanged.
            if (r.BTWCode != null)
            {
                TractieTypesEntities.BTWGroep g = this.Administratie.BTWGroep.Select(r.BTWCode);
                if (g != null)
                {
                    r.BTWPercentage = g.Percentage;
                }
            }
        }

        public void SetValuta(TractieTypesEntities.FactuurRegel r,
            TractieTypesEntities.Valuta valuta, bool calculate)
        {
            // With a null currency nothing is converted; otherwise the VAT total, price and line
            // total are converted to the three-letter code, with calculate passed through.
            if (valuta != null)
            {
                this.Administratie.ConvertValuta(r.BTWTotaal, valuta.Code3, calculate);
                this.Administratie.ConvertValuta(r.Prijs, valuta.Code3, calculate);
                this.Administratie.ConvertValuta(r.RegelTotaal, valuta.Code3, calculate);
            }
        }

		/// <summary>
		/// Invoice lines are never reported as duplicates.
		/// </summary>
		public override bool IsDuplicate(TractieTypesEntities.FactuurRegel item)
		{
			return false;
		}

        #region Constructors
        public FactuurRegel(Administratie blRoot, FactuurRegelTable table)
            : base(blRoot, table)
        { }
        #endregion
    }
}
