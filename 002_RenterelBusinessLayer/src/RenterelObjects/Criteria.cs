/*
 * Manages criteria records for an administration. New criteria can be built from a bank mutation,
 * with the mutation's fields stored as an XML criteria document. Ranks are kept as a gapless 1..n
 * sequence by renumbering after every update. Criteria can also be copied in bulk from one
 * administration to another, and that copy can be cancelled.
 */
namespace Renterel.BusinessLayer.RenterelObjects
{
	using System;
	using System.Xml;
	
	using Renterel.DataLayer.Tables;
	using CommonTypes.Clauses;
	using CommonTypes.Data;
	using CommonTypes.Entities;
    using MelriNor.Xml;

	public class Criteria : CriteriaBase
	{
		public Criteria(Administratie blRoot, CriteriaTable table) : base(blRoot, table)
		{
		}

		public override bool CanImport()
		{
			// An administration holding only system records has nothing to import.
			if (this.SystemRecordsOnly()) {
				return false;
			}
			
			Query query = new Query();
			// Only the existence of a user record with an ID above 0 matters, so at most one ID is
			// fetched.
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			if (this._SelectID(query, 1).Count > 0) {
				return true;
			}
			return false;
		}
		
		public override CommonTypes.Entities.Criteria CreateEmptyItem()
		{
			CommonTypes.Entities.Criteria item = base.CreateEmptyItem();
			// Placing the new item one past the highest rank puts it last in rank order.
			item.Rank = this.DLTable.MaxRank() + 1;
			item.Volgnr = 0;
			return item;
		}

		public CriteriaCollection SelectAll()
		{
			Query query = new Query();
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			query.OrderBy.Add(new OrderBy(ClauseEntity.Rank, Direction.Ascending));
			return this.Select(query, 99999);
		}

        public CommonTypes.Entities.Criteria CreateEmptyItem(BankMutatie bm)
        {
            CommonTypes.Entities.Criteria item = this.CreateEmptyItem();
            // Only "\r\n" pairs are removed here, so a lone "\r" or "\n" stays in the name.
            item.Name = bm.Description.Replace("\r\n", "");
            item.Criteria = new MelriNor.Xml.Document("<criteria/>");
            item.Criteria.Root.AppendChild("dc", bm.AfBij);
            item.Criteria.Root.AppendChild("description", this.GetCriteriaText(bm.Description));
            // The "extra" and "tgrnaam" children are added only when their source is not null. The
            // other children are always added.
            if (bm.Kenmerk != null) {
                item.Criteria.Root.AppendChild("extra", this.GetCriteriaText(bm.Kenmerk));
            }
            item.Criteria.Root.AppendChild("tgr", bm.Tgr);
            if (bm.TgrNaam != null) {
                item.Criteria.Root.AppendChild("tgrnaam", this.GetCriteriaText(bm.TgrNaam));
            }
            item.Criteria.Root.AppendChild("typecode", bm.TypeCode);
            item.Criteria.Root.AppendChild("valuta", bm.Valuta);
            return item;
        }

        protected string GetCriteriaText(string input)
		{
			string text = input;
			// Splitting on a char array breaks on "\r" and "\n" separately, which makes empty
			// pieces between them. For example, "\r\n  ABC \r\nDEF" gives "ABC", the first
			// non-blank piece, trimmed. The method returns "" when every piece is blank.
			string[] textValues = text.Split("\r\n".ToCharArray());
			foreach (string value in textValues) {
				if (value.Trim().Length > 0) {
					return(value.Trim());
				}
			}
			return("");
		}

		public void UpdateRanks()
		{
			Query query = new Query();
			// Only records whose Actief equals 0 are renumbered.
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Actief, 0, ClauseMatchType.Equals));
			query.OrderBy.Add(new OrderBy(ClauseEntity.Rank, Direction.Ascending));
			CriteriaCollection items = this._Select(query, 99999);
			int rank = 1;
			bool changed = false;
			// Ranks are rewritten as 1, 2, 3, ... in their current order. For example, ranks 2, 5,
			// 9 become 1, 2, 3.
			for (int i = 0; i < items.Count; i++) {
				if (items[i].Rank != rank) {
					changed = true;
				}
				items[i].Rank = rank;
				rank++;
			}
			// Nothing is written when every rank already matched its position.
			if (changed) {
				this.Update(items);
			}
		}

		internal override void PostUpdate(CommonTypes.Entities.CriteriaCollection items, CommonTypes.Data.Action action)
		{
			base.PostUpdate(items, action);
			this.UpdateRanks();
		}

		internal override void PreUpdate(CommonTypes.Entities.Criteria item, CommonTypes.Data.Action action)
		{
			base.PreUpdate(item, action);
			// A name whose trimmed length is over 47 is cut to its first 44 characters plus "...",
			// 47 characters in all. For example, a 60-character name becomes 47 characters.
			if (item.Name.Trim().Length > 47) {
				item.Name = item.Name.Substring(0, 44) + "...";
			}
		}

		public CriteriaCollection LoadAll()
		{
			Query query = new Query();
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			return this.Select(query, 99999);
		}

		public void Import(CriteriaCollection items, bool keepCM) 
		{
			this.Insert(items, keepCM);
		}
		
		public void DeleteTable()
		{
			this.DLTable.TruncateTable();
		}
		
		public bool ImportExport(Administratie source, Administratie destination, string msg)
		{
			Query query = new Query();
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Actief, 0, ClauseMatchType.Equals));
			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Criteria " + msg + "...");
			CriteriaCollection items = source.Criteria.LoadAll();
			// An empty source leaves the destination untouched and still returns true.
			if (items.Count > 0) {
				destination.Criteria.DeleteTable();
				CriteriaCollection importItems = new CriteriaCollection();
				int counter = 0;
				foreach (CommonTypes.Entities.Criteria item in items) {
					// A cancel returns false at once, and batches already imported stay in the
					// destination.
					if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest()) {
						return false;
					}
					
					// Resetting the ID lets the destination give the record a new one.
					item.ID = 0;
					importItems.Add(item);
					// Records are inserted in batches of 100. The batch left over after the loop
					// is flushed below.
					if (importItems.Count >= 100) {
						destination.Criteria.Import(importItems, true);
						importItems = new CriteriaCollection();
					}
					this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Criteria " + (++counter).ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + items.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
				if (importItems.Count > 0) {
					destination.Criteria.Import(importItems, true);
					importItems = new CriteriaCollection();
				}
				this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Criteria " + counter.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + items.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
				this.UpdateRanks();
			}
			return true;
		}

        /// <summary>
        /// No criteria item is ever treated as a duplicate.
        /// </summary>
        public override bool IsDuplicate(CommonTypes.Entities.Criteria item) {
            return false;
        }
    }
}
