/*
 * Manages the stored groups that each have a B36 code, a description and a percentage, and keeps a
 * cache sorted ascending by code that Select searches before it queries the table. Init creates
 * the code-0 system record "Geen BTW" unless an import/export is running, then LoadAll fills the
 * cache. Inserts add to that cache, while updates, deletes and table truncation clear it, together
 * with the lazily reloaded BTWGroepen list and the Rekeningschema cache. Other methods check links
 * to Rekeningschema records of type 9, copy all rows from one Administratie to another, and build
 * restore filters.
 */
using System.Collections.Generic;

using Renterel.DataLayer.Tables;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public class BTWGroep : BTWGroepBase
	{
		public BTWGroep(Administratie blRoot, BTWGroepTable table)
			: base(blRoot, table)
		{
		}

		/// <summary>
		/// Must stay sorted ascending by Code, because FindCode binary-searches it. Adding items
		/// other than through AddToCache can make lookups miss entries that are present.
		/// </summary>
		public BTWGroepCollection Cache = new BTWGroepCollection();

		public override void Init()
		{
			base.Init();

			if (!Administratie.ImportExport)
				CreateSystemRecords();
			// Runs after CreateSystemRecords so that a newly inserted code-0 record is also read
			// into the cache.
			LoadAll();
		}

		public override bool CanImport()
		{
			// Importing is allowed only when the table holds more than the single code-0 system
			// record and at least one non-deleted row has an ID above zero.
			if (!SystemRecordsOnly())
			{
				Query clause = new Query();
				clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
				clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0));

				if (_SelectID(clause, 1).Count > 0)
					return true;
			}

			return false;
		}

		public override bool SystemRecordsOnly()
		{
			Query clause = new Query();
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0));
			// At most two IDs are fetched, which is enough to tell none, one and several apart.
			int count = _SelectID(clause, 2).Count;
			if (count == 0)
				return false;

			// Example: only code 0 present gives count 1 and returns true. Codes 0 and 5 give
			// count 2 and return false.
			if (((Select(new B36("0"))) != null) && (count == 1))
				return true;

			return false;
		}

		public void CreateSystemRecords()
		{
			CommonTypes.Entities.BTWGroep vatgroup = Select(new B36("0"));
			if (vatgroup == null)
			{
				B36 code = new B36("0");
				vatgroup = CreateEmptyItem();
				vatgroup.Code = code;
				vatgroup.Deleted = 0;
				vatgroup.Description = "Geen BTW";
				vatgroup.Percentage = (CommonTypes.Entities.Decimal)0M;

				while (IsDuplicate(vatgroup))
				{
					string number = code.ToString().PadRight(code.ToString().Length + 1, '0');
					vatgroup.Code = new B36(number);
				}

				Insert(vatgroup);
			}
		}

		BTWGroepCollection _groepen;
		/// <summary>
		/// Reloads from the table whenever the list is empty. Clearing it in ClearCache or
		/// PostUpdate therefore forces a fresh read, and an empty table is queried again on every
		/// access.
		/// </summary>
		public BTWGroepCollection BTWGroepen
		{
			get
			{
				if (_groepen == null)
					_groepen = new BTWGroepCollection();

				if (_groepen.Count == 0)
					LoadAll(_groepen);

				return _groepen;
			}
		}

		public void ClearCache()
		{
			if (Cache != null)
				Cache.Clear();

			if (_groepen != null)
				_groepen.Clear();
		}

		internal override void AddToCache(CommonTypes.Entities.BTWGroep item)
		{
			// Is het item nog niet in de cache dan wordt deze op de juiste plaats (oplopend) in de cache geplaatst.
			if (FindCode(item.Code, Cache) == null)
			{
				// Inserts before the first larger code to keep the ascending order. Example: with
				// cache codes 1, 3 and 7, adding 5 inserts it at index 2.
				for (int i=0; i<Cache.Count; i++)
				{
					if (Cache[i].Code > item.Code)
					{
						Cache.Insert(i, item);
						return;
					}
				}

				// Reached when the cache is empty or the item has the largest code.
				Cache.Add(item);
			}
		}

		/// <summary>
		/// Searches the half-open range [lowerRange, upperRange) by halving while it spans five or
		/// more items, then scans what is left. Setting lowerRange to index still shrinks the
		/// range, because index is above lowerRange there. Example: 10 items with the target at
		/// index 7 checks index 5, moves lowerRange to 5, then finds the match at index 7. An empty
		/// collection returns null.
		/// </summary>
		protected static CommonTypes.Entities.BTWGroep FindCode(B36 code, BTWGroepCollection items)
		{
			int lowerRange = 0;
			int upperRange = items.Count;

			while (upperRange - lowerRange >= 5)
			{
				int index = (lowerRange + upperRange) / 2;

				if (items[index].Code.Value == code.Value)
					return items[index];

				if (items[index].Code > code)
					upperRange = index;
				else
					lowerRange = index;
			}

			for (int i=lowerRange; i<upperRange; i++)
				if (items[i].Code.Value == code.Value)
					return items[i];

			return null;
		}

		public CommonTypes.Entities.BTWGroep Select(B36 code)
		{
			// A table hit below is returned without being added to the cache. Only non-deleted
			// rows match, and a missing code returns null.
			CommonTypes.Entities.BTWGroep vatgroup = FindCode(code, Cache);
			if (vatgroup != null)
				return vatgroup;

			Query clause = new Query();
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code, code.Value));
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0));

			BTWGroepCollection	groups = Select(clause, 1);
			if (groups.Count == 0)
				return null;

			return groups[0];
		}

		/// <summary>
		/// Gets all items in this table and adds them to the cache.
		/// </summary>
		public BTWGroepCollection LoadAll()
		{
			Query clause = new Query();
			// Takes non-deleted rows with ID above zero, ordered by code.
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0));
			clause.OrderBy.Add(new OrderBy(ClauseEntity.Code));

			BTWGroepCollection items = Select(clause);
			AddToCache(items);

			return items;
		}

		public void LoadAll(BTWGroepCollection col)
		{
			// Clears the caller's collection first, so it ends up holding only the fresh rows. The
			// rows are also merged into Cache.
			col.Clear();

			Query clause = new Query();
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0));
			clause.OrderBy.Add(new OrderBy(ClauseEntity.Code));

			BTWGroepCollection items = Select(clause);
			foreach (CommonTypes.Entities.BTWGroep item in items)
				col.Add(item);

			AddToCache(items);
		}

		public void FromDisplayString(CommonTypes.Entities.BTWGroep mut, string entityName, string value)
		{
			switch (entityName)
			{
				case "code":
					// An empty or invalid code leaves the existing Code unchanged.
					if (value.Length > 0 && B36.IsValid(value))
						mut.Code = new B36(value);
					break;

				case "percentage":
					// The value is parsed with the business layer's decimal separator. An empty
					// value sets the percentage to zero.
					if (value.Length > 0)
						mut.Percentage = (CommonTypes.Entities.Decimal)Conversions.StringToDecimal(value, Administratie.BusinessLayer.DataFormat.DecimalSeparator);
					else
						mut.Percentage = new CommonTypes.Entities.Decimal(0.0M);
					break;

				case "description":
					mut.Description = value;
					break;

				case "id":
					mut.ID = Conversions.StringToInt(value);
					break;
			}

			// Names with a slash address a path inside an XML field. Example: "extra/a/b" writes
			// value at path "a/b" of the document in field "extra". If that field holds no
			// document, nothing is written.
			if (entityName.Contains("/"))
			{
				int pos = entityName.IndexOf("/", System.StringComparison.OrdinalIgnoreCase);
				string xmlField = entityName.Substring(0, pos);
				string xmlEntityName = entityName.Substring(pos + 1);

				MelriNor.Xml.Document document = (MelriNor.Xml.Document)mut[xmlField];
				if (document != null)
					document.Root.CreatePath(xmlEntityName, value);
			}

			return;
		}

		public bool BTWGroepInUse(int id)
		{
			bool inUse = false;
			// An unknown id returns false. Otherwise the group is in use when any non-deleted
			// Rekeningschema record carries its code.
			CommonTypes.Entities.BTWGroep vatgroup = _Select(id);
			if (vatgroup != null)
			{
				Query query = new Query();
				query.Clauses.InnerClause.Add(new Clause(ClauseEntity.BTWCode, vatgroup.Code.Value));
				query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0));

				RekeningkaartCollection items = Administratie.Rekeningschema._Select(query);
				if (items != null && items.Count > 0)
					inUse = true;
			}

			return inUse;
		}

		/// <summary>
		/// Reports a clash only with a different, non-deleted row that has the same code value, so
		/// an item never conflicts with itself.
		/// </summary>
		public override bool IsDuplicate(CommonTypes.Entities.BTWGroep item)
		{
			Query clause = new Query();
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code, item.Code.Value));
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0));
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, item.ID, ClauseMatchType.NotEqual));

			if (SelectID(clause, 1).Count > 0)
				return true;

			return false;
		}

		internal override void PostUpdate(CommonTypes.Entities.BTWGroep item, Action action)
		{
			if (item != null)
			{
				switch (action)
				{
					case Action.Insert:
						// Inserts only add to the sorted cache. Updates and deletes clear it,
						// because cached copies may hold a changed code or a deleted row.
						AddToCache(item);
						break;

					case Action.Update:
					case Action.Delete:
						ClearCache();
						break;
				}

				if (_groepen != null)
					_groepen.Clear();
			}

			base.PostUpdate(item, action);

			// Runs even when item is null, because Rekeningschema records carry these codes.
			Administratie.Rekeningschema.ClearCache();
		}

		public void Import(CommonTypes.Entities.BTWGroep item, bool keepCM)
		{
			Insert(item, keepCM);
		}

		public void DeleteTable()
		{
			// The caches are cleared after truncating so lookups do not return removed rows.
			DLTable.TruncateTable();
			ClearCache();
		}

		public bool ImportExport(Administratie source, Administratie destination, string msg)
		{
			Query clause = new Query();
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0));
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "BTW Groepen " + msg + "...");

			// The destination is truncated only when the source has rows, so an empty source
			// leaves it untouched.
			BTWGroepCollection items = source.BTWGroep.LoadAll();
			if (items.Count > 0)
			{
				destination.BTWGroep.DeleteTable();

				BTWGroepCollection tempItems = new BTWGroepCollection();
				int counter = 0;
				foreach (CommonTypes.Entities.BTWGroep item in items)
				{
					// A cancel request returns false with the destination already truncated and
					// only partly filled.
					if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
						return false;

					tempItems.Add(item);
					// Rows are written in batches of 100 with keepCM set. Example: 250 rows are
					// inserted as 100 and 100 inside the loop, and the last 50 after it.
					if (tempItems.Count >= 100)
					{
						destination.BTWGroep.Insert(tempItems, true);
						tempItems = new BTWGroepCollection();
					}

					Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "BTW Groepen " + (++counter).ToString() + "/" + items.Count.ToString());
				}

				if (tempItems.Count > 0)
				{
					destination.BTWGroep.Insert(tempItems, true);
					tempItems = new BTWGroepCollection();
				}

				Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "BTW Groepen " + counter.ToString() + "/" + items.Count.ToString());
			}

			return true;
		}

		protected override void OnBTWGroepChanged(Action action, BTWGroepCollection items)
		{
			ClearCache();

			base.OnBTWGroepChanged(action, items);
		}

		/// <summary>
		/// Deze methode controleert of alle BTW codes uit alle administraciebestanden maar 1 keer
		/// in het rekeningkaartbestand voorkomen.
		/// </summary>
		/// <returns>Return lijst met BTW Groepen (met een lijst van BTW Codes) die dubbel in het rekeningkaartenbestand voorkomen</returns>
		public List<BTWCheckData> CheckBTWRekKaartDubbel()
		{
			// Reports each code that at least two type-9 Rekeningschema records carry, listing all
			// of those records' codes.
			List<BTWCheckData> result = new List<BTWCheckData>();
			UniqueB36Collection btwCodes = new UniqueB36Collection();
			foreach (CommonTypes.Entities.BTWGroep group in BTWGroepen)
				btwCodes.Add(group.Code);

			Query query = new Query();
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.RekType, 9));

			RekeningkaartCollection rekeningkaarten = Administratie.Rekeningschema._Select(query);
			foreach (B36 btwCode in btwCodes)
			{
				BTWCheckData checkData = new BTWCheckData();
				checkData.BTWCode = btwCode;

				bool first = false;
				foreach (CommonTypes.Entities.Rekeningkaart rekeningkaart in rekeningkaarten)
				{
					if (rekeningkaart.BTWCode == btwCode)
					{
						checkData.RekKaarten.Add(rekeningkaart.Code);

						// The entry is added on the second match. Later matches still appear in
						// it, because the list holds the same object. Example: records A, B and C
						// with code 3 give one entry listing A, B and C.
						if (first && !result.Contains(checkData))
							result.Add(checkData);
						first = true;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Deze methode controleert of alle BTW codes (behalve code 0) in het
		/// rekeningkaartbestand voorkomen.
		/// </summary>
		/// <returns>Return lijst met BTW Codes die niet in het rekeningkaartenbestand voorkomen</returns>
		public B36Collection CheckBTWRekKaartBestaat()
		{
			B36Collection result = new B36Collection();
			UniqueB36Collection btwCodes = new UniqueB36Collection();
			// Code 0 is skipped, so it is never reported as missing.
			foreach (CommonTypes.Entities.BTWGroep group in BTWGroepen)
				if (group.Code.Value > 0)
					btwCodes.Add(group.Code);

			Query query = new Query();
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.RekType, 9));

			RekeningkaartCollection rekeningkaarten = Administratie.Rekeningschema._Select(query);
			foreach (B36 btwCode in btwCodes)
			{
				bool found = false;
				foreach (CommonTypes.Entities.Rekeningkaart rekeningkaart in rekeningkaarten)
				{
					if (rekeningkaart.BTWCode == btwCode)
					{
						found = true;
						break;
					}
				}

				if (!found)
					result.Add(btwCode);
			}

			return result;
		}

		public void Undelete(int id)
		{
			Query clause = new Query();
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, id));
			clause.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 1));

			// Only deleted rows with that ID are restored. An ID of zero or below is ignored.
			BTWGroepCollection items = Select(clause);
			foreach (CommonTypes.Entities.BTWGroep item in items)
			{
				if (item.ID > 0)
					base._Undelete(item.ID);
			}
		}

		/// <summary>
		/// Holds one code and the codes of the Rekeningschema records found for it.
		/// </summary>
		public class BTWCheckData
		{
			public B36 BTWCode;
			public B36Collection RekKaarten = new B36Collection();
		}

		public ClauseCollection CreateRestoreFilter(string filterInput)
		{
			ClauseCollection andClauses = new ClauseCollection();
			andClauses.ClauseType = ClauseCombinationType.And;

			ClauseCollection orClauses = new ClauseCollection();
			// Empty input returns a collection with no clauses and no combination type set.
			if (filterInput.Length == 0)
				return orClauses;
			orClauses.ClauseType = ClauseCombinationType.Or;
			orClauses.InnerClause.Add(new Clause(ClauseEntity.Code, new B36(filterInput).Value));
			orClauses.InnerClause.Add(new Clause(ClauseEntity.Description, filterInput, ClauseMatchType.Contains));

			// Non-empty input requires an ID above zero and either a code equal to the input read
			// as B36 or a description containing the input.
			andClauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			andClauses.InnerClauses.Add(orClauses);

			return andClauses;
		}
	}
}
