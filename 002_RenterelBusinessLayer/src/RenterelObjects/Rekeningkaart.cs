/*
 * Manages the account cards of one administration: it creates the fixed system accounts, answers
 * lookups by code from a code-sorted cache or the database, keeps a lazily loaded full schema with
 * a hierarchy index, and loads each card's mutations with account, VAT, amount and status filters
 * applied. Lookups go through FindCode on Cache before any query, and hierarchy questions go
 * through either CacheIndex or RekeningschemaIndex. Every write ends in PostUpdate, which empties
 * the caches so the next access reloads them, and rebuilds the parent/child table unless
 * BulkInsert is set. Import sets BulkInsert, writes the cards parents-first through MergeSchema
 * and rebuilds the hierarchy once at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Services;
using System.Web.Services.Protocols;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using CommonTypes;
using CommonTypes.Data;
using Action = CommonTypes.Data.Action;
using Decimal = System.Decimal;

namespace Renterel.BusinessLayer.RenterelObjects
{
	/// <summary>
	/// Summary description for Rekeningkaart.
	/// </summary>
	public class Rekeningkaart : RekeningkaartBase
	{
		/// <summary>
		/// Cards looked up by code. The single-item AddToCache keeps this list in ascending Code
		/// order, which the binary search in FindCode depends on.
		/// </summary>
		public RekeningkaartCollection Cache = new RekeningkaartCollection();
		/// <summary>
		/// Parent/child index over Cache, built on first use by IsDescendant and set back to null
		/// whenever AddToCache inserts a card, so it is rebuilt on the next call.
		/// </summary>
		protected Index CacheIndex = null;
		/// <summary>
		/// Every non-deleted card in code order. Rekeningschema and RekeningschemaIndex load it
		/// when it is empty, so clearing it is enough to force a reload.
		/// </summary>
		private RekeningkaartCollection _schema = null;
		/// <summary>
		/// Hierarchy index built from _schema at the moment _schema is loaded; it is only replaced
		/// when _schema reloads.
		/// </summary>
		private Index _schemaIndex = null;

		public Rekeningkaart(Administratie blRoot, RekeningkaartTable table) : base(blRoot, table)
		{

		}

		/// <summary>
		/// Startup order matters: system cards are created first, orphans are moved next, the
		/// hierarchy table is checked after that, and only then are the cache and the schema filled
		/// from that final state.
		/// </summary>
		public override void Init()
		{
			base.Init ();

			if (!Administratie.ImportExport)
			{
				CreateSystemRecords();
			}

			((RekeningkaartTableBase)DLTable).MoveOrphans();

			// Runs after MoveOrphans so the hierarchy check sees the re-parented rows; a rebuild
			// here also empties Cache before the preload below.
			CheckHierarchy();

			//precache the rekeningschema:
      LoadAll();
			// The property getter loads _schema and _schemaIndex; the local variable exists only
			// to trigger that load.
			RekeningkaartCollection preload = Rekeningschema; //trigger load cache
		}

		/// <summary>
		/// Rebuilds the parent/child table only when the data layer reports that none is present.
		/// RebuildRekeningkaartSubRekeningkaartTable also clears Cache.
		/// </summary>
		protected void CheckHierarchy()
		{
			if (!((RekeningkaartTableBase)DLTable).HierarchyPresent())
			{
				RebuildRekeningkaartSubRekeningkaartTable();
			}
		}

		/// <summary>
		/// Creeërt de default overboekingsrekening (en ev. de ontbrekende systeem rekeningen
		/// </summary>
		public void CreateSystemRecords()
		{
			MaakOverboekKaart();
			MaakOpeningsbalansKaart();
			MaakVerkoopSplitsingKaart();
			MaakInkoopSplitsingKaart();
			MaakMutatieverslag();
		}

		/// <summary>
		/// Geeft aan of deze administratie geïmporteerd kan worden.
		/// Administratie kan alleen geïmporteerd worden
		/// </summary>
		/// <returns></returns>
		public override bool CanImport()
		{
			// An empty schema, or one holding just the five system cards, gives false. Otherwise
			// the result is true when at least one non-deleted row with ID above 0 exists.
			if (SystemRecordsOnly())
				return false;

			Query q = new Query();
			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

			if (SelectID(q, 1).Count > 0)
				return true;

			return false;
		}

		/// <summary>
		/// Geeft aan of de volgende rekeningen gevonden zijn:
		/// TypeOverboeken, TypeOpeningsbalans, TypeSplitsVerkoop,
		/// TypeSplitsInkoop, TypeMutatieverslag
		/// </summary>
		/// <returns></returns>
		public override bool SystemRecordsOnly()
		{
			// count is every node in the schema index, so sub-accounts are included. With all five
			// system types present, count 5 gives true and count 6 gives false. With any system
			// type missing, only an empty schema (count 0) gives true.
			int count = this.RekeningschemaIndex.AllItems.Count;
			bool hasOverboeken;
			bool hasOpeningsbalans;
			bool hasSplitsVerkoop;
			bool hasSplitsInkoop;
			bool hasMutatieverslag;
			hasOverboeken = (this.GetFirstType(RekeningkaartType.Overboek) != null);
			hasOpeningsbalans = (this.GetFirstType(RekeningkaartType.Openingsbalans) != null);
			hasSplitsVerkoop = (this.GetFirstType(RekeningkaartType.VerkoopSplitsing) != null);
			hasSplitsInkoop = (this.GetFirstType(RekeningkaartType.InkoopSplitsing) != null);
			hasMutatieverslag = (this.GetFirstType(RekeningkaartType.Mutatieverslag) != null);

			if (hasOverboeken && hasOpeningsbalans && hasSplitsVerkoop && hasSplitsInkoop && hasMutatieverslag)
			{
				if(count > 5)
					return false;

				return true;
			}

			if (count > 0)
				return false;

			return true;
		}

		public void SetItemParent(int itemId, int newParentId)
		{
			((RekeningkaartTableBase)this.DLTable).SetItemParent(itemId, newParentId);
		}

		/// <summary>
		/// Move rekeningen and subrekeningen of oldparentId to newParentID
		/// </summary>
		/// <param name="oldParentId"></param>
		/// <param name="newParentID"></param>
		protected void MoveToParent(int oldParentId, int newParentID)
		{
			((RekeningkaartTableBase)DLTable).MoveToParent(oldParentId, newParentID);
		}

		/// <summary>
		/// Null items and items without a BTW code go straight to the base class with BTWGroep left
		/// as it is.
		/// </summary>
		internal override void PostSelect(CommonTypes.Entities.Rekeningkaart item)
		{
			if (item != null && item.BTWCode != null)
			{
				item.BTWGroep = Administratie.BTWGroep.Select(item.BTWCode);
			}

			//call base at the end, recalculatesaldo requires BTWGroep
			base.PostSelect(item);

		}

		/// <summary>
		/// Geeft een rekening met code
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public CommonTypes.Entities.Rekeningkaart Select(B36 code)
		{
			if (code == null)
				return null;

			CommonTypes.Entities.Rekeningkaart rk = FindCode(code, Cache);
			if (rk != null)
			{
				return rk;
			}

			Query q = new Query();
			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.Code, code.Value, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

			RekeningkaartCollection c = Select(q, 1);

			if (c.Count == 0)
				return null;

			return c[0];
		}

		/// <summary>
		/// Haalt de rekeningen op met een groep codes.
		/// </summary>
		/// <param name="codes"></param>
		/// <returns></returns>
		internal RekeningkaartCollection Select(B36Collection codes)
		{
			RekeningkaartCollection result = new RekeningkaartCollection();
			if (codes.Count == 0)
				return result;

			//haal zoveel het kan uit de cache:
			B36Collection cachemisses = new B36Collection();
			foreach (B36 code in codes)
			{
				CommonTypes.Entities.Rekeningkaart r = FindCode(code, Cache);
				if (r != null)
					result.Add(r);
				else
					cachemisses.Add(code);
			}

			//haal de rest uit de database:
			if (cachemisses.Count > 0)
			{
				Query q = new Query();
				q.Clauses.InnerClause.Add(
					new Clause(ClauseEntity.Code, cachemisses.Values.ToString(), ClauseMatchType.ListMatch));
				q.Clauses.InnerClause.Add(
					new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

				RekeningkaartCollection dbResult = Select(q, 99999);
				result.Add(dbResult);
			}

			return result;
		}

		/// <summary>
		/// Same lazy load as Rekeningschema. Because the reload test is Count == 0, an
		/// administration with no cards queries the database again on every access.
		/// </summary>
		public Index RekeningschemaIndex
		{
			get
			{
				if (_schema == null)
				{
					_schema = new RekeningkaartCollection();
				}

				if (_schema.Count == 0)
				{
					LoadAll(_schema);
					_schemaIndex = _schema.BuildIndex();
				}

				return _schemaIndex;
			}
		}

		/// <summary>
		/// Returns the shared _schema instance itself. Callers iterate it in code order, and
		/// PostUpdate and ClearCache empty it in place.
		/// </summary>
		public RekeningkaartCollection Rekeningschema
		{
			get
			{
				if (_schema == null)
				{
					_schema = new RekeningkaartCollection();
				}

				if (_schema.Count == 0)
				{
					LoadAll(_schema);
					_schemaIndex = _schema.BuildIndex();
				}

				return _schema;
			}
		}

		/// <summary>
		/// Linear scan of the full schema, so the result keeps code order and is empty when no card
		/// has the type.
		/// </summary>
		public RekeningkaartCollection GetAllType(RekeningkaartType type)
		{
			RekeningkaartCollection rkc = new RekeningkaartCollection();
			foreach (CommonTypes.Entities.Rekeningkaart r in Rekeningschema)
			{
				if (r.Type == type)
				{
					rkc.Add(r);
				}
			}
			return rkc;
		}

		/// <summary>
		/// Geeft alle verkoop rekeningkaarten
		/// </summary>
		/// <returns></returns>
		public BaseEntityCollection GetAllVerkoop()
		{
			RekeningkaartCollection result = new RekeningkaartCollection();
			foreach (CommonTypes.Entities.Rekeningkaart r in Rekeningschema)
			{
				if (r.Type == RekeningkaartType.Grootboek)
				{
					result.Add(r);
				}
				if (r.Type == RekeningkaartType.Verkoop)
				{
					result.Add(r);
				}
			}
			return result;
		}

		/// <summary>
		/// Creeert een specifieke systeemrekening
		/// </summary>
		/// <returns></returns>
		internal CommonTypes.Entities.Rekeningkaart MaakOverboekKaart()
		{
			CommonTypes.Entities.Rekeningkaart r = _GetFirstType(RekeningkaartType.Overboek);
			if (r == null)
			{
				B36 basecode = new B36("99998");
				r = CreateEmptyItem();
				r.BalansVW = BalansVW.Balans;
				r.BTWCode = new B36(0L);
				r.Code = basecode;
				r.DefaultDesc = "";
				r.Deleted = 0;
				r.Description = "Overboekingsrekening";
				r.ID = 0;
				r.SubType = RekeningkaartSubtype.Binnenland;
				r.Type = RekeningkaartType.Overboek;
				int times = 0;
				while (IsDuplicate(r))
				{
					// rekeningnummer bestaat al, zoek een nieuwe code
					String newCode = basecode.ToString().PadLeft(basecode.ToString().Length+1, '9');
					r.Code = new B36(newCode);
					times++;
					if(times == 10)
						return null;
				}
				_Insert(r, false);
			}

			return r;
		}
		/// <summary>
		/// Creeert een specifieke systeemrekening
		/// </summary>
		/// <returns></returns>
		internal CommonTypes.Entities.Rekeningkaart MaakOpeningsbalansKaart()
		{
			CommonTypes.Entities.Rekeningkaart r = _GetFirstType(RekeningkaartType.Openingsbalans);
			if (r == null)
			{
				B36 basecode = new B36("99999");
				r = CreateEmptyItem();
				r.BalansVW = BalansVW.Balans;
				r.BTWCode = new B36(0L);
				r.Code = basecode;
				r.DefaultDesc = "";
				r.Deleted = 0;
				r.Description = "Openingsbalans";
				r.ID = 0;
				r.SubType = RekeningkaartSubtype.Binnenland;
				r.Type = RekeningkaartType.Openingsbalans;
				int times = 0;
				while (IsDuplicate(r))
				{
					// rekeningnummer bestaat al, zoek een nieuwe code
					String newCode = basecode.ToString().PadRight(basecode.ToString().Length+1, '9');
					r.Code = new B36(newCode);
					times++;
					if(times == 10)
						return null;
				}
				_Insert(r, false);
			}

			return r;
		}

		/// <summary>
		/// Creeert een specifieke systeemrekening
		/// </summary>
		/// <returns></returns>
		internal CommonTypes.Entities.Rekeningkaart MaakVerkoopSplitsingKaart()
		{
			CommonTypes.Entities.Rekeningkaart r = _GetFirstType(RekeningkaartType.VerkoopSplitsing);
			if (r == null)
			{
				//maak Verkoop Kaart:
				B36 basecode = new B36("9999D");
				r = CreateEmptyItem();
				r.BalansVW = BalansVW.Balans;
				r.BTWCode = new B36(0L);
				r.Code = basecode;
				r.DefaultDesc = "";
				r.Deleted = 0;
				r.Description = "Verkoop Splitsing";
				r.ID = 0;
				r.SubType = RekeningkaartSubtype.Binnenland;
				r.Type = RekeningkaartType.VerkoopSplitsing;
				int times = 0;
				while (IsDuplicate(r))
				{
					// rekeningnummer bestaat al, zoek een nieuwe code
					String newCode = basecode.ToString().PadLeft(basecode.ToString().Length+1, '9');
					r.Code = new B36(newCode);
					times++;
					if(times == 10)
						return null;
				}
				_Insert(r, false);
			}

			return r;
		}

		/// <summary>
		/// Creeert een specifieke systeemrekening
		/// </summary>
		/// <returns></returns>
		internal CommonTypes.Entities.Rekeningkaart MaakMutatieverslag()
		{
			CommonTypes.Entities.Rekeningkaart r = _GetFirstType(RekeningkaartType.Mutatieverslag);
			if (r == null)
			{
				B36 basecode = new B36("0");
				r = CreateEmptyItem();
				r.BalansVW = BalansVW.Anders;
				r.BTWCode = new B36(0L);
				r.Code = basecode;
				r.DefaultDesc = "Mutatieverslag";
				r.Deleted = 0;
				r.Description = "Mutatieverslag";
				r.ID = 0;
				r.SubType = RekeningkaartSubtype.Binnenland;
				r.Type = RekeningkaartType.Mutatieverslag;
				_Insert(r, true);
			}

			return r;
		}

		/// <summary>
		/// Creeert een specifieke systeemrekening
		/// </summary>
		/// <returns></returns>
		internal CommonTypes.Entities.Rekeningkaart MaakInkoopSplitsingKaart()
		{
			CommonTypes.Entities.Rekeningkaart r = _GetFirstType(RekeningkaartType.InkoopSplitsing);
			if (r == null)
			{
				B36 basecode = new B36("9999C");
				r = CreateEmptyItem();
				r.BalansVW = BalansVW.Balans;
				r.BTWCode = new B36(0L);
				r.Code = basecode;
				r.DefaultDesc = "";
				r.Deleted = 0;
				r.Description = "Inkoop Splitsing";
				r.ID = 0;
				r.SubType = RekeningkaartSubtype.Binnenland;
				r.Type = RekeningkaartType.InkoopSplitsing;
				int times = 0;
				while (IsDuplicate(r))
				{
					// rekeningnummer bestaat al, zoek een nieuwe code
					String newCode = basecode.ToString().PadLeft(basecode.ToString().Length+1, '9');
					r.Code = new B36(newCode);
					times++;
					if(times == 10)
						return null;
				}
				_Insert(r, true);
			}

			return r;
		}

		/// <summary>
		/// Finds the first non-deleted card of a type, ordered by ParentID ascending and then Code
		/// descending. The card with the lowest parent id wins, and among cards under the same
		/// parent the highest code wins. Null when none exists.
		/// </summary>
		internal CommonTypes.Entities.Rekeningkaart _GetFirstType(RekeningkaartType type)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.RekType, (int)type, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.OrderBy.Add(new OrderBy(ClauseEntity.ParentID, CommonTypes.Clauses.Direction.Ascending));
			q.OrderBy.Add(new OrderBy(ClauseEntity.Code, CommonTypes.Clauses.Direction.Descending));

			RekeningkaartCollection cc = _Select(q, 1);
			if (cc.Count == 0)
				return null;
			return cc[0];
		}
		
		/// <summary>
		/// Gets the first rekeningkaart found with specified type.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public CommonTypes.Entities.Rekeningkaart GetFirstType(RekeningkaartType type)
		{
			return _GetFirstType(type);
		}

		/// <summary>
		/// Flushes the cache.
		/// </summary>
		public void ClearCache()
		{
			if (Cache != null)
			{
				Cache.Clear();
			}

			if (_schema != null)
			{
				_schema.Clear();
			}

			//ook de artikelen en de mutaties resetten
			Administratie.Artikelen.ClearCache();
			Administratie.Mutatie.ClearCache();
		}

		/// <summary>
		/// Voegt nieuwe object toe aan cache
		/// </summary>
		/// <param name="item"></param>
		internal override void AddToCache(CommonTypes.Entities.Rekeningkaart item)
		{
			if (FindCode(item.Code, Cache) == null)
			{
				//om te sorteren belist er voor plaatsen:
				for (int i = 0; i < Cache.Count; i++)
				{
					if (Cache[i].Code > item.Code)
					{
						Cache.Insert(i,item);
						CacheIndex = null;
						return;
					}
				}
				Cache.Add(item);
				CacheIndex = null;
			}
		}

		/// <summary>
		/// The parent is resolved through Select, so a code that is missing or deleted gives false.
		/// </summary>
		public bool IsDescendant(B36 parentCode,CommonTypes.Entities.Rekeningkaart child)
		{
			CommonTypes.Entities.Rekeningkaart parent = Select(parentCode);
			return (parent != null) && IsDescendant(parent,child);
		}

		/// <summary>
		/// Geeft aan of de rekeningkaart gezocht moet worden in een bepaalde rekeningkaart.
		/// </summary>
		/// <param name="parent">de rekeningkaart</param>
		/// <param name="child">de rekeningkaart</param>
		/// <returns></returns>
		public bool IsDescendant(CommonTypes.Entities.Rekeningkaart parent, CommonTypes.Entities.Rekeningkaart child)
		{
			if (child == null)
				return false;

			if (CacheIndex == null)
				CacheIndex = Cache.BuildIndex();

			Index parentIndex = CacheIndex.Find(parent.ID);
			Index childIndex = CacheIndex.Find(child.ID);

			if (parentIndex == null)
				return false;

			while((childIndex != null) && (childIndex.ID != 0))
			{
				if (childIndex.ID == parentIndex.ID)
					return true;
				childIndex = childIndex.Parent;
			}
			return false;
		}

		protected override CommonTypes.Entities.Rekeningkaart FindInCache(int id)
		{
			if (Cache != null)
				return Cache.Find(id);

			return null;
		}

		/// <summary>
		/// Binary search over a list sorted by Code, narrowing the half-open range [min, max) until
		/// fewer than five items remain, then scanning them in order. Example with 20 items and the
		/// match at index 13: m=10 gives min=10, m=15 gives max=15, m=12 gives min=12, and the scan
		/// of 12 to 14 finds it.
		/// </summary>
		protected static CommonTypes.Entities.Rekeningkaart FindCode(B36 code, RekeningkaartCollection items)
		{
			if (code == null)
				return null;

			int min = 0;
			int max = items.Count;
			while ((max-min) >= 5)
			{
				int m = (min+max)/2;
				if (items[m].Code.Value == code.Value)
				{
					return items[m];
				}

				if (items[m].Code > code)
					max = m;
				else
					min = m;
			}
			
			for (int i=min; i< max; i++)
			{
				if (items[i].Code.Value == code.Value)
				{
					return items[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Same as the base empty item, with ParentID set so the new card sits under that parent.
		/// </summary>
		public new CommonTypes.Entities.Rekeningkaart CreateEmptyItem(int parentId)
		{
			CommonTypes.Entities.Rekeningkaart r = base.CreateEmptyItem();
			r.ParentID = parentId;
			return r;
		}

		/// <summary>
		/// Verwijdert een collection objectcode.
		/// </summary>
		/// <param name="codes">De te verwijderen codes.</param>
		/// <param name="deletedBy">Aangeven wie de rekening wil verwijderen.</param>
		/// <returns>DeleteResult</returns>
		internal DeleteResult Delete(B36Collection codes, DeletedBy deletedBy)
		{
			RekeningkaartCollection rkc = Select(codes);
			if (rkc.Count == 0)
			{
				return new DeleteResult(0);
			}

			//remove rekeningkaarten uit de DebCred rapport:
			Administratie.Rapport.RemoveRekeningkaart(codes);

			((RekeningkaartTableBase)DLTable).FlagDelete(codes);//DBEvents within trx
			((RekeningkaartTableBase)DLTable).MoveOrphans();

			PostUpdate(new RekeningkaartCollection(rkc.IDs), Action.Delete);

			return new DeleteResult(codes.Count);
		}

		/// <summary>
		/// Verwijdert een object code.
		/// </summary>
		/// <param name="code">De te verwijderen code.</param>
		/// <param name="deletedBy">Aangeven wie de rekening wil verwijderen.</param>
		/// <returns>DeleteResult</returns>
		internal DeleteResult Delete(B36 code, DeletedBy deletedBy)
		{
			return Delete(new B36Collection(code), deletedBy);
		}

		/// <summary>
		/// Insert/update rekeningkaart.
		/// </summary>
		/// <param name="item">De op te slaan rekeningkaart.</param>
		internal override void PreUpdate(CommonTypes.Entities.Rekeningkaart item, Action action)
		{
			if ((action == Action.Delete) && (item != null))
			{
				//remove rekening from DCRekeningen:
				Administratie.Rapport.RemoveRekeningkaart(item.Code);

				//alle onderliggende subrekeningkaarten verplaatsen naar de parent Rekeningen
				MoveToParent(item.ID, item.ParentID);
			}

			base.PreUpdate(item, action);
		}

		/// <summary>
		/// Loads every non-deleted card in code order, feeds them to the cache and returns them.
		/// </summary>
		public RekeningkaartCollection LoadAll()
		{
			Query q = new Query();

			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

			q.OrderBy.Add(new OrderBy(ClauseEntity.Code));

			RekeningkaartCollection rc = Select(q);
			AddToCache(rc);
			return rc;
		}

		/// <summary>
		/// Fills the caller's collection in code order, as Rekeningschema relies on, and still
		/// feeds the cache.
		/// </summary>
		public void LoadAll(RekeningkaartCollection col)
		{
			//clear just this collection, not the cache
			col.Clear();

			Query q = new Query();

			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

			q.OrderBy.Add(new OrderBy(ClauseEntity.Code));

			RekeningkaartCollection rc = Select(q);
			foreach (CommonTypes.Entities.Rekeningkaart r in rc)
			{
				col.Add(r);
			}
			AddToCache(rc);
		}

		/// <summary>
		/// Sets one field from its lowercase display name. Code fields are left as they are when
		/// the value is empty or fails B36.IsValid, and enum fields are parsed as ints. A name
		/// containing "/" is split at the first slash into a document element and a path: for
		/// "x/a/b", element "x" of the card gets path "a/b" set to the value, when that element is
		/// not null.
		/// </summary>
		public new void FromDisplayString(CommonTypes.Entities.Rekeningkaart r, String entityName, String value)
		{
			switch (entityName)
			{
				//handle all text fields:
				case "defaulttgr": 
					if (value.Length > 0 && B36.IsValid(value))
						r.DefaultTgr = new B36(value);
				break;
				case "balansvw": r.BalansVW = (BalansVW)MelriNor.Conversions.StringToInt(value); break;
				case "btwcode": 
					if (value.Length > 0 && B36.IsValid(value))
						r.BTWCode = new B36(value);
				break;
				case "code": 
					if (value.Length > 0 && B36.IsValid(value))
						r.Code = new B36(value); 
				break;
				case "defaultdesc": r.DefaultDesc = value; break;
				case "description": r.Description = value; break;
				case "type": r.Type = (RekeningkaartType)MelriNor.Conversions.StringToInt(value); break;
				case "subtype": r.SubType = (RekeningkaartSubtype)MelriNor.Conversions.StringToInt(value); break;
			}

			if (entityName.Contains("/"))
			{
				int i = entityName.IndexOf("/", StringComparison.OrdinalIgnoreCase);
				string elementName = entityName.Substring(0, i);
				string xpath = entityName.Substring(i+1);
				Document d = (Document)r[elementName];
				if (d != null)
				{
					d.Root.CreatePath(xpath, value);
				}
			}
		}

		/// <summary>
		/// Single-code form of the range query; null when the code matches no non-deleted card.
		/// </summary>
		public CommonTypes.Entities.Rekeningkaart SelectRekeningkaartAndMutaties(
			B36 code, List<OrderBy> orderBys, string outputValuta)
		{
			RekeningkaartCollection rkc = 
				SelectRekeningkaartAndMutaties(code, code, "", orderBys, outputValuta);
			if (rkc.Count == 0)
				return null;

			return rkc[0];
		}

		/// <summary>
		/// Same as the previous overload with a mutation filter passed through.
		/// </summary>
		public CommonTypes.Entities.Rekeningkaart SelectRekeningkaartAndMutaties(
			B36 code, String mutatieFilter, List<OrderBy> orderBys, String outputValuta)
		{
			RekeningkaartCollection rkc = 
				SelectRekeningkaartAndMutaties(code, code, mutatieFilter, orderBys, outputValuta);
			if (rkc.Count > 0)
				return rkc[0];

			return null;
		}

		/// <summary>
		/// Haalt alle rekeningkaarten met codes van min->max op en alle gerelateerde mutaties.
		/// </summary>
		/// <param name="min">Minimum code.</param>
		/// <param name="max">Maximum code.</param>
		/// <param name="mutatieFilter">Selecteert de te tonen mutaties.</param>
		/// <param name="orderBys">De sortering van de mutaties.</param>
		/// <returns></returns>
		public RekeningkaartCollection SelectRekeningkaartAndMutaties(
			B36 min, B36 max, String mutatieFilter, List<OrderBy> orderBys, string outputValuta)
		{
			//Query rekeningkaarten ophalen:
			Query q = new Query();
			if (min == max)
			{
				q.Clauses.InnerClause.Add(
					new Clause(ClauseEntity.Code, min.Value, ClauseMatchType.Equals));
			}
			else
			{
				q.Clauses.InnerClause.Add(
					new Clause(ClauseEntity.Code, min.Value, ClauseMatchType.GreaterThanOrEqual));
				q.Clauses.InnerClause.Add(
					new Clause(ClauseEntity.Code, max.Value, ClauseMatchType.LessThanOrEqual));
			}
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

			q.OrderBy.Add(new OrderBy(ClauseEntity.Code));

			RekeningkaartCollection rkc = _Select(q);

			//voor elke rekening de mutaties ophalen:
			int aantalRk = 0;
			foreach (CommonTypes.Entities.Rekeningkaart r in rkc)
			{
				aantalRk ++;
				this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999,
					r.Code + " " + r.Description);
				if (r != null)
					LoadMutaties(r, mutatieFilter, orderBys, outputValuta);
			}
			LoadDebCredDetails(rkc);
			return rkc;
		}

		/// <summary>
		/// Two passes. The first collects the distinct codes of debtor and creditor cards, both the
		/// cards themselves and the Rek and Tgr cards of their mutations. The second fetches those
		/// DebCred rows in one query and assigns them.
		/// </summary>
		public void LoadDebCredDetails(RekeningkaartCollection rc)
		{
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999,
				"Debiteur gegevens laden");

			//creeer en fill een collection met de debcreds in deze lijst
			UniqueB36Collection debCreds = new UniqueB36Collection();
			foreach (CommonTypes.Entities.Rekeningkaart r in rc)
			{
				if ((r.Type == RekeningkaartType.Debiteur) ||
					(r.Type == RekeningkaartType.Crediteur))
					debCreds.Add(r.Code);

				foreach (CommonTypes.Entities.Mutatie m in r.Mutaties)
				{
					if (m.Rek != null)
					{
						if ((m.Rek.Type == RekeningkaartType.Debiteur) ||
							(m.Rek.Type == RekeningkaartType.Crediteur))
							debCreds.Add(m.Rek.Code);
					}
					if (m.Tgr != null)
					{
						if ((m.Tgr.Type == RekeningkaartType.Debiteur) ||
							(m.Tgr.Type == RekeningkaartType.Crediteur))
							debCreds.Add(m.Tgr.Code);
					}
				}
			}

			//haal een lijst met debcreds op en stop deze in rekeningenkaarten/mutaties
			//voor een verantwoord aantal debcreds haal eem op
			if (debCreds.Count > 0)
			{
				Query q = new Query();
				q.Clauses.InnerClause.Add(
					new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
				// A single code uses an equality clause and several codes use a list match.
				if (debCreds.Count == 1)
					q.Clauses.InnerClause.Add(
						new Clause(ClauseEntity.Code, debCreds.Values[0], ClauseMatchType.Equals));
				else
					q.Clauses.InnerClause.Add(
						new Clause(ClauseEntity.Code, debCreds.Values, ClauseMatchType.ListMatch));

				// Ascending code order is required by the BinaryFind calls below.
				q.OrderBy.Add(
					new OrderBy(ClauseEntity.Code, CommonTypes.Clauses.Direction.Ascending));

				DebCredCollection dcc = Administratie.DebCred._Select(q);

				//loop door alle objecten, en maak de debcred rekeningen
				foreach (CommonTypes.Entities.Rekeningkaart r in rc)
				{
					if ((r.Type == RekeningkaartType.Debiteur) ||
						(r.Type == RekeningkaartType.Crediteur))
						r.DebCred = dcc.BinaryFind(r.Code);

					// When both Rek and Tgr are debtor or creditor cards, m.DebCred ends up
					// holding the Tgr match, because that assignment runs last.
					foreach (CommonTypes.Entities.Mutatie m in r.Mutaties)
					{
						if (m.Rek != null)
						{
							if ((m.Rek.Type == RekeningkaartType.Debiteur) ||
								(m.Rek.Type == RekeningkaartType.Crediteur))
								m.Rek.DebCred = m.DebCred = dcc.BinaryFind(m.Rek.Code);
						}
						if (m.Tgr != null)
						{
							if ((m.Tgr.Type == RekeningkaartType.Debiteur) ||
								(m.Tgr.Type == RekeningkaartType.Crediteur))
								m.Tgr.DebCred = m.DebCred = dcc.BinaryFind(m.Tgr.Code);
						}
					}
				}
			}
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999,
				"Debiteur gegevens geladen");
		}

		/// <summary>
		/// Loads with an empty mutation filter.
		/// </summary>
		public void LoadMutaties(
			CommonTypes.Entities.Rekeningkaart r, List<OrderBy> orderBys, string outputValuta)
		{
			LoadMutaties(r, "", orderBys, outputValuta);
		}

		/// <summary>
		/// Replaces the card's mutations, including sub-accounts (processHierarchy is true), and
		/// recalculates its balance from them.
		/// </summary>
		public void LoadMutaties(
			CommonTypes.Entities.Rekeningkaart r, String mutatieFilter, 
			List<OrderBy> orderBys, string outputValuta)
		{
			r.Mutaties = SelectMutaties(r.Code, mutatieFilter, true, orderBys, outputValuta);
			r.RecalculateSaldo();
		}

		/// <summary>
		/// Reads the filters/bedrag node from the filter XML for the amount filter and converts the
		/// rest of the filter into clauses with FiltersToCC.
		/// </summary>
		public CommonTypes.Entities.Rekeningkaart SelectRekeningkaartAndMutaties(
			B36 code, String mutatieFilter, bool processHierarchy, 
			List<OrderBy> orderBys, string outputValuta)
		{
			Document mf = new Document(mutatieFilter, "<filters />");
			Node bedragFilter = mf.SelectSingleNode("filters/bedrag");
			return SelectRekeningkaartAndMutaties(
				code, Administratie.Mutatie.FiltersToCC(mutatieFilter, outputValuta), 
				processHierarchy, orderBys, outputValuta, bedragFilter);
		}

		/// <summary>
		/// Works on r.Clone() rather than the instance Select returned, which may come from Cache,
		/// before attaching mutations to it. Debtor and creditor cards get their DebCred from an
		/// exact code query. A cancel request returns the card with no mutations loaded.
		/// </summary>
		public CommonTypes.Entities.Rekeningkaart SelectRekeningkaartAndMutaties(
			B36 code, ClauseCollection queryMutaties, 
			bool processHierarchy, 
			List<OrderBy> orderBys, string outputValuta, Node bedragFilter)
		{
			CommonTypes.Entities.Rekeningkaart r = Select(code);
			if (r == null)
				return null;

			if (r != null)
				r = r.Clone();

			//bij een debcred rekening moeten er eigenlijk ook alle mutaties meegenomen worden,
			//van de debcred onderdelen zelf, echter voorlopig is dat er te veel voor, dus we doen 
			//alleen een directe query, en een debcred query.
			if ((r.Type == RekeningkaartType.Debiteur) ||
				(r.Type == RekeningkaartType.Crediteur))
			{
				Query q = new Query();
				q.Clauses.InnerClause.Add(
					new Clause(ClauseEntity.Code, r.Code.Value, ClauseMatchType.Equals));
				q.Clauses.InnerClause.Add(new Clause(
					ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
				DebCredCollection dcc = Administratie.DebCred._Select(q);
				if (dcc.Count > 0)
				{
					r.DebCred = dcc[0];
				}
			}

			if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
				return r;

			if (r != null)
			{
				r.Mutaties = 
					SelectMutaties(r.Code, queryMutaties, processHierarchy, orderBys, outputValuta, bedragFilter);
				foreach (CommonTypes.Entities.Mutatie m in r.Mutaties)
				{
					m.Container = r;
				}
				r.RecalculateSaldo();
			}

			return r;
		}

		/// <summary>
		/// Haalt alle mutaties van een rekeningkaart op.
		/// </summary>
		/// <param name="rk">Code van de rekeningkaart.</param>
		/// <param name="mutatieFilter">Selecteert de te tonen mutaties.</param>
		/// <returns></returns>
		internal MutatieCollection SelectMutaties(
			B36 rk, String mutatieFilter, bool processHierarchy, 
			List<OrderBy> orderBys, string outputValuta)
		{
			Document mf = new Document(mutatieFilter, "<filters />");
			bool verwijderd = mf.GetText("filters/status").ToUpper(
				System.Globalization.CultureInfo.InvariantCulture).Contains("X");
			Node bedragFilter = mf.SelectSingleNode("filters/bedrag");
			return SelectMutaties(
				rk, Administratie.Mutatie.FiltersToCC(mutatieFilter, outputValuta), 
				processHierarchy, orderBys, verwijderd, outputValuta, bedragFilter);
		}

		/// <summary>
		/// Haalt alle mutaties van een rekeningkaart op.
		/// </summary>
		/// <param name="rk">Code van de rekeningkaart.</param>
		/// <param name="queryMutaties">Selecteert de te tonen mutaties.</param>
		/// <returns></returns>
		internal MutatieCollection SelectMutaties(
			B36 rk, ClauseCollection queryMutaties, bool processHierarchy, 
			List<OrderBy> orderBys, string outputValuta, Node bedragFilter)
		{
			return SelectMutaties(rk, queryMutaties, processHierarchy, 
			        orderBys, false, outputValuta, bedragFilter);
		}

		/// <summary>
		/// Haalt alle mutaties van een rekeningkaart op.
		/// </summary>
		/// <param name="rk">Code van de rekeningkaart.</param>
		/// <param name="queryMutaties">Selecteert de te tonen mutaties.</param>
		/// <returns></returns>
		internal MutatieCollection SelectMutaties(
			B36 rk, ClauseCollection queryMutaties, bool processHierarchy, 
			List<OrderBy> orderBys, bool useDateFromClauses, 
			string outputValuta, Node bedragFilter)
		{
			Query q = new Query();

			ClauseCollection algemeen = new ClauseCollection();
			algemeen.ClauseType = ClauseCombinationType.Or;

			ClauseCollection queryRek = new ClauseCollection();
			// For rk "0" no account clause is added, so the account does not restrict the query.
			if (rk.ToString() != "0") 
			{
				if (processHierarchy)
				{
					CommonTypes.Entities.Rekeningkaart r = 
						Administratie.Rekeningschema.Rekeningschema.FindCode(rk.ToString());
					if (r != null)
					{
						Index i = Administratie.Rekeningschema.RekeningschemaIndex.Find(r.ID);
						// A card with children in the schema index is matched together with its
						// sub-accounts; a leaf card, or one not found in the schema, is matched
						// exactly.
						if ((i != null) && (i.Children.Count > 0))
						{
							queryRek.InnerClause.Add(new Clause(
								ClauseEntity.Rek, rk.Value, ClauseMatchType.SubItemMatch));		
						}
						else
						{
							queryRek.InnerClause.Add(new Clause(
							ClauseEntity.Rek, rk.Value, ClauseMatchType.Equals));			
						}
					}
					else
					{
						queryRek.InnerClause.Add(new Clause(
							ClauseEntity.Rek, rk.Value, ClauseMatchType.Equals));
					}
				}
				else
				{
					queryRek.InnerClause.Add(new Clause(
						ClauseEntity.Rek, rk.Value, ClauseMatchType.Equals));
				}
			}
			// A code missing from the schema yields an empty result before any query runs.
			CommonTypes.Entities.Rekeningkaart rm = 
				Administratie.Rekeningschema.Rekeningschema.FindCode(rk.ToString());
			if (rm == null)
			{
				return new MutatieCollection();
			}

			// For a VAT card, its own non-zero VAT code is collected, plus those of its VAT-type
			// descendants when processHierarchy is set. The list is ORed with the account match.
			if (rm.Type == RekeningkaartType.BTW)
			{
				// nu zoek alle rekeningen met hetzelfde btw/saldo:
				UniqueStringCollection col = new UniqueStringCollection();
				if (rm.BTWCode != null && rm.BTWCode.Value != 0)
				{
					col.Add(rm.BTWCode.ToString());
				}
				if (processHierarchy)
				{
					Index i = Administratie.Rekeningschema.RekeningschemaIndex.Find(rm.ID);
					if (i != null)
					{
						foreach (Index n in i.AllItems)
						{
							CommonTypes.Entities.Rekeningkaart r = (CommonTypes.Entities.Rekeningkaart)n.Item;
							if (r.Type == RekeningkaartType.BTW && r.BTWCode != null && r.BTWCode.Value != 0)
							{
								col.Add(r.BTWCode.ToString());
							}
						}
					}
				}
				if (col.Count > 0)
				{
					algemeen.InnerClause.Add(new Clause(
						ClauseEntity.BTWCode, (StringCollection)col, ClauseMatchType.ListMatch));
				}
			}

			if (!queryRek.IsEmpty())
			{
				algemeen.InnerClauses.Add(queryRek);
			}
			
			//maak ook die mutaties bij waarbij deze rk tgr is.  voor dit zodele te doen
			//moeten we alle filters omkeren.
			ClauseCollection queryRkT = queryRek.Clone();
			foreach (Clause c in queryRkT.AllClauses)
			{
				if (c.Entity == ClauseEntity.Rek)
				{
					c.Entity = ClauseEntity.TgrNr;
				}
				else if (c.Entity == ClauseEntity.TgrNr)
				{
					c.Entity = ClauseEntity.Rek;
				}
			}
			
			algemeen.InnerClauses.Add(queryRkT);

			// Works on a clone because the original queryMutaties, Status clauses included, is
			// passed to SetFactuurStatus later.
			ClauseCollection queryMutatiesClone = queryMutaties.Clone();
			
			//besnoeit de query:
			StringCollection cc = new StringCollection();
			// Status values are taken out of the database query and applied after
			// SetFactuurStatus, against (int)m.Status.
			foreach (Clause c in queryMutatiesClone.AllClauses)
			{
				if (c.Entity == ClauseEntity.Status)
				{
					cc.Add(c.Value);
				}
			}
			queryMutatiesClone.RemoveClause(ClauseEntity.Status);


			q.Clauses.InnerClauses.Add(algemeen);
			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.Clauses.InnerClauses.Add(queryMutatiesClone);
			q.Clauses.ClauseType = ClauseCombinationType.And;

			// Mutations are sorted by date unless the caller supplies its own ordering.
			if (orderBys == null)
			{
				q.OrderBy.Add(new OrderBy(ClauseEntity.Datum));
			}
			else
			{
				foreach (OrderBy o in orderBys)
				{
					q.OrderBy.Add(o);
				}
			}
			if(Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
				return new MutatieCollection();
			MutatieCollection mc = Administratie.Mutatie._Select(q);

			//fix eventueel objecten die van tpe tgr en rekening omgekeerd zijn		
			for (int i=0; i < mc.Count; i++)
			{
				CommonTypes.Entities.Mutatie m = mc[i];

				// Missing Rek or Tgr cards are looked up in the schema by number. A mutation that
				// still lacks either one is kept without any swap or amount change.
				if (m.Tgr == null) m.Tgr = Administratie.Rekeningschema.Select(m.TgrNr);
				if (m.Rek == null) m.Rek = Administratie.Rekeningschema.Select(m.RekNr);

				if (m.Rek == null || m.Tgr == null)
				{
					continue;
				}

				//alleen tegenrekening mutaties binnen dit surplustype aanpassen, als conversie rekening
				//niet binnen deze type hierarchie ligt.
				if (m.Tgr != null && IsDescendant(rk, m.Tgr))
				{
					m.Swap();
				}

				//sales en purchase invoices moeten uit gesplitst worden:
				if (rm.Type == RekeningkaartType.BTW)
				{
					//hou enkel mutaties bij die gerelateerd zijn aan rekening rk
					//in andere geval gaat de btw door het tgr ipv btw rekening
					if (!IsDescendant(rk, m.Rek) && !IsDescendant(rk, m.Tgr) && m.Tgr.BTWCode.Value != 0)
					{
						m.Swap();
					}
					Money bedr = m.Bedrag - m.Btw;
					m.Bedrag = m.Btw;
					m.Btw = bedr;
				}
				else if (m.Rek != null 
					&& m.Rek.BTWCode != null 
					&& m.Rek.BTWCode.Value != 0
					&& m.Rek.Type != RekeningkaartType.BTW)
				{
					m.Bedrag = m.Bedrag - m.Btw;
				}
			}
			//filter dan nog eens extra als we amounts nodig hebben
			if (bedragFilter != null)
			{
				string numFilter = bedragFilter.Text;

				if (numFilter.Length > 0)
				{
					Money min = new Money(0);
					Money max = new Money(0);

					//interval
					string[] v = numFilter.Split("-".ToCharArray());
					if (v.Length == 1)
					{
						min = Administratie.StringToMoney(v[0], outputValuta);
						max = Administratie.StringToMoney(v[0], outputValuta);
					}
					else if (v.Length > 1)
					{
						min = Administratie.StringToMoney(v[0], outputValuta);
						if (v[1].Length == 0)
							max = new Money(Decimal.MaxValue);
						else
							max = Administratie.StringToMoney(v[1], outputValuta);
					}

					// Runs backwards so RemoveAt does not shift unvisited items. The continue
					// stops a removed item from being tested against max.
					for (int i = mc.Count-1; i >= 0; i--)
					{
						//uitfilteren:
						//loop door bedrag heen en kijk of het in de range valt
						if (min.Code == Administratie.AdminValuta)
						{
							if (Math.Round(mc[i].AbsBedrag.Value, 2, MidpointRounding.AwayFromZero) < Math.Round(min.Value , 2, MidpointRounding.AwayFromZero))
							{
								mc.RemoveAt(i);
								continue;
							}
						}
						else
						{
							// When a bound is in another currency than the administration's, the
							// mutation amount is converted to that currency before the comparison.
							if (Math.Round(Administratie.ConvertValuta(mc[i].AbsBedrag, min.Code).Value,2, MidpointRounding.AwayFromZero) < Math.Round(min.Value,2, MidpointRounding.AwayFromZero))
							{
								mc.RemoveAt(i);
								continue;
							}
						}

						if (max.Code == Administratie.AdminValuta)
						{
							if (Math.Round(mc[i].AbsBedrag.Value,2 , MidpointRounding.AwayFromZero) > Math.Round(max.Value ,2, MidpointRounding.AwayFromZero))
							{
								mc.RemoveAt(i);
							}
						}
						else
						{
							if (Math.Round(Administratie.ConvertValuta(mc[i].AbsBedrag, max.Code).Value,2, MidpointRounding.AwayFromZero) > Math.Round(max.Value,2,MidpointRounding.AwayFromZero)) 
							{
								mc.RemoveAt(i);
							}
						}
					}
				}
			}
			
			// On cancel, the collection is returned without invoice status or currency conversion.
			if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
				return mc;
			Administratie.Mutatie.SetFactuurStatus(mc, queryMutaties, useDateFromClauses);
			Administratie.Mutatie.ConvertValuta(mc, outputValuta);

			//gooi resultaat rekeningkaarten weg die niet voldoen aan de PartNumber check
			if (cc.Count > 0)
			{
				MutatieCollection filteredMC = new MutatieCollection();
				foreach (CommonTypes.Entities.Mutatie m in mc)
				{
					if (cc.Contains(((int)m.Status).ToString(
						System.Globalization.CultureInfo.InvariantCulture)))
					filteredMC.Add(m);
				}
				return filteredMC;
			}
			return mc;
		}

		/// <summary>
		/// An unknown id gives false.
		/// </summary>
		public bool RekeningkaartInUse(int id)
		{
			CommonTypes.Entities.Rekeningkaart r = _Select(id);
			return ((r != null) && (RekeningkaartInUse(r.Code)));
		}

		/// <summary>
		/// A code used by mutations counts as in use, unless GetDoubleCodes lists it, in which case
		/// the result is false.
		/// </summary>
		internal bool RekeningkaartInUse(B36 code)
		{
			bool result = false;
			result = Administratie.Mutatie.RekeningkaartInUse(code);

			//als de code double is, moet je hem niet als 'inuse' beschouwen:
			if (result && GetDoubleCodes().Contains(code))
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Geeft aan of de parprimarykey een circular reference zou genereren
		/// in de hierarchie.
		/// </summary>
		/// <returns></returns>
		public bool CheckCircleRef(CommonTypes.Entities.Rekeningkaart r)
		{
			return (CheckCircleRef(r.ID, r.ParentID));
		}
			
		/// <summary>
		/// Geeft aan of de parprimarykey een circular reference zou genereren
		/// in de hierarchy.
		/// </summary>
		/// <param name="id">primarykey</param>
		/// <param name="parentID">parprimarykey</param>
		/// <returns></returns>
		public bool CheckCircleRef(int id, int parentID)
		{
			if (id != 0)
			{
				if (((RekeningkaartTableBase)DLTable).GetForbiddenIDs(id, false).Contains(parentID)) 
					return false;
				return true;
			}
			return true;
		}

		/// <summary>
		/// True when another non-deleted card, with a different ID, has the same code. For a new
		/// card with ID 0, any non-deleted card with that code counts.
		/// </summary>
		public override bool IsDuplicate(CommonTypes.Entities.Rekeningkaart item)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.Code, item.Code.Value, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, item.ID, ClauseMatchType.NotEqual));

			if (SelectID(q, 1).Count > 0)
				return true;

			return false;
		}

		/// <summary>
		/// Rebuilds the parent/child table in the data layer and empties Cache, since cached cards
		/// may describe the old hierarchy.
		/// </summary>
		public void RebuildRekeningkaartSubRekeningkaartTable()
		{
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999,"Herstel rekeningschema hierarchie");

			((RekeningkaartTableBase)DLTable).RebuildRekeningkaartSubRekeningkaartTable();

			Cache.Clear();
		}

		/// <summary>
		/// Takes the action from the text after the first "_" in the event code, as written by
		/// PostUpdate ("rekeningkaart_" plus the action). Without a suffix it defaults to Reload. A
		/// delete clears all caches before the base class handles the event.
		/// </summary>
		public override void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
		{
			Action a = Action.Reload;
			String[] parts = de.EventCode.Split("_".ToCharArray());
			if (parts.Length > 1)
				a = TranslateAction(parts[1]);

			if (a == Action.Delete)
			{
				this.ClearCache();
			}

			base.HandleDBEvent(de);
		}

		/// <summary>
		/// Inserts go into Cache, while updates and deletes clear every cache. Unless BulkInsert is
		/// set, the hierarchy table is rebuilt, and on non-deletes mutations and articles are told
		/// the affected codes. The event is then recorded, listeners are notified, and the final
		/// ClearCache leaves all caches empty so the next access reloads.
		/// </summary>
		internal override void PostUpdate(RekeningkaartCollection items, Action action)
		{
			switch (action)
			{
				case Action.Insert:
					//voeg nieuwe nieuwe objecten toe aan de cache
					foreach (CommonTypes.Entities.Rekeningkaart r in items)
					{
						if (r != null)
						{
							AddToCache(r);
						}
					}
					break;
				case Action.Update:
				case Action.Delete:
					ClearCache();
					break;
			}

			if (_schema != null)
			{
				_schema.Clear();
			}

			//the database has been commited
			if ((items.Count > 0) && (!BulkInsert))
			{
				((RekeningkaartTableBase)DLTable).RebuildRekeningkaartSubRekeningkaartTable();
				if (action != Action.Delete)
				{
					//verander de conversie rekening in eventueel in mutaties:
					Administratie.Mutatie.AfterRekSchemaUpdate(items.Codes);

					//verander de vervolgrekeningen eventueel in artikelen:
					Administratie.Artikelen.AfterRekSchemaUpdate(items.Codes);
				}
			}
			Administratie.AddEvent("rekeningkaart_" + TranslateAction(action), ((BaseEntityCollection)items).IDs.ToString());
			OnRekeningkaartChanged(action, items);
			this.ClearCache();
		}

		internal override void PostUpdate(CommonTypes.Entities.Rekeningkaart item, Action action)
		{
			PostUpdate(new RekeningkaartCollection(item), action);
		}


		/// <summary>
		/// Enum fields are returned as their int value in invariant culture, entity values are
		/// formatted with the business layer's data format, other values use ToString, and null
		/// gives an empty string.
		/// </summary>
		public String GetDefaultValue(CommonTypes.Entities.Rekeningkaart rek, String entityName)
		{
			String result = "";

			//speciale handling voor enumeraties, moeten int zijn
			if (entityName == "type" || entityName == "subtype" || entityName == "balansvw")
				return ((int)rek[entityName]).ToString(
					System.Globalization.CultureInfo.InvariantCulture);

			object o = rek[entityName];

			if (o is BaseEntity)
				return ((BaseEntity)o).ToString(Administratie.BusinessLayer.DataFormat);

			if (o != null)
				return o.ToString();

			return result;
		}

		/// <summary>
		/// Clones the input and builds a parent/child structure from it. BulkInsert suppresses the
		/// per-write hierarchy rebuild in PostUpdate, and the single rebuild happens at the end. A
		/// cancel returns false, either before any writes or after a partial merge.
		/// </summary>
		public bool Import(RekeningkaartCollection items, MergeMode mergeMode)
		{
			bool result = true;
			// BulkInsert is reset before every return, including a cancel.
			BulkInsert = true;//trigger rebuild code table etc. manually

			// maak een hierarchie in de items:
			RekeningkaartCollection itemsWithHierarchy = new RekeningkaartCollection();
			foreach (CommonTypes.Entities.Rekeningkaart r in items)
			{
				itemsWithHierarchy.Add(r.Clone());
			}
			itemsWithHierarchy.BuildHierarchy();

			if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
			{
				BulkInsert = false;
				return false;
			}

			Administratie.BusinessLayer.SetProgressFeedbackAction(99999,
				"Rekeningkaarten importeren...");

			//Verwijder de tabel (als truncate is aangevraagd):
			if (mergeMode == MergeMode.Replace)
			{
				// Replace truncates the table first, so every card is inserted fresh.
				DeleteTable();
			}

			result = MergeSchema(itemsWithHierarchy, mergeMode);

			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Totaal: " + items.Count.ToString() + " kaarten...");

			//is de cancel verzocht?  Dan genereren we een unknown object result
			if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
			{
				BulkInsert = false;
				return false;
			}

			RebuildRekeningkaartSubRekeningkaartTable();

			BulkInsert = false;			

			return result;
		}

		/// <summary>
		/// Each card is written before MergeSchema recurses into its Children, so a child's parent
		/// already exists and its ID can be found by code. Under Replace no existing card is looked
		/// up, so every card is inserted. Under Merge an existing card is updated in place with its
		/// existing ID. In any other mode an existing card is left unchanged, but its children are
		/// still visited.
		/// </summary>
		private bool MergeSchema(RekeningkaartCollection rkc, MergeMode mergeMode)
		{
			foreach (CommonTypes.Entities.Rekeningkaart r in rkc)
			{
				Administratie.BusinessLayer.SetProgressFeedbackAction(
					-1, "Kaart: " + r.Code);

				if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
				{
					return false;
				}

				//haal bestaand rekeningkaart:
				CommonTypes.Entities.Rekeningkaart eRk = null;
				if (mergeMode != MergeMode.Replace)
				{
					eRk = Select(r.Code);
				}
				//object bestaat nog niet, dus maak hem helemaal
				if (eRk == null)
				{
					//add it to the db:
					r.ParentID = 0;
					// The parent's ID is resolved by code, because imported cards carry IDs from
					// their source. A parent that cannot be found leaves the card at the top
					// level, with ParentID 0.
					if (r.Parent != null)
					{
						CommonTypes.Entities.Rekeningkaart findParent = 
							Select(((CommonTypes.Entities.Rekeningkaart)r.Parent).Code);
						if (findParent != null)
						{
							r.ParentID = findParent.ID;
						}                       
					}
					_Insert(r, true);
				}
				else if (mergeMode == MergeMode.Merge)
				{
					//merge entity:
					r.ID = eRk.ID;
					r.ParentID = 0;
					if (r.Parent != null)
					{
						CommonTypes.Entities.Rekeningkaart findParent = 
							Select(((CommonTypes.Entities.Rekeningkaart)r.Parent).Code);
						if (findParent != null)
						{
							r.ParentID = findParent.ID;
						}                       
					}
					_Update(r, true);
				}

				if (!MergeSchema((RekeningkaartCollection)r.Children, mergeMode))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Truncates the table and clears every cache, which also forces the schema to reload.
		/// </summary>
		public void DeleteTable()
		{
			((RekeningkaartTableBase)DLTable).TruncateTable();
			ClearCache();
		}

		/// <summary>
		/// Copies the source administration's schema into this one through Import, and returns true
		/// without changes when the source has no cards.
		/// </summary>
		public bool ImportExport(
			Administratie source, Administratie destination, String msg, 
			MergeMode mergeMode)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(
				new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999,
				"Rekeningkaarten " + msg+"...");
			if (source.Rekeningschema.Rekeningschema.Count > 0)
			{
				RekeningkaartCollection rc = source.Rekeningschema.Rekeningschema;
				return Import(rc, mergeMode);
			}
			return true;
		}

		/// <summary>
		/// Collects the distinct non-null VAT codes used by any card and returns those that match
		/// no non-deleted VAT group code.
		/// </summary>
		public B36Collection CheckBTWKaarten()
		{
			B36Collection errList = new B36Collection();

			//Haal alle BTWCodes op
			UniqueB36Collection btwCodes = new UniqueB36Collection();
			foreach (CommonTypes.Entities.Rekeningkaart r in Rekeningschema)
			{
				if (r.BTWCode != null) 
					btwCodes.Add(r.BTWCode);
			}

			//subset van de btw'kaarten
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code, btwCodes.Values, ClauseMatchType.ListMatch));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			BTWGroepCollection btwc = Administratie.BTWGroep._Select(q);

			//Vergelijk nu de collectie van de geselekteerde BTW kaarten met de btwCodes,
			//deze, die niet matchen met krijgen de foutmelding
			foreach (B36 code in btwCodes)
			{
				if (!btwc.Codes.Contains(code.ToString()))
				{
					errList.Add(code);
				}
			}

			return errList;
		}

		public B36Collection GetDoubleCodes()
		{
			return ((RekeningkaartTableBase)DLTable).GetDoubleCodes();
		}

		public int Count()
		{
			return ((RekeningkaartTableBase)DLTable).Count();
		}

		/// <summary>
		/// Restores only the deleted card with this exact ID, and only when the ID is positive.
		/// </summary>
		public void Undelete(int id)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, id, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 1, ClauseMatchType.Equals));

			RekeningkaartCollection eCol = Select(q);

			foreach (CommonTypes.Entities.Rekeningkaart item in eCol)
			{
				if (item.ID > 0)
				{
					_Undelete(item.ID);
				}
			}
		}

		/// <summary>
		/// Empty input returns an empty collection. Otherwise the filter is ID &gt; 0 AND (code
		/// equals the input read as B36, OR the description contains it, OR the default description
		/// contains it).
		/// </summary>
		public ClauseCollection CreateRestoreFilter(String filterInput)
		{
			ClauseCollection outerFilter = new ClauseCollection();
			outerFilter.ClauseType = ClauseCombinationType.And;
			
			ClauseCollection innerFilter = new ClauseCollection();

			if (filterInput.Length == 0)
				return innerFilter;

			innerFilter.ClauseType = ClauseCombinationType.Or;
			innerFilter.InnerClause.Add(new Clause(ClauseEntity.Code, (new B36(filterInput)).Value, ClauseMatchType.Equals));
			innerFilter.InnerClause.Add(new Clause(ClauseEntity.Description, filterInput, ClauseMatchType.Contains));
			innerFilter.InnerClause.Add(new Clause(ClauseEntity.DefaultDesc, filterInput, ClauseMatchType.Contains));

			outerFilter.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			outerFilter.InnerClauses.Add(innerFilter);

			return outerFilter;
		}
	}
}
