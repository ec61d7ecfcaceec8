/*
 * Provides the business-layer access to article records on top of the article table, with an
 * in-memory article cache, a separate cache for popup lists, parsing of display strings into
 * article fields, and bulk jobs. The bulk jobs are copying between administrations, formula-driven
 * bulk edits, a change of base currency, and applying purchase invoices to prices and stock. Reads
 * by number check Cache first and fill it on a miss. PreUpdate, OnArtikelChanged and ClearCache
 * evict entries so later reads go back to the table. BulkEdit and Search set ItemToParse before
 * each formula is evaluated, and GetValue reads field values from it.
 */
using System;
using System.Collections.Generic;
using MelriNor;
using MelriNor.Data;
using CommonTypes.Entities;
using Renterel.DataLayer.Tables;
using CommonTypes.Clauses;
using CommonTypes.Data;
using Renterel.BusinessLayer.Report;
using System.Globalization;
using Action = CommonTypes.Data.Action;

namespace Renterel.BusinessLayer.RenterelObjects
{
    public class Artikel : ArtikelBase
	{
        /// <summary>
        /// Holds articles loaded through LoadAll and Select(string); changed or updated articles
        /// are removed so a stale copy is not returned.
        /// </summary>
        protected ArtikelCollection Cache = new ArtikelCollection();

        #region public methods and properties
        public Artikel(Administratie blRoot, ArtikelTable table) : base(blRoot, table) { }

		/// <summary>
		/// The sort mode is applied after base initialisation, so the table sorts by the
		/// "artikelsort" setting from the start.
		/// </summary>
		public override void Init()
		{
			base.Init();
			SetArtikelSortmode();
		}

		/// <summary>
		/// Returns false when SystemRecordsOnly holds; otherwise returns true as soon as one
		/// non-deleted record with a nonzero ID exists, fetching at most one ID.
		/// </summary>
		public override bool CanImport()
		{
            if (SystemRecordsOnly())
                return false;

		    Query query = new Query();
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.NotEqual));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            
            if (_SelectID(query, 1).Count > 0)
				return true;
            
