/*
 * Manages debtor (type 1) and creditor (type 2) records that share one table, on top of
 * DebCredBase and a data-layer table. Reads are built from Clause queries that skip deleted rows,
 * and each loaded record gets its three addresses attached in PostSelect. Writes pass through the
 * PreUpdate and PostUpdate hooks. Addresses are stored before the record so their IDs can be
 * copied into it. After an insert or update, a ledger card in the account scheme is created or
 * renamed for codes at or above the "omslagnr" setting. Delete and undelete take addresses and
 * ledger cards along, and two caches, an ID-ordered Cache and a popup list, are filled by loads
 * and emptied by change events or ClearCache.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;

using MelriNor.Xml;
using CommonTypes.Data;
using MelriNor.Data;


using Renterel.DataLayer.Tables;

using Renterel.BusinessLayer.Report;

using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using c = MelriNor.Conversions;


namespace Renterel.BusinessLayer.RenterelObjects
{
	/// <summary>
	/// Summary description for DebCred.
	/// </summary>
	public class DebCred : DebCredBase
	{
		/// <summary>
		/// Root ledger card IDs under which new debtor and creditor cards are placed. They are
		/// looked up in PostUpdate on insert and kept for later inserts; 0 means not found yet, so
		/// the lookup runs again on the next insert.
		/// </summary>
		protected int DebHoofdKaartID;
		protected int CredHoofdKaartID;

		/// <summary>
		/// Record that SearchCodes is evaluating at the moment; GetConditionValue reads it from
		/// inside ParseCondition callbacks, so the two must run in sequence, and it is set back to
		/// null after the loop.
		/// </summary>
		protected CommonTypes.Entities.DebCred dcToParse;
        /// <summary>
        /// Kept sorted by ID through OrderedInsert so that BinaryFind and BinaryFindIndex work;
        /// filled by LoadAll through AddToCache and pruned per item by OnDebCredChanged.
        /// </summary>
        public CommonTypes.Entities.DebCredCollection Cache = new CommonTypes.Entities.DebCredCollection();
		/// <summary>
		/// Created and filled lazily by SelectForPopup and cleared as a whole on any change or by
		/// ClearCache.
		/// </summary>
		protected CommonTypes.Entities.ProtectedDebCredCollection DebCredsForPopupCache;

		/// <summary>
		/// Both checks are evaluated, each with its own query, before the result is combined;
		/// importing is only allowed when both CanImportDeb and CanImportCred say so.
		/// </summary>
		public override bool CanImport()
		{
			bool canImportDeb = CanImportDeb();
			bool canImportCred = CanImportCred();

			if(canImportDeb && canImportCred)
				return true;

			return false;
		}

		public bool CanImportDeb()
		{
			// When the inherited SystemRecordsOnly check holds, the answer is false without
			// querying the table.
			if(SystemRecordsOnly()) return false;

			return this.CanImportType(1);
		}

		public bool CanImportCred()
		{
			if(SystemRecordsOnly()) return false;

			return this.CanImportType(2);
		}

		/// <summary>
		/// Looks for at most one ID of a non-deleted record with ID above 0 and the given type, and
		/// returns true when such a record exists.
		/// </summary>
		protected bool CanImportType(int type)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, type, ClauseMatchType.Equals));

			return (_SelectID(q, 1).Count > 0);
		}

		/// <summary>
		/// Reparents in the data layer, then calls the inherited PostUpdate overload with the
		/// Update action.
		/// </summary>
		public void SetItemParent(int itemId, int newParentId)
		{
			this.DLTable.SetItemParent(itemId, newParentId);
			PostUpdate(CommonTypes.Data.Action.Update);
		}

		/// <summary>
		/// PreUpdate calls this on delete, passing the deleted record's own ID and its parent ID.
		/// </summary>
		protected void MoveToParent(int oldParentId, int newParentID)
		{
			this.DLTable.MoveToParent(oldParentId, newParentID);
			PostUpdate(CommonTypes.Data.Action.Update);
		}

		/// <summary>
		/// With removeKaart, the ledger card carrying the same code is deleted first. This happens
		/// only when the card's type matches the record's type (1 with Debiteur, 2 with Creditor)
		/// and RekeningkaartInUse reports it unused. In both branches the record itself is then
		/// removed through the inherited Delete(id, deletedBy).
		/// </summary>
		public DeleteResult Delete(int id, bool removeKaart, CommonTypes.Data.DeletedBy deletedBy)
		{
			if(removeKaart)
			{
				CommonTypes.Entities.DebCred dc = this._Select(id);

				if(dc != null && dc.Code != null)
				{
					CommonTypes.Entities.Rekeningkaart rekening = Administratie.Rekeningschema.Select(dc.Code);
					if(rekening != null &&
						((dc.Type == 1 && rekening.Type == RekeningkaartType.Debiteur) ||
						(dc.Type == 2 && rekening.Type == RekeningkaartType.Crediteur)) &&
						!Administratie.Rekeningschema.RekeningkaartInUse(dc.Code))
					{
						Administratie.Rekeningschema.Delete(dc.Code, deletedBy);
					}
				}
				return Delete(id, deletedBy);
			}
			else
			{
				return Delete(id, deletedBy);
			}			
		}
		
		/// <summary>
		/// Type 0 makes LoadAllQuery leave out the type clause, so debtors and creditors are both
		/// returned, with no ordering and no search filter.
		/// </summary>
		public CommonTypes.Entities.DebCredCollection LoadAll()
		{
			return LoadAll(0, null, null);
		}

		public CommonTypes.Entities.DebCredCollection LoadDebiteur(List<OrderBy> obs, string searchText)
		{
			return LoadAll(1, obs, searchText);
		}

		public CommonTypes.Entities.DebCredCollection LoadCrediteur(List<OrderBy> obs, string searchText)
		{
			return LoadAll(2, obs, searchText);
		}

		public CommonTypes.Entities.HierarchicalBaseEntityCollection LoadDebiteurID(List<OrderBy> obs, string searchText)
		{
			return LoadAllID(1, obs, searchText);
		}

		public CommonTypes.Entities.HierarchicalBaseEntityCollection LoadCrediteurID(List<OrderBy> obs, string searchText)
		{
			return LoadAllID(2, obs, searchText);
		}

		/// <summary>
		/// Always requires ID above 0 and Deleted equal to 0. The type clause is added only for a
		/// type above 0, and the search group only for non-null text; an empty string adds an empty
		/// group from CreateFilter. Order clauses are appended in the order given.
		/// </summary>
		protected Query LoadAllQuery(int type, List<OrderBy> obs, string searchText)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

			if(type > 0)
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, type, ClauseMatchType.Equals));

			if(searchText != null)
				q.Clauses.InnerClauses.Add(CreateFilter(searchText));

			if(obs != null)
			{
				foreach(OrderBy ob in obs)
				{
					q.OrderBy.Add(ob);	
				}
			}
			return q;
		}

		/// <summary>
		/// Loads full entities and adds each to Cache, so a later FindInCache can serve them
		/// without a query.
		/// </summary>
		protected CommonTypes.Entities.DebCredCollection LoadAll(int type, List<OrderBy> obs, string searchText)
		{
			Query q = LoadAllQuery(type, obs, searchText);

			CommonTypes.Entities.DebCredCollection items = Select(q);
			AddToCache(items);
            return items;
		}
        /// <summary>
        /// Same query as LoadAll but returns IDs only, through SelectID; nothing is cached.
        /// </summary>
        protected CommonTypes.Entities.HierarchicalBaseEntityCollection LoadAllID(int type, List<OrderBy> obs, string searchText)
        {
            Query q = LoadAllQuery(type, obs, searchText);
            return SelectID(q);
        }

		/// <summary>
		/// Create a filter on the naam, zoekcode, code, btwnummer and extra fields
		/// </summary>
		/// <param name="filterInput">the filter input</param>
		/// <returns>the ClauseCollection</returns>
		public ClauseCollection CreateFilter(string filterInput)
		{
			// An empty input returns an empty group with its default combination type. Otherwise
			// the group is combined with OR: text fields match on Contains, while Code is compared
			// for equality after converting the input to B36. For example, input "ab" matches a
			// name containing "ab" or a code equal to B36("ab").Value.
			ClauseCollection ccFilter = new ClauseCollection();

			if (filterInput.Length == 0)
				return ccFilter;

            ccFilter.ClauseType = ClauseCombinationType.Or;

			ccFilter.InnerClause.Add(new Clause(ClauseEntity.Naam			,filterInput, ClauseMatchType.Contains));
			ccFilter.InnerClause.Add(new Clause(ClauseEntity.ZoekCode		,filterInput, ClauseMatchType.Contains));
			ccFilter.InnerClause.Add(new Clause(ClauseEntity.Code			,(new B36(filterInput)).Value, ClauseMatchType.Equals));
			ccFilter.InnerClause.Add(new Clause(ClauseEntity.BTWNummer		,filterInput, ClauseMatchType.Contains));
			ccFilter.InnerClause.Add(new Clause(ClauseEntity.Extra1			,filterInput, ClauseMatchType.Contains));
			ccFilter.InnerClause.Add(new Clause(ClauseEntity.Extra2			,filterInput, ClauseMatchType.Contains));
			ccFilter.InnerClause.Add(new Clause(ClauseEntity.Extra3			,filterInput, ClauseMatchType.Contains));
			ccFilter.InnerClause.Add(new Clause(ClauseEntity.Extra4			,filterInput, ClauseMatchType.Contains));
			ccFilter.InnerClause.Add(new Clause(ClauseEntity.Extra5			,filterInput, ClauseMatchType.Contains));

			return ccFilter;
		}

		/// <summary>
		/// A null code returns null without a query. Only non-deleted type 1 records are searched,
		/// at most one is fetched, and null is returned when none matches.
		/// </summary>
		public CommonTypes.Entities.DebCred SelectDebiteur(B36 code)
		{
			if(code == null) return null;

			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code, code.Value, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, 1, ClauseMatchType.Equals));

			DebCredCollection coll = this.Select(q, 1);
			if (coll.Count == 0) return null;

			return coll[0];
		}

 
		/// <summary>
		/// Fetches all addresses named by the collection's AdresIDs in one call, then hands each
		/// item its invoice, shipping and branch address by looking up its stored IDs in that set.
		/// </summary>
		internal override void PostSelect(CommonTypes.Entities.DebCredCollection items)
		{
			AdresCollection adressen = Administratie.Adres._Select(items.AdresIDs);

			foreach(CommonTypes.Entities.DebCred item in items)
			{
				item.AdresFactuur  = adressen.Find(item.AdresFactuurID);
				item.AdresVerzend  = adressen.Find(item.AdresVerzendID);
				item.AdresVestiging= adressen.Find(item.AdresVestigingID);
			}
		}

		/// <summary>
		/// Single-record form: each of the three addresses is fetched with its own select by stored
		/// ID.
		/// </summary>
		internal override void PostSelect(CommonTypes.Entities.DebCred item)
		{
			item.AdresFactuur  = Administratie.Adres._Select(item.AdresFactuurID);
			item.AdresVerzend  = Administratie.Adres._Select(item.AdresVerzendID);
			item.AdresVestiging= Administratie.Adres._Select(item.AdresVestigingID);
		}

		/// <summary>
		/// Maps an import column name to a field. Address prefixes are matched ignoring case and
		/// stripped, so "AdresFactuur.x" sets field "x" on the invoice address, which is created
		/// empty first if missing.
		/// </summary>
		public void FromDisplayString(CommonTypes.Entities.DebCred item, string entityName, string value)
		{
			if (entityName.StartsWith("adresvestiging.", StringComparison.OrdinalIgnoreCase))
			{
				if (item.AdresVestiging == null) item.AdresVestiging = Administratie.Adres.CreateEmptyItem();
				Administratie.Adres.FromDisplayString(item.AdresVestiging, entityName.Substring("adresvestiging.".Length), value);
				return;
			}
			else if (entityName.StartsWith("adresfactuur.", StringComparison.OrdinalIgnoreCase))
			{
				if (item.AdresFactuur == null) item.AdresFactuur = Administratie.Adres.CreateEmptyItem();
				Administratie.Adres.FromDisplayString(item.AdresFactuur, entityName.Substring("adresfactuur.".Length), value);
				return;
			}
			else if (entityName.StartsWith("adresverzend.", StringComparison.OrdinalIgnoreCase))
			{
				if (item.AdresVerzend == null) item.AdresVerzend = Administratie.Adres.CreateEmptyItem();
				Administratie.Adres.FromDisplayString(item.AdresVerzend, entityName.Substring("adresverzend.".Length), value);
				return;
			}
			else if (entityName.StartsWith("memo", StringComparison.OrdinalIgnoreCase))
			{
				if (item.Memo == null) item.Memo = new Document("<" + "memo/>");
				int n = entityName.IndexOf(("/"), StringComparison.OrdinalIgnoreCase);
				if(n > 0)
				{
					string nodeName = entityName.Substring(n + 1);
					item.Memo.Root.SetText(nodeName, value);
				}
				return;
			}

			// Unlike the prefix checks above, this switch is case-sensitive, and unknown names are
			// ignored. A code is only taken when non-empty and valid for B36. The discount is
			// parsed with the administration's decimal separator, and the subtype is cast from an
			// integer.
			switch(entityName)
			{
				case "code"					: if(value.Length > 0 && B36.IsValid(value)) item.Code = new B36(value); break;
				case "naam"					: item.Naam				= value;	break;
				case "btwnummer"			: item.BTWNummer		= value;	break;
				case "zoekcode"				: item.ZoekCode			= value;	break;
				case "extra1"				: item.Extra1			= value;	break;
				case "extra2"				: item.Extra2			= value;	break;
				case "extra3"				: item.Extra3			= value;	break;
				case "extra4"				: item.Extra4			= value;	break;
				case "extra5"				: item.Extra5			= value;	break;
				case "extra6"				: item.Extra6			= value;	break;
				case "extra7"				: item.Extra7			= value;	break;
				case "extra8"				: item.Extra8			= value;	break;
				case "extra9"				: item.Extra9			= value;	break;
				case "extra10"				: item.Extra10			= value;	break;
				case "rekeningnr"			: item.RekeningNr		= value;	break;
				case "kortingspercentage"	: item.KortingPercentage= new CommonTypes.Entities.Decimal(c.StringToDecimal(value, Administratie.BusinessLayer.DataFormat.DecimalSeparator)); break;
				case "subtype": item.SubType = (RekeningkaartSubtype)c.StringToInt(value); break;
			}
		}

		/// <summary>
		/// Returns 0 when the record may be inserted, and also at once when it has no code. For
		/// debtors it returns -1 if any non-deleted record already uses the code, and -2 if the
		/// code is at or above the "omslagnr" setting and an existing ledger card with that code is
		/// not a debtor card. For creditors it returns -3 and -4 in the same way.
		/// </summary>
		public int PreInsertCheck(CommonTypes.Entities.DebCred dc)
		{
			B36 startCode = new B36(Administratie.Settings.GetSetting("omslagnr"));

			if (dc.Code != null)
			{
				if (dc.Type == 1)
				{
					// check if debiteurnummer already exists
					Query qDebiteurExists = new Query();

					// A one-clause OR group, which in effect is plain equality on the code.
					ClauseCollection ccDebiteurExists = new ClauseCollection();
					ccDebiteurExists.ClauseType = ClauseCombinationType.Or;
					ccDebiteurExists.InnerClause.Add(new Clause(ClauseEntity.Code, dc.Code.Value, ClauseMatchType.Equals));
					
					qDebiteurExists.Clauses.InnerClauses.Add(ccDebiteurExists);

					qDebiteurExists.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

					// There is no type clause, so a creditor with the same code also blocks a new
					// debtor.
					if (_Select(qDebiteurExists, 1).Count > 0)
						return -1;

					// if in Sys_DebCredKaarten
					if (dc.Code.Value >= startCode.Value)
					{
						// check if in Sys_Rekeningen
						CommonTypes.Entities.Rekeningkaart r = this.Administratie.Rekeningschema.Select(dc.Code);
						if ((r != null) && (r.Type != RekeningkaartType.Debiteur))
							return -2;
					}

				}

				if (dc.Code != null && dc.Type == 2)
				{
					// check if crediteurnummer already exists
					Query qCrediteurExists = new Query();

					ClauseCollection ccCrediteurExists = new ClauseCollection();
					ccCrediteurExists.ClauseType = ClauseCombinationType.Or;
					ccCrediteurExists.InnerClause.Add(new Clause(ClauseEntity.Code, dc.Code.Value, ClauseMatchType.Equals));
					
					qCrediteurExists.Clauses.InnerClauses.Add(ccCrediteurExists);

					qCrediteurExists.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

					if (_Select(qCrediteurExists, 1).Count > 0)
						return -3;


					// if in Sys_DebCredKaarten
					if (dc.Code.Value >= startCode.Value)
					{
						// check if in Sys_Rekeningen
						CommonTypes.Entities.Rekeningkaart r = this.Administratie.Rekeningschema.Select(dc.Code);
						if ((r != null) && (r.Type != RekeningkaartType.Crediteur))
							return -4;
					}
				}
			}
			
			return 0;
		}

		/// <summary>
		/// Collects every non-empty address, inserts them all in one call, and then copies each
		/// address's ID into the matching ID field. This lets the whole record collection go in one
		/// _Insert. Null or empty addresses are skipped and their ID fields are left as they were.
		/// </summary>
		public void Import(CommonTypes.Entities.DebCredCollection items, bool keepCM)
		{
			AdresCollection adrs = new AdresCollection();

			foreach(CommonTypes.Entities.DebCred dc in items)
			{
				if (dc.AdresFactuur != null && !dc.AdresFactuur.IsEmpty) 
					adrs.Add(dc.AdresFactuur);

				if (dc.AdresVerzend != null && !dc.AdresVerzend.IsEmpty) 
					adrs.Add(dc.AdresVerzend);

				if (dc.AdresVestiging != null && !dc.AdresVestiging.IsEmpty) 
					adrs.Add(dc.AdresVestiging);
			}

			if(adrs.Count > 0)
			{
				Administratie.Adres.Insert(adrs, false);
			}

			// fill in the id's, this way we can import the complete dc collection in one query
			foreach(CommonTypes.Entities.DebCred dc in items)
			{
				if (dc.AdresFactuur != null && !dc.AdresFactuur.IsEmpty) 
					dc.AdresFactuurID = dc.AdresFactuur.ID;

				if (dc.AdresVerzend != null && !dc.AdresVerzend.IsEmpty) 
					dc.AdresVerzendID = dc.AdresVerzend.ID;

				if (dc.AdresVestiging != null && !dc.AdresVestiging.IsEmpty) 
					dc.AdresVestigingID = dc.AdresVestiging.ID;
			}

			// keepCM is passed through unchanged to the inherited bulk insert.
			this._Insert(items, keepCM);
		}

		/// <summary>
		/// Entity form of the check below, using the record's ID and ParentID.
		/// </summary>
		public bool CheckCircleRef(CommonTypes.Entities.DebCred r)
		{
			if(!CheckCircleRef(r.ID, r.ParentID))
				return false;

			return true;
		}

		/// <summary>
		/// ID 0 returns false. For any other ID it returns false when parentID is among the IDs the
		/// data layer reports as forbidden parents for that record, and true otherwise.
		/// </summary>
		public bool CheckCircleRef(int id, int parentID)
		{
			if(id != 0)
			{
				if(id != 0) // you can't apply check on edit mode 1-A
				{
					if(DLTable.GetForbiddenIDs(id, false).Contains(parentID))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Dots are removed and the value is trimmed. The value must start with two letters and
		/// have at least one more character. The rest after those two characters is then tested
		/// with the country's pattern, which is not anchored, so a match anywhere in the rest is
		/// enough. For example, "NL 123.456.789B01" becomes "NL 123456789B01", and its rest "
		/// 123456789B01" contains nine digits, "B" and two digits, so it passes.
		/// </summary>
		public static bool CheckBTWNummerFormat(string btwNummer)
		{
			// REGEX CHECK BTW NUMMER WITH COUNTRY PREFIX
			btwNummer = btwNummer.Trim();
			btwNummer = btwNummer.Replace(".", ""); // format: GB 999 9999 73 (005 for branches)

			if (! Regex.IsMatch(btwNummer, "^([A-Za-z]{2})[ ]*(.+)"))     // Not valid number
				return false;

			string matchRegex = "";
			// The prefix is upper-cased with the invariant culture, so "nl" selects the same case
			// as "NL".
			switch (btwNummer.Substring(0, 2).ToUpper(CultureInfo.InvariantCulture))
			{
				case "AT":									//   Austria +43 U99999999
					matchRegex = @"U[0-9]{8}" ;
					break;
				case "BE":									//   Belgium +32 0999999999
					matchRegex = @"0[0-9]{9}";
					break;
				case "BG":									//   Bulgaria +359 999999999 or 9999999999
					matchRegex = @"[0-9]{9,10}";
					break;
				case "CY":									//   Cyprus +357 99999999L letter at end
					matchRegex = @"[0-9]{8}[A-Za-z]";
					break;
				case "CZ":									//   Czech Republic +420 99-8-99-999 or 999999999 or 99999999 or 9999999
					matchRegex = @"[0-9]{8,10}";
					break;
				case "DE":									//   Germany +49 999999999
					matchRegex = @"[0-9]{9}";
					break;
				case "DK":									//   Denmark +45 99 99 99 99
					matchRegex = @"[0-9]{2} ?[0-9]{2} ?[0-9]{2} ?[0-9]{2}";
					break;
				case "EE":									//   Estonia +372 999999999
					matchRegex = @"[0-9]{9}";
					break;
				case "EL":									//   Greece +30 999999999
					matchRegex = @"[0-9]{9}";
					break;
				case "ES":									//   Spain +34 X9999999X (X = number or letter)
					matchRegex = @"([A-Za-z0-9][0-9]{7}[A-Za-z0-9])";
					break;
				case "FI":									//   Finland +358 99999999
					matchRegex = @"[0-9]{8}";
					break;
				case "FR":									//   France +33 XX 999999999 (X = letter or number)
					matchRegex = @"[A-Za-z0-9]{2} ?[0-9]{9}";
					break;
				case "GB":									//   United Kingdom +44 999 9999 99 or +44 999 9999 99 999 or +44 GD999 or +44 HA999
					matchRegex = @"([0-9]{3} ?[0-9]{4} ?[0-9]{2}|[0-9]{3} ?[0-9]{4} ?[0-9]{2} ?[0-9]{3}|GD[0-9]{3}|HA[0-9]{3})";
					break;
				case "HU":									//   Hungary +36 99999999 + first number must be from 0-8
					matchRegex = @"[0-8][0-9]{7}";
					break;
				case "IE":									//   Ireland +353 9X99999X 9 = number, X = number or letter or plus sign or asterisk
					matchRegex = @"[0-9][A-Za-z0-9+*][0-9]{5}[A-Za-z]";
					break;
				case "IT":									//   Italy +39 99999999999
					matchRegex = @"[0-9]{11}";
					break;
				case "LT":									//   Lithuania +370 999999999 or 999999999999
					matchRegex = @"([0-9]{9}|[0-9]{12})";
					break;
				case "LU":									//   Luxembourg +352 99999999
					matchRegex = @"[0-9]{8}";
					break;
				case "LV":									//   Latvia +371 99999999999
					matchRegex = @"[0-9]{11}";
					break;
				case "MT":									//   Malta +356 99999999
					matchRegex = @"[0-9]{8}";
					break;
				case "NL":									//   Netherlands +31 9999999999 (10 numbers) OR 9999999999B99 where last number is between 01 and 99
					matchRegex = @"[0-9]{9}B[0-9]{2}";
					break;
				case "PL":									//   Poland +48 9999999999
					matchRegex = @"[0-9]{10}";
					break;
				case "PT":									//   Portugal +351 999999999
					matchRegex = @"[0-9]{9}";
					break;
				case "RO":									//   Romania +40 2-10 numbers
					matchRegex = @"[0-9]{2,10}";					
					break;
				case "SE":									//   Sweden +46 999999999999
					matchRegex = @"[0-9]{12}";
					break;
				case "SI":									//   Slovenia +386 99999999
					matchRegex = @"[0-9]{8}";
					break;
				case "SK":									//   Slovakia +421 9999999999
					matchRegex = @"[0-9]{10}";
					break;
			}
			// An empty pattern means the prefix is not listed here; such numbers are accepted
			// after passing only the two-letter check.
			if (matchRegex.Length == 0)
				return true;
			return Regex.IsMatch(btwNummer.Substring(2), matchRegex);
		}

		/// <summary>
		/// Starts from the next code after the highest debtor code, or "1" when there are none. If
		/// that code is already in the table, it restarts after the highest code of any type.
		/// Finally it steps forward past every code that already has a ledger card in the account
		/// scheme.
		/// </summary>
		public string GetFreeDebNummer()
		{
			B36 minimumDebNr = DLTable.SelectMaxCode(1);

			B36 freeDebNr;
			if(minimumDebNr == null)
			{
				freeDebNr = new B36("1"); // Minimale Code debiteur
			}
			else
			{
				freeDebNr = minimumDebNr.Next();
			}

			if(DLTable.Exists(freeDebNr))
			{
				// Type 0 asks for the highest code regardless of type.
				freeDebNr = DLTable.SelectMaxCode(0);
				if (freeDebNr != null)
					freeDebNr = freeDebNr.Next();
			}

			while(this.Administratie.Rekeningschema.Select(freeDebNr) != null)
				freeDebNr = freeDebNr.Next();
			return freeDebNr.ToString();
		}

		/// <summary>
		/// Takes the highest code among non-deleted creditors (descending order, one row) and uses
		/// the next code, or "1" when there are none. It then steps forward while the account
		/// scheme's FindCode knows the code. Unlike GetFreeDebNummer, it does not check the table
		/// itself for the code.
		/// </summary>
		public string GetFreeCredNummer()
		{
			Query q = new Query();

			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, 2, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.OrderBy.Add(new OrderBy(ClauseEntity.Code, Direction.Descending));

			DebCredCollection dcc = _Select(q, 1);

			B36 freeCredNr = new B36("1");
			if(dcc.Count > 0)
			{
				freeCredNr = dcc[0].Code.Next();
			}

			while(this.Administratie.Rekeningschema.Rekeningschema.FindCode(freeCredNr.ToString()) != null)
				freeCredNr = freeCredNr.Next();
			return freeCredNr.ToString();
		}

		public void DeleteDebiteur()
		{
			this.DLTable.DeleteDebiteur();
		}

		public void DeleteCrediteur()
		{
			this.DLTable.DeleteCrediteur();
		}

		/// <summary>
		/// Removes debtors and creditors through the data layer and then empties both caches, so no
		/// removed record can be served from Cache.
		/// </summary>
		internal void DeleteTable()
		{
			this.DeleteCrediteur();
			this.DeleteDebiteur();
			ClearCache();
		}

		/// <summary>
		/// Copies all non-deleted debtors from source to destination. The destination's debtors are
		/// removed only when the source has some, so an empty source leaves the destination
		/// untouched and returns true. The source cache is cleared because LoadDebiteur filled it.
		/// </summary>
		public bool ImportExportDeb(Administratie source, Administratie destination, string msg)
		{
			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Debiteuren " + msg + "...");
			CommonTypes.Entities.DebCredCollection items = source.DebCred.LoadDebiteur(null, null);
			source.DebCred.ClearCache();

			if(items.Count > 0) 
			{
				destination.DebCred.DeleteDebiteur();
				return this.ImportExport(items, destination, msg, " Debiteuren");
			}

			return true;
		}

		/// <summary>
		/// Creditor counterpart of ImportExportDeb, with the same rule that an empty source leaves
		/// the destination as it is.
		/// </summary>
		public bool ImportExportCred(Administratie source, Administratie destination, string msg)
		{
			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Crediteuren " + msg + "...");
			CommonTypes.Entities.DebCredCollection items = source.DebCred.LoadCrediteur(null, null);
			source.DebCred.ClearCache();

			if(items.Count > 0) 
			{
				destination.DebCred.DeleteCrediteur();
				return ImportExport(items, destination, msg, "Crediteuren");
			}

			return true;
		}

		/// <summary>
		/// Each item's ID is set to 0 in place so the destination inserts it as new. Items are
		/// imported in batches of 25 with keepCM true, and any remainder is imported after the
		/// loop; for example, 60 items go in as 25, 25 and 10. A cancel request is checked before
		/// each item and returns false, leaving batches already imported in place.
		/// </summary>
		private bool ImportExport(CommonTypes.Entities.DebCredCollection items, Administratie destination, string msg, string dc)
		{
			if(items.Count > 0)
			{
				CommonTypes.Entities.DebCredCollection itemsToInsert = new CommonTypes.Entities.DebCredCollection();

				int i = 0;

				foreach(CommonTypes.Entities.DebCred item in items)
				{
					// check (cancel) request
					if(Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
						return false;

					item.ID = 0;

					itemsToInsert.Add(item);
					if(itemsToInsert.Count >= 25)
					{
						destination.DebCred.Import(itemsToInsert, true);
						itemsToInsert = new CommonTypes.Entities.DebCredCollection();
					}
					this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, dc + " " + (++i).ToString(CultureInfo.InvariantCulture) + "/" + items.Count.ToString(CultureInfo.InvariantCulture));
				}
				if(itemsToInsert.Count > 0)
				{
					destination.DebCred.Import(itemsToInsert, true);
					itemsToInsert = new CommonTypes.Entities.DebCredCollection();
				}
				this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, dc + " " + i.ToString(CultureInfo.InvariantCulture) + "/" + items.Count.ToString(CultureInfo.InvariantCulture));
			}
			return true;
		}

		/// <summary>
		/// An empty data dictionary does nothing. Matching non-deleted records get missing
		/// addresses created empty, so address keys always have an object to write to. Each value
		/// passes through ConditionParser2.ParseCodes against the current record before SetValue,
		/// so it can depend on that record's fields.
		/// </summary>
		public void BulkEdit(Dictionary<string, string> data, ClauseCollection clauses)
		{
			if(data.Count == 0) return;
				
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.Clauses.InnerClauses.Add(clauses);

			CommonTypes.Entities.DebCredCollection items = this.Select(q);
			
			foreach(CommonTypes.Entities.DebCred item in items)
			{
				if(item.AdresFactuur == null)item.AdresFactuur = new CommonTypes.Entities.Adres();
				if(item.AdresVerzend == null)item.AdresVerzend = new CommonTypes.Entities.Adres();
				if(item.AdresVestiging== null)item.AdresVestiging = new CommonTypes.Entities.Adres();

				foreach(KeyValuePair<string, string> kvp in data)
				{
					SetValue(item, kvp.Key, ConditionParser2.ParseCodes(kvp.Value, item, Administratie.BusinessLayer.DataFormat), Administratie.AdminValuta);
				}
			}			

			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Debiteur / Crediteur records bijwerken...");
			int i = 0;
			DebCredCollection ccToUpdate = new DebCredCollection();
			foreach(CommonTypes.Entities.DebCred item in items)
			{
				ccToUpdate.Add(item);
				i++;
				// A batch is written once it holds more than 50 records, so full batches hold 51;
				// 120 records are updated as 51, 51 and then the remaining 18 after the loop.
				if(ccToUpdate.Count > 50) 
				{
					Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Debiteur / Crediteur " + i.ToString(CultureInfo.InvariantCulture) + "/" + items.Count.ToString(CultureInfo.InvariantCulture));
					this.Update(ccToUpdate);
					ccToUpdate = new DebCredCollection();
				}
			}
			if(ccToUpdate.Count > 0)
				this.Update(ccToUpdate);
			Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Debiteur / Crediteur " + i.ToString(CultureInfo.InvariantCulture) + "/" + items.Count.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// For more than one record with the Update action, addresses are handled in bulk.
		/// Non-empty addresses are split by ID 0 into inserts and updates, updates are stored
		/// before inserts, and the resulting IDs are copied back. In this path a null or empty
		/// address keeps its record's old ID, unlike the single-record Update path. Everything else
		/// goes to the base class.
		/// </summary>
		internal override void PreUpdate(CommonTypes.Entities.DebCredCollection items, CommonTypes.Data.Action action)
		{
			// optimisation for multiple updates, process actions in bulk

			if(items.Count > 1 && action == CommonTypes.Data.Action.Update)
			{
				// gather all adres records
				AdresCollection newAdressen = new AdresCollection();
				foreach(CommonTypes.Entities.DebCred dc in items)
				{
					if (dc.AdresFactuur != null && !dc.AdresFactuur.IsEmpty) 
						newAdressen.Add(dc.AdresFactuur);

					if (dc.AdresVerzend != null && !dc.AdresVerzend.IsEmpty) 
						newAdressen.Add(dc.AdresVerzend);

					if (dc.AdresVestiging != null && !dc.AdresVestiging.IsEmpty) 
						newAdressen.Add(dc.AdresVestiging);
				}
				// ...split up for insert and update actions
				AdresCollection newAdressenInsert = new AdresCollection();
				AdresCollection newAdressenUpdate = new AdresCollection();
				if(newAdressen.Count > 0)
					foreach(CommonTypes.Entities.Adres a in newAdressen)
						if(a.ID == 0)
							newAdressenInsert.Add(a);
						else
							newAdressenUpdate.Add(a);

				// ...and process
				this.Administratie.Adres.Update(newAdressenUpdate);
				this.Administratie.Adres.Insert(newAdressenInsert);

				// update field-id for debcred...
				foreach(CommonTypes.Entities.DebCred dc in items)
				{
					if (dc.AdresFactuur != null && !dc.AdresFactuur.IsEmpty) 
						dc.AdresFactuurID = dc.AdresFactuur.ID;

					if (dc.AdresVerzend != null && !dc.AdresVerzend.IsEmpty) 
						dc.AdresVerzendID = dc.AdresVerzend.ID;

					if (dc.AdresVestiging != null && !dc.AdresVestiging.IsEmpty) 
						dc.AdresVestigingID = dc.AdresVestiging.ID;
				}
			}
			else
			{
				base.PreUpdate (items, action);
			}
		}
		
		/// <summary>
		/// The base hook runs first. On delete, the three linked addresses with a non-zero ID are
		/// deleted with System as deleter, and children are moved to the record's parent. On
		/// insert, non-empty addresses are inserted and their IDs copied. On update, each non-null
		/// address goes through InsertUpdate, whose returned ID is stored, while a null address
		/// sets its ID to 0. Only the delete branch checks for a null item.
		/// </summary>
		internal override void PreUpdate(CommonTypes.Entities.DebCred item, CommonTypes.Data.Action action)
		{
			base.PreUpdate(item, action);

			switch(action)
			{
				case CommonTypes.Data.Action.Delete :

					if(item != null)
					{
						if(item.AdresFactuurID != 0)
							Administratie.Adres.Delete(item.AdresFactuurID, CommonTypes.Data.DeletedBy.System);

						if(item.AdresVerzendID != 0)
							Administratie.Adres.Delete(item.AdresVerzendID, CommonTypes.Data.DeletedBy.System);

						if(item.AdresVestigingID != 0)
							Administratie.Adres.Delete(item.AdresVestigingID, CommonTypes.Data.DeletedBy.System);
					}

					if(item != null)
						MoveToParent(item.ID, item.ParentID);

					break;

				case CommonTypes.Data.Action.Insert :
	
					// insert adressen before inserting the debcred entity, otherwise
					// we won't know the adres id's
					if(item.AdresFactuur != null && !item.AdresFactuur.IsEmpty)
					{
						this.Administratie.Adres.Insert(item.AdresFactuur);
						item.AdresFactuurID = item.AdresFactuur.ID;
					}
					if(item.AdresVerzend != null && !item.AdresVerzend.IsEmpty)
					{
						this.Administratie.Adres.Insert(item.AdresVerzend);
						item.AdresVerzendID = item.AdresVerzend.ID;
					}
					if(item.AdresVestiging != null && !item.AdresVestiging.IsEmpty)
					{
						this.Administratie.Adres.Insert(item.AdresVestiging);
						item.AdresVestigingID = item.AdresVestiging.ID;
					}								
					break;

				case CommonTypes.Data.Action.Update :

					// the Adres record
					if(item.AdresFactuur != null)
					{
						item.AdresFactuurID = this.Administratie.Adres.InsertUpdate(item.AdresFactuur);
					}
					else
					{
						item.AdresFactuurID = 0;
					}

					if(item.AdresVerzend != null)
					{
						item.AdresVerzendID = this.Administratie.Adres.InsertUpdate(item.AdresVerzend);
					}
					else
					{
						item.AdresVerzendID = 0;
					}

					if(item.AdresVestiging != null)
					{
						item.AdresVestigingID = this.Administratie.Adres.InsertUpdate(item.AdresVestiging);
					}
					else
					{
						item.AdresVestigingID = 0;
					}
					break;
			}
		}

		/// <summary>
		/// On insert, a ledger card is built for each record whose code is at or above the
		/// "omslagnr" setting. Its code is the record's, its BTW code is 0, BalansVW is Anders and
		/// the subtype is copied. Type 1 makes a Debiteur card under the debtor root and type 2 a
		/// Crediteur card under the creditor root, with the name as description or "Debiteur
		/// "/"Crediteur " plus the code when the name is null. All cards go in with one Insert
		/// call.
		/// </summary>
		internal override void PostUpdate(CommonTypes.Entities.DebCredCollection items, CommonTypes.Data.Action action)
		{

			switch(action)
			{
				case CommonTypes.Data.Action.Insert :
					// first create a kaart for each item
					RekeningkaartCollection rc = new RekeningkaartCollection();
					foreach(CommonTypes.Entities.DebCred item in items)
					{
						B36 startCode = new B36(Administratie.Settings.GetSetting("omslagnr"));
						if (item.Code.Value >= startCode.Value)
						{
							// only recognize if root was added.
							if (DebHoofdKaartID == 0)
							{
								// Select() DebHoofdKaartID
								Query q = new Query();
								// A root card is the non-deleted card of the wanted type with
								// ParentID 0; ordering by code and taking the first picks the
								// lowest code when there are several.
								q.Clauses.InnerClause.Add(new Clause(ClauseEntity.RekType, (int)RekeningkaartType.Debiteur, ClauseMatchType.Equals));
								q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
								q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ParentID, 0, ClauseMatchType.Equals));
								q.OrderBy.Add(new OrderBy(ClauseEntity.Code));
								RekeningkaartCollection coll = this.Administratie.Rekeningschema._Select(q);
								if(coll.Count > 0) DebHoofdKaartID = coll[0].ID;
							}
							if (CredHoofdKaartID == 0)
							{
								// Select() CredHoofdKaartID
								Query q = new Query();
								q.Clauses.InnerClause.Add(new Clause(ClauseEntity.RekType, (int)RekeningkaartType.Crediteur, ClauseMatchType.Equals));
								q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
								q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ParentID, 0, ClauseMatchType.Equals));
								q.OrderBy.Add(new OrderBy(ClauseEntity.Code));
								RekeningkaartCollection coll = this.Administratie.Rekeningschema._Select(q);
								if(coll.Count > 0) CredHoofdKaartID = coll[0].ID;
							}
							CommonTypes.Entities.Rekeningkaart r = Administratie.Rekeningschema.CreateEmptyItem();

							r.Code = item.Code;
							r.BTWCode = new B36(0L);
							r.BalansVW = BalansVW.Anders;

							r.SubType = item.SubType;

							if(item.Type == 1)
							{
								r.Type = RekeningkaartType.Debiteur;
								r.Description = (item.Naam == null) ? "Debiteur " + item.Code : item.Naam;
								r.ParentID = DebHoofdKaartID;
							}
							else if(item.Type == 2)
							{
								r.Type = RekeningkaartType.Crediteur;
								r.Description = (item.Naam == null) ? "Crediteur " + item.Code : item.Naam;
								r.ParentID = CredHoofdKaartID;
							}

							rc.Add(r);
						}	
					}

					this.Administratie.Rekeningschema.Insert(rc);
					break;

				// On update, for codes at or above the setting, an existing card gets the record's
				// name and subtype. Records with a null name or no card are left out, and the
				// collected cards are updated in one call before the base hook runs.
				case CommonTypes.Data.Action.Update :
					// update changed names in Rekeningen table
					B36 startCode2 = new B36(Administratie.Settings.GetSetting("omslagnr"));
					RekeningkaartCollection rc2 = new RekeningkaartCollection();
					foreach(CommonTypes.Entities.DebCred item in items)
					{
						if (item.Code.Value >= startCode2.Value)
						{
							CommonTypes.Entities.Rekeningkaart rekening = this.Administratie.Rekeningschema.Select(item.Code);
					
							if(rekening != null && item.Naam != null)
							{
								rekening.Description = item.Naam;
								rekening.SubType = item.SubType;

								rc2.Add(rekening);
							}
						}
					}
					this.Administratie.Rekeningschema.Update(rc2);
					break;
			}
			base.PostUpdate(items, action);
		}

		public B36Collection GetDoubleCodes()
		{
			return this.DLTable.GetDoubleCodes();
		}

		public int CountDebiteur()
		{
			return DLTable.Count(1);
		}

		public int CountCrediteur()
		{
			return DLTable.Count(2);
		}

		/// <summary>
		/// Finds the record only if it is currently flagged deleted. Its addresses with non-zero
		/// IDs are restored before the record itself. If no active ledger card has its code
		/// afterwards, the deleted card with that code and the highest ID is restored.
		/// </summary>
		public void Undelete(int id)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, id, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 1, ClauseMatchType.Equals));

			CommonTypes.Entities.DebCredCollection items = Select(q);

			foreach(CommonTypes.Entities.DebCred dc in  items)
			{
				if(dc.ID > 0)
				{
					if(dc.AdresFactuurID != 0)
						Administratie.Adres.Undelete(dc.AdresFactuurID);
					
					if(dc.AdresVerzendID != 0)
						Administratie.Adres.Undelete(dc.AdresVerzendID);

					if(dc.AdresVestigingID != 0)
						Administratie.Adres.Undelete(dc.AdresVestigingID);

					_Undelete(dc.ID);

					// The ledger card that the delete took along comes back with the record.
					if(dc.Code != null && Administratie.Rekeningschema.Select(dc.Code) == null)
					{
						Query kq = new Query();
						kq.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code, dc.Code.Value, ClauseMatchType.Equals));
						kq.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 1, ClauseMatchType.Equals));
						kq.OrderBy.Add(new OrderBy(ClauseEntity.ID, Direction.Descending));
						RekeningkaartCollection kaarten = Administratie.Rekeningschema._Select(kq, 1);
						if(kaarten.Count > 0)
							Administratie.Rekeningschema.Undelete(kaarten[0].ID);
					}
				}
			}
		}

		public MelriNor.Data.IntCollection SearchCodesDeb(string formula, List<OrderBy> obs)
		{
			return SearchCodes(formula, LoadDebiteur(obs, null));
		}

		public MelriNor.Data.IntCollection SearchCodesCred(string formula, List<OrderBy> obs)
		{
			return SearchCodes(formula, LoadCrediteur(obs, null));
		}

		/// <summary>
		/// Every record in the given collection is tested by ParseCondition, with values fetched
		/// through GetConditionValue for the record stored in dcToParse. The IDs that satisfy the
		/// formula are collected in a UniqueIntCollection. The callers load all records of one
		/// type, which also fills Cache.
		/// </summary>
		protected MelriNor.Data.IntCollection SearchCodes(string formula, CommonTypes.Entities.DebCredCollection dcc)
		{
			MelriNor.Data.UniqueIntCollection ric = new MelriNor.Data.UniqueIntCollection();
			ConditionParser2 p = new ConditionParser2();

			foreach(CommonTypes.Entities.DebCred r in dcc)
			{
				dcToParse = r;
				if(p.ParseCondition(formula, new ConditionParser2.GetValue(GetConditionValue)))
				{
					ric.Add(r.ID);
				}
			}
			dcToParse = null;
			return ric;
		}

		/// <summary>
		/// A key has the form "field:modifiers". The field part is read through the record's
		/// indexer, and only the second colon-separated part is applied as modifiers. With no
		/// current record the result is null.
		/// </summary>
		protected object GetConditionValue(string key)
		{
			if (dcToParse != null)
			{
				string[] entityAndModifiers = key.Split(":".ToCharArray());
				object val = dcToParse[entityAndModifiers[0]];
				if(entityAndModifiers.Length > 1)
					val = ConditionParser2.ParseModifiers(val, entityAndModifiers[1], Administratie.BusinessLayer.DataFormat);
				return val;
			}
			return null;
		}

        /// <summary>
        /// A binary search by ID, which depends on AddToCache keeping Cache ordered on that same
        /// key.
        /// </summary>
        protected override CommonTypes.Entities.DebCred FindInCache(int id)
        {
            return (CommonTypes.Entities.DebCred)Cache.BinaryFind(id);
        }
        /// <summary>
        /// Null items and IDs already cached are ignored, so an older cached copy is not replaced
        /// until OnDebCredChanged removes it.
        /// </summary>
        internal override void AddToCache(CommonTypes.Entities.DebCred item)
        {
            if (item != null && Cache.BinaryFind(item.ID) == null)
            {
                Cache.OrderedInsert(item, CommonTypes.Entities.BaseEntityCollection.CTD_ID);
            }
        }
        public void ClearCache()
		{
			if(Cache != null)
				Cache.Clear();
			if(DebCredsForPopupCache != null)
				DebCredsForPopupCache.Clear();
		}


		/// <summary>
		/// Each changed record is removed from Cache by ID so the next read reloads it. The popup
		/// cache has no per-item removal and is cleared whole before the base handler runs.
		/// </summary>
		protected override void OnDebCredChanged(CommonTypes.Data.Action action, CommonTypes.Entities.DebCredCollection items)
		{
			foreach(CommonTypes.Entities.DebCred item in items)
			{
				int i = Cache.BinaryFindIndex(item.ID);
				if(i >= 0)
				{
					Cache.RemoveAt(i);
				}
			}
			if(DebCredsForPopupCache != null)
				DebCredsForPopupCache.Clear();

			base.OnDebCredChanged (action, items);
		}

		public CommonTypes.Entities.DebCredCollection SelectForPopupDebiteur()
		{
			return SelectForPopup(1);
		}

		/// <summary>
		/// The cache is filled from the data layer only when it is empty, and the type is not
		/// stored with it. A later call for another type returns what the first call loaded until
		/// the cache is cleared. The result is built with CreateCollection on the cache.
		/// </summary>
		private CommonTypes.Entities.DebCredCollection SelectForPopup(int type)
		{
			if(DebCredsForPopupCache == null)
				DebCredsForPopupCache = new CommonTypes.Entities.ProtectedDebCredCollection();
			if(DebCredsForPopupCache.Count == 0)
			{
				foreach(CommonTypes.Entities.DebCred dc in this.DLTable.SelectForPopup(type))
				{
					DebCredsForPopupCache.Add(dc);
				}
			}

			return (CommonTypes.Entities.DebCredCollection)DebCredsForPopupCache.CreateCollection() ;
		}

		/// <summary>
		/// Address keys are matched case-sensitively here, unlike FromDisplayString. The prefix is
		/// removed with Replace, and the value is dropped when that address is null. All other keys
		/// go to the base implementation.
		/// </summary>
		internal override void SetValue(CommonTypes.Entities.DebCred item, string key, object value, string valuta)
		{
			// sub adres values
			if(key.StartsWith("adresfactuur."))
			{
				if(item.AdresFactuur != null)
					this.Administratie.Adres.SetValue(item.AdresFactuur, key.Replace("adresfactuur.", ""), value, valuta);
				return;
			}
			else if(key.StartsWith("adresvestiging."))
			{
				if(item.AdresVestiging != null)
					this.Administratie.Adres.SetValue(item.AdresVestiging, key.Replace("adresvestiging.", ""), value, valuta);
				return;
			}
			else if(key.StartsWith("adresverzend."))
			{
				if(item.AdresVerzend != null)
					this.Administratie.Adres.SetValue(item.AdresVerzend, key.Replace("adresverzend.", ""), value, valuta);
				return;
			}
			else
			{
				base.SetValue(item, key, value, valuta);
			}
		}

		/// <summary>
		/// A null code gives false; otherwise the data-layer table is asked whether the code exists
		/// with type 1.
		/// </summary>
		internal bool DebiteurExists(B36 code)
		{
			if(code == null) return false;

			return this.Administratie.dlAdmin.DebCred.Exists(code, 1);
		}

		internal DeleteResult _Delete(B36 code, bool removeKaart, CommonTypes.Data.DeletedBy deletedBy)
		{
			B36Collection codes = new B36Collection(code);
			
			return _Delete(codes, removeKaart, deletedBy);
		}

		/// <summary>
		/// IDs and types are read before anything is flagged, because the card step below needs
		/// each record's type. Addresses are then flagged, then records, and PostUpdate gets a
		/// collection built from the IDs alone. Matching unused cards are deleted in one call. The
		/// result counts the codes passed in, not the rows changed, and no access check is made
		/// here.
		/// </summary>
		internal DeleteResult _Delete(B36Collection codes, bool removeKaart, CommonTypes.Data.DeletedBy deletedBy)
		{
			// first select the id's and the type
			CommonTypes.Entities.DebCredCollection items = this.DLTable.SelectIDAndType(codes);
			
			// then flag the adressen for deletion
			this.DLTable.FlagAdresDelete(codes);

			// flag the debcred records for deletion
			this.DLTable.FlagDelete(codes);

			// run post update actions
			PostUpdate(new CommonTypes.Entities.DebCredCollection(items.IDs), CommonTypes.Data.Action.Delete);

			// delete the rekeningkaarten if necessary
			if(removeKaart)
			{
				B36Collection codesToDelete = new B36Collection();
				foreach(CommonTypes.Entities.DebCred entity in items)
				{
					CommonTypes.Entities.Rekeningkaart rekening = Administratie.Rekeningschema.Select(entity.Code);
					if(rekening!= null && 
						((entity.Type == 1 && rekening.Type == RekeningkaartType.Debiteur) ||
						(entity.Type == 2 && rekening.Type == RekeningkaartType.Crediteur)))
					{
						if(!Administratie.Rekeningschema.RekeningkaartInUse(entity.Code))
						{
							codesToDelete.Add(rekening.Code);
						}
					}
				}
				if(codesToDelete.Count > 0)
					Administratie.Rekeningschema.Delete(codesToDelete, deletedBy);
			}

			return new DeleteResult(codes.Count);
		}

		/// <summary>
		/// Marks the given DebCred and related records as deleted
		/// </summary>
		/// <param name="code">the code of the record to delete</param>
		/// <param name="removeKaart">also mark the related rekeningkaarten as deleted</param>
		/// <param name="deletedBy">who deletes the records</param>
		/// <returns>the amount of delted records</returns>
		public DeleteResult Delete(B36 code, bool removeKaart, CommonTypes.Data.DeletedBy deletedBy)
		{
			B36Collection codes = new B36Collection(code);
			return Delete(codes, removeKaart, deletedBy);
		}
		/// <summary>
		/// Without delete access ("d") nothing is touched and a result of 0 is returned; otherwise
		/// the work is done by _Delete.
		/// </summary>
		public DeleteResult Delete(B36Collection codes, bool removeKaart, CommonTypes.Data.DeletedBy deletedBy)
		{
            if (!_GetAccess("", "", true, "d"))
            {
                return new DeleteResult(0);
            }

			return _Delete(codes, removeKaart, deletedBy);
		}
		/// <summary>
		/// There is no type clause, so a debtor and a creditor sharing a code count as duplicates.
		/// A new item with ID 0 is compared against every non-deleted record with its code.
		/// </summary>
		public override bool IsDuplicate(CommonTypes.Entities.DebCred item)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code, item.Code.Value, ClauseMatchType.Equals));		// Same Code
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));					// -^ that is NOT deleted
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, item.ID, ClauseMatchType.NotEqual));				// != A different item
			
			// Select ONE with these properties. If 1 or more duplicate entries were found (> 0 ) then Duplicate = TRUE
			if(this.SelectID(q, 1).Count > 0)
				return true;
			
			return false;
		}

		/// <summary>
		/// The administration root and data-layer table are handed to DebCredBase; this class keeps
		/// no other construction state.
		/// </summary>
		public DebCred(Administratie blRoot, DebCredTable table) : base(blRoot, table)
		{
		}
	}
}