            return false;
		}

		public void SetArtikelSortmode()
		{
			DLTable.SortMode = Administratie.BusinessLayer.Master.Settings.ToSortMode("artikelsort");
		}

        /// <summary>
        /// The account codes passed in are not used; any schema change clears both caches because
        /// cached articles hold OmzetKaart objects resolved from the schema.
        /// </summary>
        internal void AfterRekSchemaUpdate(StringCollection rekCodes)
        {
            ClearCache();
        }

        /// <summary>
        /// Resolves the revenue account object from its number before base handling, so selected
        /// articles carry both.
        /// </summary>
        internal override void PostSelect(CommonTypes.Entities.Artikel item)
        {
            if(item.OmzetKaartNr != null)
                item.OmzetKaart = Administratie.Rekeningschema.Select(item.OmzetKaartNr);
            
            base.PostSelect(item);
        }

		/// <summary>
		/// Maps one named display field onto the item; unknown names are ignored. Empty input is
		/// treated per field: an empty sales price becomes null, an empty purchase price becomes
		/// zero Money, and an empty discount becomes zero. Stock, minimum stock and order quantity
		/// are parsed with no empty check.
		/// </summary>
		public void FromDisplayString(CommonTypes.Entities.Artikel item, string entityName, string value)
		{
			switch (entityName)
			{
				case "nummer":
					item.Nummer = value;
					break;
				case "omschrijving":
					item.Omschrijving = value;
					break;
				case "verkoopprijs":
					if (value.Length > 0)
						item.VerkoopPrijs = Administratie.StringToMoney(value, Administratie.ArtikelValuta);
					else
						item.VerkoopPrijs = null;
					break;
				case "korting":
					if (value.Length > 0)
						item.Korting = Conversions.StringToDecimal(value, Administratie.BusinessLayer.DataFormat.DecimalSeparator);
					else
						item.Korting = new CommonTypes.Entities.Decimal(decimal.Zero);
					break;
				case "eenheid":
					item.Eenheid = value;
					break;
				case "omzetkaartnr":
					// Whitespace-only input clears the number, and the account object is then
					// looked up even when the number is null.
					if (value.Trim().Length == 0)
						item.OmzetKaartNr = null;
					else
						item.OmzetKaartNr = new B36(value);
					item.OmzetKaart = Administratie.Rekeningschema.Select(item.OmzetKaartNr);
					break;
				case "btwinclusief":
					item.BTWInclusief = Conversions.StringToBool(value);
					break;
				case "voorraad":
					item.Voorraad = Conversions.StringToDecimal(value, Administratie.BusinessLayer.DataFormat.DecimalSeparator);
					break;
				case "inkoopprijs":
					if (value.Length > 0)
						item.InkoopPrijs = Administratie.StringToMoney(value, Administratie.ArtikelValuta);
					else
						item.InkoopPrijs = new Money(decimal.Zero);
					break;
				case "minvoorraad":
					item.MinVoorraad = Conversions.StringToDecimal(value, Administratie.BusinessLayer.DataFormat.DecimalSeparator);
					break;
				case "bestelaantal":
					item.BestelAantal = Conversions.StringToDecimal(value, Administratie.BusinessLayer.DataFormat.DecimalSeparator);
					break;
				case "leverancier":
					item.Leverancier = value;
					break;
				case "zoekcode":
					item.ZoekCode = value;
					break;
				case "extra1":
					item.Extra1 = value;
					break;
				case "extra2":
					item.Extra2 = value;
					break;
				case "extra3":
					item.Extra3 = value;
					break;
				case "extra4":
					item.Extra4 = value;
					break;
				case "extra5":
					item.Extra5 = value;
					break;
				case "extra6":
					item.Extra6 = value;
					break;
				case "extra7":
					item.Extra7 = value;
					break;
				case "extra8":
					item.Extra8 = value;
					break;
				case "extra9":
					item.Extra9 = value;
					break;
				case "extra10":
					item.Extra10 = value;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Defaults the ordering to article number.
		/// </summary>
		public ArtikelCollection LoadAll()
        {
            List<OrderBy> obs = new List<OrderBy>();
            obs.Add(new OrderBy(ClauseEntity.ArtikelNummer));
            return LoadAll(obs);
		}

		/// <summary>
		/// Skips the record with ID 0 and deleted rows; a null ordering list falls back to article
		/// number. Every result is added to Cache.
		/// </summary>
		public ArtikelCollection LoadAll(List<OrderBy> obs)
		{
			Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.NotEqual));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

            if (obs == null)
            {
                obs = new List<OrderBy>();
                obs.Add(new OrderBy(ClauseEntity.ArtikelNummer));
            }

            q.OrderBy.AddRange(obs);

			ArtikelCollection items = Select(q);
            AddToCache(items);

			return items;
		}

		/// <summary>
		/// A null number gives null. A cache hit is returned as is, without PostSelect. A miss
		/// queries the table, caches all rows found, runs PostSelect on them and returns the first
		/// row or null.
		/// </summary>
		public CommonTypes.Entities.Artikel Select(string nummer)
		{
            if (nummer == null)
                return null;

            CommonTypes.Entities.Artikel art = Cache.BinaryFind(nummer);
            if (art != null)
            {
                return art;
            }

            ArtikelCollection items = DLTable.Select(new StringCollection(nummer));
            AddToCache(items);

			PostSelect(items);
			return (items.Count > 0) ? items[0] : null;
		}

		/// <summary>
		/// Stock is changed directly in the table and the row is then read back, so the update
		/// handling runs on the stored values and not on a caller's copy.
		/// </summary>
		public void UpdateVoorraad(string artikelnummer, CommonTypes.Entities.Decimal opFactuur)
		{
			DLTable.UpdateVoorraad(artikelnummer, opFactuur);

			ArtikelCollection items = DLTable.Select(new StringCollection(artikelnummer));
			PostUpdate(items, Action.Update);
		}

		/// <summary>
		/// Each removal is followed by a fresh search for the same ID until none is left.
		/// </summary>
		internal void RemoveFromCache(IntCollection ids)
		{
			foreach (int id in ids)
			{
                int i = Cache.FindIndex(id);
				while (i >= 0) // ids such here can occur more than once so loop through the whole collection until there is nothing left
				{
					Cache.RemoveAt(i);
                    i = Cache.FindIndex(id);
				}
			}
		}

        /// <summary>
        /// Removes one entry found by number and also drops the whole popup cache.
        /// </summary>
        private void RemoveFromCache(string artikelNummer)
        {
            int i = Cache.BinaryFindIndex(artikelNummer);
            if (i >= 0)
            {
                Cache.RemoveAt(i);
            }
            if (ArtsForPopupCache != null)
                ArtsForPopupCache.Clear();
        }

		/// <summary>
		/// Looks for another non-deleted record with the same number; the ID clause excludes the
		/// item itself. For a new item with ID 0, any other stored record with that number counts.
		/// </summary>
		public override bool IsDuplicate(CommonTypes.Entities.Artikel item)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ArtikelNummer, item.Nummer, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, item.ID, ClauseMatchType.NotEqual));

			if (_SelectID(q, 1).Count > 0)
				return true;
			return false;
        }
        #endregion

        /// <summary>
        /// Fills derived fields before saving. An empty search code becomes the number in invariant
        /// upper case, and prices with no currency code get the article currency.
        /// </summary>
        internal override void PreUpdate(CommonTypes.Entities.Artikel item, Action action)
		{
			if ((item.ZoekCode == null) || (item.ZoekCode.Length == 0))
				item.ZoekCode = item.Nummer.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

			if (item.VerkoopPrijs != null)
			{
				if ((item.VerkoopPrijs.Code == null) || (item.VerkoopPrijs.Code.Length == 0))
					item.VerkoopPrijs.Code = Administratie.ArtikelValuta;
			}

			if (item.InkoopPrijs != null)
			{
				if ((item.InkoopPrijs.Code == null) || (item.InkoopPrijs.Code.Length == 0))
					item.InkoopPrijs.Code = Administratie.ArtikelValuta;
			}
            
            // Pads with zeros to 32 characters so text ordering follows numeric ordering: "42"
            // becomes 30 zeros followed by "42", which sorts before "100" padded the same way.
            item.SortNumeriek = item.Nummer.Trim().PadLeft(32, '0');

            // The cached copy is evicted before the write. On update it is found by ID; on insert
            // it is found by number, because the new item's ID is not yet meaningful.
            int i = -1;
            if (action == Action.Update || item.Nummer == null)
                i = Cache.FindIndex(item.ID);
            else
                i = Cache.BinaryFindIndex(ArtikelCollection.BFD_Nummer, item.Nummer);

            if(i >= 0)
                Cache.RemoveAt(i);

			base.PreUpdate(item, action);
		}

		public void Import(ArtikelCollection items, bool keepCM)
		{
			Insert(items, keepCM);
		}

		/// <summary>
		/// Truncation bypasses per-record change handling, so both caches are cleared explicitly.
		/// </summary>
		public void DeleteTable()
		{
			DLTable.TruncateTable();
            ClearCache();
		}

		/// <summary>
		/// Copies every non-deleted article from source to destination. An empty source leaves the
		/// destination untouched and returns true. Otherwise the destination is truncated first and
		/// articles are imported in batches of 100, keeping their fields. A cancel returns false
		/// and leaves the destination holding only the batches already imported.
		/// </summary>
		public bool ImportExport(Administratie source, Administratie destination, string msg)
		{
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Artikelen " + msg + "...");
			ArtikelCollection allSource = source.Artikelen.LoadAll();
			// The source cache is cleared before IDs are zeroed below, so it never holds these
			// modified objects.
			source.Artikelen.ClearCache();
			if (allSource.Count > 0)
			{
				destination.Artikelen.DeleteTable();
				ArtikelCollection items = new ArtikelCollection();
				int aantalVerwerkt = 0;
				foreach (CommonTypes.Entities.Artikel artikel in allSource)
				{
					if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
						return false;

					// The source objects themselves are changed and passed on; their IDs are reset
					// before they are inserted into the destination.
					artikel.ID = 0;
					items.Add(artikel);

					if (items.Count >= 100)
					{
						destination.Artikelen.Import(items, true);
						items = new ArtikelCollection();
					}

					Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Artikelen " + (++aantalVerwerkt).ToString(CultureInfo.InvariantCulture) + "/" + allSource.Count.ToString(CultureInfo.InvariantCulture));
				}
				if (items.Count > 0)
				{
					destination.Artikelen.Import(items, true);
					items = new ArtikelCollection();
				}
				Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Artikelen " + aantalVerwerkt.ToString(CultureInfo.InvariantCulture) + "/" + allSource.Count.ToString(CultureInfo.InvariantCulture));
			}
			return true;
		}

		/// <summary>
		/// Applies field formulas to every non-deleted article matching the clauses. Formulas run
		/// in dictionary order against the item as it is being changed, so a later formula that
		/// reads a field already set sees the new value. Nothing is done when data is empty.
		/// </summary>
		public void BulkEdit(Dictionary<string, string> data, ClauseCollection clauses)
		{
			if (data.Count == 0)
				return;

			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.Clauses.InnerClauses.Add(clauses);

			ArtikelCollection result = Select(q);
			ConditionParser2 parser = new ConditionParser2();
			foreach (CommonTypes.Entities.Artikel item in result)
			{
				ItemToParse = item;
				foreach (KeyValuePair<string, string> pair in data)
				{
					SetValue(item, pair.Key, parser.ParseFormula(pair.Value, new ConditionParser2.GetValue(GetValue)), Administratie.ArtikelValuta);
				}
			}

			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Artikel records bijwerken...");
			int aantalWerkdVerwerkt = 0;
			ArtikelCollection items = new ArtikelCollection();
			foreach(CommonTypes.Entities.Artikel art in result)
			{
				items.Add(art);
                ++aantalWerkdVerwerkt;

				// The batch is flushed when it exceeds 50, so full batches hold 51 articles; the
				// remainder is written after the loop.
				if (items.Count > 50)
				{
					Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Artikelen " + aantalWerkdVerwerkt.ToString(CultureInfo.InvariantCulture) + "/" + result.Count.ToString(CultureInfo.InvariantCulture));
					Update(items);
					items = new ArtikelCollection();
				}
			}
			if (items.Count > 0)
				Update(items);

			Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Artikelen " + aantalWerkdVerwerkt.ToString(CultureInfo.InvariantCulture) + "/" + result.Count.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Callback for the parser. A key such as "name:modifier" reads the named field from
		/// ItemToParse and applies the text after the first colon as a modifier; anything after a
		/// second colon is ignored. Returns null when no item is set.
		/// </summary>
		protected object GetValue(string key)
		{
			if (ItemToParse != null)
			{
				string[] parts = key.Split(":".ToCharArray());
				object data = ItemToParse[parts[0]];
				if (parts.Length > 1)
					data = ConditionParser2.ParseModifiers(data, parts[1], Administratie.BusinessLayer.DataFormat);
				return data;
			}
			return null;
		}

		public StringCollection GetDoubleCodes()
		{
			return DLTable.GetDoubleCodes();
		}

		public int Count()
		{
			return DLTable.Count();
		}

		/// <summary>
		/// An empty currency or the current currency does nothing. The setting, the currency
		/// property, the reload event and the refresh all happen whether or not prices are
		/// recalculated.
		/// </summary>
		public void SetBasisvaluta(string newValuta, bool calculate)
		{
			if (newValuta.Length > 0)
			{
				string currentValuta = Administratie.ArtikelValuta;
				if (newValuta == currentValuta)
					return;

				if (calculate)
				{
					Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Artikel valuta bijwerken... ");
					// Loads up to 99999 records with a nonzero ID; deleted rows are not excluded
					// here.
					Query query = new Query();
                    query.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.NotEqual));
                    ArtikelCollection list = _Select(query, 99999);
					ArtikelCollection withBasisPrice = new ArtikelCollection();
					foreach (CommonTypes.Entities.Artikel item in list)
					{
						// Only articles with a sales price are converted and written. The purchase
						// price is converted only when it was in the old base currency; prices in
						// other currencies stay as they are.
						if (item.VerkoopPrijs != null)
						{
							item.VerkoopPrijs = Administratie.ConvertValuta(item.VerkoopPrijs, newValuta);
							if (item.InkoopPrijs.Code == currentValuta)
								item.InkoopPrijs = Administratie.ConvertValuta(item.InkoopPrijs, newValuta);
							withBasisPrice.Add(item);
						}
					}
					Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Artikelen schrijven...");
					ArtikelCollection toStore = new ArtikelCollection();
					int aantalVerwerkt = 0;
					foreach (CommonTypes.Entities.Artikel item in withBasisPrice)
					{
						toStore.Add(item);
						++aantalVerwerkt;
						// Flushes once the batch exceeds 25, so writes go in groups of 26.
						if (toStore.Count > 25)
						{
							Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Artikelen " + aantalVerwerkt.ToString(CultureInfo.InvariantCulture) + "/" + withBasisPrice.Count.ToString(CultureInfo.InvariantCulture));
							_Update(toStore, false);
							toStore.Clear();
						}
					}
					if (toStore.Count > 0)
						_Update(toStore, false);
					Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Artikelen " + aantalVerwerkt.ToString(CultureInfo.InvariantCulture) + "/" + withBasisPrice.Count.ToString(CultureInfo.InvariantCulture));
				}
				Administratie.Settings.SetSetting("valutaart", newValuta);
				Administratie.ArtikelValuta = newValuta;
				Administratie.SendReloadEvent();
				Administratie.Refresh();
			}
		}

		/// <summary>
		/// Selects the deleted record with this ID and restores it; the ID check skips the record
		/// with ID 0.
		/// </summary>
		public void Undelete(int id)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, id));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 1));
            foreach (CommonTypes.Entities.Artikel item in Select(q))
			{
				if (item.ID > 0)
					_Undelete(item.ID);
			}
		}

		public override ArtikelCollection Select(Query q)
		{
			return base.Select(q);
		}

		public override ArtikelCollection Select(Query q, int count)
		{
			return base.Select(q, count);
		}

		/// <summary>
		/// Rewrites every loaded article one by one through Update, then clears the caches that the
		/// load and updates touched.
		/// </summary>
		public void RefreshDb()
		{
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Artikelen verversen");
			foreach (CommonTypes.Entities.Artikel art in LoadAll())
			{
				Update(art);
			}
			ClearCache();
		}

		/// <summary>
		/// Empty input returns an empty collection with no clauses at all. Otherwise an ID-not-0
		/// clause is combined with an OR of contains-matches on number, description, supplier and
		/// Extra8.
		/// </summary>
		public ClauseCollection CreateRestoreFilter(string filterInput)
		{
			ClauseCollection clauses = new ClauseCollection();
			clauses.ClauseType = ClauseCombinationType.And;
			ClauseCollection fields = new ClauseCollection();
			if (filterInput.Length == 0)
				return fields;
			else
				fields.ClauseType = ClauseCombinationType.Or;
			fields.InnerClause.Add(new Clause(ClauseEntity.ArtikelNummer, filterInput, ClauseMatchType.Contains));
			fields.InnerClause.Add(new Clause(ClauseEntity.Omschrijving, filterInput, ClauseMatchType.Contains));
			fields.InnerClause.Add(new Clause(ClauseEntity.Leverancier, filterInput, ClauseMatchType.Contains));
			fields.InnerClause.Add(new Clause(ClauseEntity.Extra8, filterInput, ClauseMatchType.Contains));
            clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.NotEqual));
			clauses.InnerClauses.Add(fields);
			return clauses;
		}

		/// <summary>
		/// Evaluates the condition against each non-deleted article and collects matching IDs
		/// without duplicates; ItemToParse is reset afterwards.
		/// </summary>
		public IntCollection Search(string formula)
		{
			ArtikelCollection items = LoadAll();
			UniqueIntCollection result = new UniqueIntCollection();
			ConditionParser2 parser = new ConditionParser2();
			foreach (CommonTypes.Entities.Artikel item in items)
			{
				ItemToParse = item;
				if (parser.ParseCondition(formula, new ConditionParser2.GetValue(GetValue)))
				{
					result.Add(item.ID);
				}
			}
			ItemToParse = null;
			return result;
		}

		/// <summary>
		/// Only purchase invoices with lines are handled, and only article lines. For each line the
		/// article is updated: the line price becomes the purchase price, the per-unit price
		/// becomes the sales price, and the quantity is added to stock.
		/// </summary>
		public void VerwerkInkoopFactuur(int factuurId)
		{
			CommonTypes.Entities.Factuur factuur = Administratie.Facturen.Select(factuurId);
			if ((factuur != null) && (factuur.Type == CommonTypes.FactuurType.Inkoop) && (factuur.Regels.Count > 0))
			{
				foreach (CommonTypes.Entities.FactuurRegel factuurRegel in factuur.Regels)
				{
                    if (factuurRegel.Type == (int)CommonTypes.FactuurRegelType.Artikel)
                    {
                        CommonTypes.Entities.Artikel artikel = Select(factuurRegel.ArtikelNummer);
                        if (artikel != null)
                        {
							CommonTypes.Entities.BTWGroep groep = null;
							if(artikel.OmzetKaart != null && artikel.OmzetKaart.BTWGroep != null)
								groep = Administratie.BTWGroep.BTWGroepen.FindCode(artikel.OmzetKaart.BTWGroep.Code.ToString());
							// With no VAT group found the factor is 1, so prices are copied
							// unchanged between inclusive and exclusive forms.
							decimal percentage = 0;
							if (groep != null)
								percentage = groep.Percentage.Value;

							// A null or zero price keeps the existing one. Prices are converted to
							// the article's own VAT mode: at 21 percent, an inclusive price of 121
							// for an exclusive article becomes 121 / 1.21 = 100, and an exclusive
							// 100 for an inclusive article becomes 121.
							if (factuurRegel.Prijs != null && factuurRegel.Prijs > 0)
							{
								if (factuurRegel.PrijsIncBTW)
								{
									if (artikel.BTWInclusief)
										artikel.InkoopPrijs = factuurRegel.Prijs;
									else
										artikel.InkoopPrijs = new Money(factuurRegel.Prijs / ((percentage / 100) + 1));
								}
								else
								{
									if (artikel.BTWInclusief)
										artikel.InkoopPrijs = new Money(factuurRegel.Prijs.Value * ((percentage / 100) + 1));
									else
										artikel.InkoopPrijs = factuurRegel.Prijs;
								}
							}

							if (factuurRegel.PrijsPer != null && factuurRegel.PrijsPer > 0)
							{
								if (factuurRegel.PrijsIncBTW)
								{
									if (artikel.BTWInclusief)
										artikel.VerkoopPrijs = new Money(factuurRegel.PrijsPer);
									else
										artikel.VerkoopPrijs = new Money(factuurRegel.PrijsPer / ((percentage / 100) + 1));
								}
								else
								{
									if (artikel.BTWInclusief)
										artikel.VerkoopPrijs = new Money(factuurRegel.PrijsPer.Value * ((percentage / 100) + 1));
									else
										artikel.VerkoopPrijs = new Money(factuurRegel.PrijsPer);
								}
							}

							if (factuurRegel.Aantal != 0)
								artikel.Voorraad += factuurRegel.Aantal;
                            // Each article is written once per invoice line, so an article on
                            // several lines is updated repeatedly.
                            Update(artikel);
                        }
                    }
				}
			}
		}
        #region Cache

        /// <summary>
        /// Looks up by ID; any exception during the search counts as a miss.
        /// </summary>
        protected override CommonTypes.Entities.Artikel FindInCache(int id)
        {
            try
            {
                if (Cache != null)
                    return (CommonTypes.Entities.Artikel)Cache.BinaryFind(id);
            }
            catch (Exception)
            { }

            return null;
        }

        /// <summary>
        /// Skips null items and IDs already present, and inserts in ID order so the binary search
        /// by ID keeps working.
        /// </summary>
        internal override void AddToCache(CommonTypes.Entities.Artikel item)
        {
            if (item != null && Cache.BinaryFind(item.ID) == null)
                Cache.OrderedInsert(item, BaseEntityCollection.CTD_ID);
        }

        public void ClearCache()
        {
            if (Cache != null)
                Cache.Clear();
            if (ArtsForPopupCache != null)
                ArtsForPopupCache.Clear();
        }

        /// <summary>
        /// The popup list is dropped wholesale on any change, while the main cache loses only the
        /// changed IDs.
        /// </summary>
        protected override void OnArtikelChanged(Action action, ArtikelCollection items)
        {
            if (ArtsForPopupCache != null)
                ArtsForPopupCache.Clear();

            RemoveFromCache(items.IDs);

            base.OnArtikelChanged(action, items);
        }
        #endregion

        /// <summary>
        /// Creates the popup cache on first use and reloads it from the table whenever it is empty,
        /// so a clear elsewhere causes a fresh read on the next call.
        /// </summary>
        public ArtikelCollection SelectForPopup()
        {
            if (ArtsForPopupCache == null)
                ArtsForPopupCache = new ProtectedArtikelCollection();

            if (ArtsForPopupCache.Count == 0)
                ArtsForPopupCache.Add(DLTable.SelectForPopup());

            return (ArtikelCollection)ArtsForPopupCache.CreateCollection();
        }
        /// <summary>
        /// Filled only by SelectForPopup and emptied by ClearCache, OnArtikelChanged and the
        /// remove-by-number method.
        /// </summary>
        protected ProtectedArtikelCollection ArtsForPopupCache;

        public ArtikelCollection CheckOntbrekendeRekKaart()
        {
            return DLTable.GetMissingRekNrs();
        }

        public ArtikelCollection CheckOntbrekendeBTWGroep()
        {
            return DLTable.GetMissingBTWCodes();
        }

        /// <summary>
        /// Set by BulkEdit and Search before each formula and read by GetValue; overlapping calls
        /// on one instance would overwrite it.
        /// </summary>
        protected CommonTypes.Entities.Artikel ItemToParse;
    }
}
