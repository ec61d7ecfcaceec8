/*
 * Extends the Mutatie business object with four jobs: a cache of entities kept sorted by ascending
 * ID, lookups that try that cache before the database, deletion of a book year, and translation of
 * XML filter documents into clause trees. SelectAndCache fetches a record through Select and then
 * stores it with AddToCache2. AddToCache2 keeps the cache sorted and free of duplicate IDs, which
 * Select and RemoveFromCache rely on because both use binary search. CombineFilters merges two
 * filter documents into one. FiltersToCC turns one such document into an AND-combined
 * ClauseCollection, with one group per recognised element. FullUpdateMutatieType walks every book
 * year and clears BulkInsert at the end.
 */
using System;
using MelriNor.Data;
using System.Data.SqlClient;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using CommonTypes;
using Renterel.DataLayer.Tables;


namespace Renterel.BusinessLayer.RenterelObjects
{
	public partial class Mutatie : MutatieBase
	{
        /// <summary>
        /// Builds a query with two equality clauses on Boekjaar, one against 0 and one against the
        /// given year. It fetches the matching records with SelectID and passes only their IDs to
        /// Delete, together with deletedBy. How the two clauses combine follows whatever
        /// combination type Query.InnerClause has by default, since none is set here.
        /// </summary>
        public void VerwijderBoekjaar(int boekjaar, CommonTypes.Data.DeletedBy deletedBy)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, 0, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
            // Only the IDs property of the returned collection is used, so the entities themselves
            // are not needed for the delete.
            HierarchicalBaseEntityCollection col = this.SelectID(q);
            this.Delete(col.IDs, deletedBy);
        }
        /// <summary>
        /// Removes each given ID from Cache by binary search, so it relies on Cache being sorted by
        /// ascending ID, as AddToCache2 keeps it. An ID not in the cache gives a negative index and
        /// is skipped. An ID listed twice is removed once, because the second lookup finds nothing.
        /// </summary>
        internal void RemoveFromCache(IntCollection ids)
        {
            foreach (int id in ids)
            {
                int index = Cache.BinaryFindIndex(id);
                if (index >= 0)
                {
                    Cache.RemoveAt(index);
                }
            }
        }
        /// <summary>
        /// Inserts item at the position that keeps Cache IDs ascending, and returns without any
        /// change when an entry with the same ID is already present. A binary search narrows the
        /// window [first, last) until it holds at most four entries, then a linear scan finds the
        /// slot. Example with IDs 2,5,8,11,14,17,20 and item 12: mid is 3, and ID 11 is below 12,
        /// so first becomes 3. The window 3..7 now has four entries, so the scan starts; it passes
        /// 11 and inserts before 14 at index 4.
        /// </summary>
        internal void AddToCache2(CommonTypes.Entities.Mutatie item)
        {
            int first = 0;
            int last = Cache.Count;

            {   //binary search
                // Once moved, first always points at an ID below item.ID and last at an ID above
                // it. Setting them to mid rather than mid plus or minus one still shrinks the
                // window, because with a span of at least five, mid lies strictly between first
                // and last.
                while ((last - first) > 4)
                {
                    int mid = (first + last) / 2;
                    // An equal ID found during the search means the existing entry stays and item
                    // is not stored.
                    if (Cache[mid].ID == item.ID) { return; } //bestaat al
                    if (Cache[mid].ID < item.ID) { first = mid; } else { last = mid; }
                }
            }

            {   //linear search
                // The scan stops at the first ID larger than item.ID and inserts in front of it.
                for (int i = first; i < last; i++)
                {
                    // The same duplicate rule applies inside the scanned window.
                    if (Cache[i].ID == item.ID) { return; } //bestaat al
                    if (Cache[i].ID > item.ID) { Cache.Insert(i, item); return; }
                }
            }

            // Reached when no larger ID lies inside the window but the entry at last was already
            // seen to be larger during the binary search. Example: IDs 2,5,8,11,14,17,20 and item
            // 9 give last 3; the scan over 2,5,8 finds nothing larger, so item is inserted at
            // index 3.
            if (last < Cache.Count) { Cache.Insert(last, item);  return; }

            // Reached when last never moved and every scanned ID was smaller, so item.ID exceeds
            // all cached IDs. Also reached for an empty cache, where first and last are both 0 and
            // neither loop runs.
            Cache.Add(item);
        }

        /// <summary>
        /// Empties the cache in place and does nothing when Cache is null.
        /// </summary>
        public void ClearCache()
        {
            if (Cache != null)
            {
                Cache.Clear();
            }
        }

        /// <summary>
        /// leest alle mutaties die getoond moeten worden in
        /// </summary>
        public void LoadAll(MutatieCollection col)
        {
            // The caller's collection is cleared first, so whatever it held is discarded even when
            // the select returns nothing.
            col.Clear();

            CommonTypes.Clauses.Query q = new CommonTypes.Clauses.Query();
            // Only records with a BoekNr above 0 and a Boekjaar of 0 are read, sorted by BoekNr;
            // Boekjaar 0 is the same value VerwijderBoekjaar also matches.
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.BoekNr, 0, ClauseMatchType.GreaterThan));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, 0, ClauseMatchType.Equals));

            q.OrderBy.Add(new OrderBy(ClauseEntity.BoekNr));
    
            // The result is copied item by item into col rather than replacing it, so references
            // the caller holds to col stay valid.
            MutatieCollection c=this.Select(q);
            
            foreach(CommonTypes.Entities.Mutatie item in c){
                col.Add(item);
            }
        }

        /// <summary>
        /// Chooses the source by the deleted flag and never writes to the cache itself; storing the
        /// result is left to SelectAndCache.
        /// </summary>
        public CommonTypes.Entities.Mutatie Select(int id, bool deleted)
        {
            // ID 0 counts as no record and returns null without touching the cache or the
            // database.
            if (id == 0) { return null; }
            if (!deleted)
            {
                // BinaryFind depends on the ascending order that AddToCache2 maintains.
                CommonTypes.Entities.Mutatie foundItem = (CommonTypes.Entities.Mutatie)this.Cache.BinaryFind(id);
                if (foundItem != null) { return foundItem; }
                // A cache miss falls back to base.Select, and that result is not added to Cache
                // here.
                return base.Select(id);
            }
            // Deleted records always come from SelectDeleted and bypass the cache lookup.
            return this.SelectDeleted(id);
        }

        public CommonTypes.Entities.Mutatie SelectAndCache(int id)
        {
            return this.SelectAndCache(id, false);
        }

        /// <summary>
        /// Fetches through Select(id, deleted) and stores any non-null result with AddToCache2,
        /// which leaves the cache unchanged when that ID is already cached. A record fetched with
        /// deleted set to true goes into the same cache as the others.
        /// </summary>
        public CommonTypes.Entities.Mutatie SelectAndCache(int id, bool deleted)
        {
            CommonTypes.Entities.Mutatie m;
            m = this.Select(id, deleted);
            if (m != null) { this.AddToCache2(m); }
            return m;
        }

        /// <summary>
        /// usercontrol+xml file -> xml filter
        /// </summary>
        internal string CombineFilters(string filter1, string filter2)
        {
            // Merges two filter documents whose root children are named filter elements. When both
            // inputs are null, the result is the outer XML of an empty filters root.
            MelriNor.Xml.Document retval = new MelriNor.Xml.Document("<filters/>");

            //combine two filter xml docs generated by usercontrol+xmlfile
            if (filter1 == null && filter2 == null) { return retval.OuterXml; }

            // When either input is null or empty, the other string is returned unchanged. That can
            // be null: filter1 as an empty string with filter2 null returns null.
            if (filter1 == null || filter1.Length == 0) { return filter2; }
            if (filter2 == null || filter2.Length == 0) { return filter1; }

            MelriNor.Xml.Document doc1 = new MelriNor.Xml.Document(filter1);
            MelriNor.Xml.Document doc2 = new MelriNor.Xml.Document(filter2);

            // Every child of filter1 is copied first, passing only its name and text. If filter1
            // repeats an element name, both copies are appended.
            foreach (MelriNor.Xml.Node node in doc1.Root.ChildNodes)
            {
                retval.Root.AppendChild(node.Name, node.Text);
            }

            foreach (MelriNor.Xml.Node node in doc2.Root.ChildNodes)
            {
                // For an element name already present, only the first matching node in the result
                // is merged.
                MelriNor.Xml.Node n = retval.Root.SelectSingleNode(node.Name);
                if (n == null)
                {
                    retval.Root.AppendChild(node.Name, node.Text);
                }
                else
                {
                    MelriNor.Xml.Node n1 = doc1.Root.SelectSingleNode(node.Name);
                    // Precedence when both documents have the element: an override attribute on
                    // filter1's node keeps filter1's text. Otherwise an override on filter2's node
                    // replaces the text with filter2's. Otherwise the two texts are joined with a
                    // comma. Example: boeknr 1-5 in filter1 and 10 in filter2, neither with
                    // override, give 1-5,10.
                    if (n1 != null && n1.GetAttributeBool("override"))
                    {
                        // Assigns the text to itself, so the value copied from filter1 stays.
                        n.Text = n.Text;
                    }
                    else if (node.GetAttributeBool("override"))
                    {
                        n.Text = node.Text;
                    }
                    else
                    {
                        n.Text = n.Text + "," + node.Text;
                    }
                }
            }
            // AppendChild receives only names and texts, so override attributes are not carried
            // into the returned document.
            return retval.OuterXml;
        }

        /// <summary>
        /// xml filter -> clause
        /// </summary>
        internal ClauseCollection FiltersToCC(string filter, String outputValuta)
        {
            // Turns one filter document into a ClauseCollection whose parts are all ANDed. Each
            // recognised element adds one group, while desc and extra each add a single clause.
            // The rek and tgr groups are held back and added together after the loop. Unknown
            // element names are ignored, and an empty filter string returns an empty AND
            // collection.
            ClauseCollection retval = new ClauseCollection();
            retval.ClauseType = ClauseCombinationType.And;

            // The rek and tgr groups are kept aside because they are combined with each other, in
            // both orientations, once all elements have been read. A second rek or tgr element
            // replaces the first.
            ClauseCollection ccRek = null;
            ClauseCollection ccTgr = null;

            if (filter.Length > 0)
            {
                MelriNor.Xml.Document doc = new MelriNor.Xml.Document(filter);
                foreach (MelriNor.Xml.Node node in doc.Root.ChildNodes)
                {
                    switch (node.Name)
                    {
                        case "rektype":
                            #region rektype
                            {
                                ClauseCollection cc = new ClauseCollection();
                                // A leading '!' negates the list: neither RekType nor TgrType may
                                // be in it, an AND of two NotListMatch clauses. Without the '!', a
                                // match on either side is enough, an OR of two ListMatch clauses.
                                if (node.InnerText.StartsWith("!"))
                                {
                                    cc.ClauseType = ClauseCombinationType.And;
                                    StringCollection st = new StringCollection(node.InnerText.Substring(1));
                                    cc.InnerClause.Add(new Clause(ClauseEntity.RekType, st, ClauseMatchType.NotListMatch));
                                    cc.InnerClause.Add(new Clause(ClauseEntity.TgrType, st, ClauseMatchType.NotListMatch));
                                }
                                else
                                {
                                    cc.ClauseType = ClauseCombinationType.Or;
                                    StringCollection st = new StringCollection(node.InnerText);
                                    cc.InnerClause.Add(new Clause(ClauseEntity.RekType, st, ClauseMatchType.ListMatch));
                                    cc.InnerClause.Add(new Clause(ClauseEntity.TgrType, st, ClauseMatchType.ListMatch));
                                }
                                retval.InnerClauses.Add(cc);
                            }
                            break;
                            #endregion
                        case "date":
                            #region datum
                            {
                                ClauseCollection cc = new ClauseCollection();
                                cc.ClauseType = ClauseCombinationType.Or;
                                // Each comma-separated value becomes one alternative in this OR
                                // group, and empty entries, such as one left by a trailing comma,
                                // are skipped.
                                string[] values = node.Text.Split(",".ToCharArray());
                                for (int j = 0; j < values.Length; j++)
                                {
                                    string value = values[j];
                                    if (value.Length > 0)
                                    {
                            #region
                                        // A value without '-' is a single point and one with '-'
                                        // is a range; only the first two parts of the split are
                                        // read.
                                        string[] value2 = value.Split("-".ToCharArray());
                                        if (value2.Length == 1)
                                        {
                                            //één waarde
                                            System.DateTime? dateValue;
                                            // A value is first tried as a date in the
                                            // administration's configured date format; only if
                                            // that fails is it read as a month, quarter or week
                                            // code by its first letter.
                                            dateValue = MelriNor.Conversions.StringToDate(value2[0], this.Administratie.BusinessLayer.DataFormat.DateFormat);
                                            // A parsed date is compared on the first ten
                                            // characters of its ToXmlDate form. Otherwise the m
                                            // and w codes use the uppercased text with every M or
                                            // W removed as the month or week number, so m3 gives
                                            // Month = 3. A value that is neither a date nor starts
                                            // with m, q or w adds nothing.
                                            if (dateValue.HasValue)
                                            {
                                                //gewone datum
                                                cc.InnerClause.Add(new Clause(ClauseEntity.Datum, MelriNor.Conversions.ToXmlDate(dateValue.Value).Substring(0, 10), ClauseMatchType.Equals));
                                            }
                                            else
                                            {
                                                //maand
                                                if (value2[0].StartsWith("m", StringComparison.OrdinalIgnoreCase)) { cc.InnerClause.Add(new Clause(ClauseEntity.Month, value2[0].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Replace("M", ""), ClauseMatchType.Equals)); } //maand
                                                //kwartaal
                                                if (value2[0].StartsWith("q", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    // Quarter codes Q1 to Q4 become an AND month range;
                                                    // for example, Q2 gives Month >= 4 AND Month <= 6.
                                                    // Any other code starting with q matches no case,
                                                    // and the empty group is then left out.
                                                    ClauseCollection cc2 = new ClauseCollection();
                                                    cc2.ClauseType = ClauseCombinationType.And;
                                                    switch (value2[0].ToUpper(System.Globalization.CultureInfo.InvariantCulture))
                                                    {
                                                        case "Q1": cc2.InnerClause.Add(new Clause(ClauseEntity.Month, "1", ClauseMatchType.GreaterThanOrEqual)); cc2.InnerClause.Add(new Clause(ClauseEntity.Month, "3", ClauseMatchType.LessThanOrEqual)); break;
                                                        case "Q2": cc2.InnerClause.Add(new Clause(ClauseEntity.Month, "4", ClauseMatchType.GreaterThanOrEqual)); cc2.InnerClause.Add(new Clause(ClauseEntity.Month, "6", ClauseMatchType.LessThanOrEqual)); break;
                                                        case "Q3": cc2.InnerClause.Add(new Clause(ClauseEntity.Month, "7", ClauseMatchType.GreaterThanOrEqual)); cc2.InnerClause.Add(new Clause(ClauseEntity.Month, "9", ClauseMatchType.LessThanOrEqual)); break;
                                                        case "Q4": cc2.InnerClause.Add(new Clause(ClauseEntity.Month, "10", ClauseMatchType.GreaterThanOrEqual)); cc2.InnerClause.Add(new Clause(ClauseEntity.Month, "12", ClauseMatchType.LessThanOrEqual)); break;
                                                    }
                                                    if (cc2.AllClauses.Count > 0) { cc.InnerClauses.Add(cc2); }
                                                }
                                                //week
                                                if (value2[0].StartsWith("w", StringComparison.OrdinalIgnoreCase)) { cc.InnerClause.Add(new Clause(ClauseEntity.Week, value2[0].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Replace("W", ""), ClauseMatchType.Equals)); }

                                            }
                                        }
                                        else if (value2.Length > 1)
                                        {
                                            //datum of maand of kwartaal tussen twee waarden
                                            ClauseCollection cc2 = new ClauseCollection();
                                            // For a range, both ends go into one AND group. The
                                            // start becomes a lower bound and the end an upper
                                            // bound, each read the same way as a single value.
                                            cc2.ClauseType = ClauseCombinationType.And;
                                            System.DateTime? dateValue;
                                            dateValue = MelriNor.Conversions.StringToDate(value2[0], this.Administratie.BusinessLayer.DataFormat.DateFormat);
                                            if (dateValue.HasValue)
                                            {
                                                //gewone datum
                                                cc2.InnerClause.Add(new Clause(ClauseEntity.Datum, MelriNor.Conversions.ToXmlDate(dateValue.Value).Substring(0, 10), ClauseMatchType.GreaterThanOrEqual));
                                            }
                                            else
                                            {
                                                //maand
                                                if (value2[0].StartsWith("m", StringComparison.OrdinalIgnoreCase)) { cc2.InnerClause.Add(new Clause(ClauseEntity.Month, value2[0].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Replace("M", ""), ClauseMatchType.GreaterThanOrEqual)); } //maand
                                                //kwartaal
                                                if (value2[0].StartsWith("q", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    // A quarter at the start of a range contributes only
                                                    // its first month as a lower bound; for example, Q3
                                                    // gives Month >= 7.
                                                    ClauseCollection cc3 = new ClauseCollection();
                                                    cc3.ClauseType = ClauseCombinationType.And;
                                                    switch (value2[0].ToUpper(System.Globalization.CultureInfo.InvariantCulture))
                                                    {
                                                        case "Q1": cc3.InnerClause.Add(new Clause(ClauseEntity.Month, "1", ClauseMatchType.GreaterThanOrEqual)); break;
                                                        case "Q2": cc3.InnerClause.Add(new Clause(ClauseEntity.Month, "4", ClauseMatchType.GreaterThanOrEqual)); break;
                                                        case "Q3": cc3.InnerClause.Add(new Clause(ClauseEntity.Month, "7", ClauseMatchType.GreaterThanOrEqual)); break;
                                                        case "Q4": cc3.InnerClause.Add(new Clause(ClauseEntity.Month, "10", ClauseMatchType.GreaterThanOrEqual)); break;
                                                    }
                                                    if (cc3.AllClauses.Count > 0) { cc2.InnerClauses.Add(cc3); }
                                                }
                                                //week
                                                if (value2[0].StartsWith("w", StringComparison.OrdinalIgnoreCase)) { cc2.InnerClause.Add(new Clause(ClauseEntity.Week, value2[0].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Replace("W", ""), ClauseMatchType.GreaterThanOrEqual)); }
                                            }

                                            // The end is parsed independently of the start, so
                                            // kinds can be mixed: m2-q3 gives Month >= 2 AND Month
                                            // <= 9. Month bounds compare month numbers only, so
                                            // q4-q1 gives Month >= 10 AND Month <= 3.
                                            dateValue = MelriNor.Conversions.StringToDate(value2[1], this.Administratie.BusinessLayer.DataFormat.DateFormat);
                                            if (dateValue.HasValue)
                                            {
                                                //gewone datum
                                                cc2.InnerClause.Add(new Clause(ClauseEntity.Datum, MelriNor.Conversions.ToXmlDate(dateValue.Value).Substring(0, 10), ClauseMatchType.LessThanOrEqual));                                            
                                            }
                                            else
                                            {
                                                //maand
                                                if (value2[1].StartsWith("m", StringComparison.OrdinalIgnoreCase)) { cc2.InnerClause.Add(new Clause(ClauseEntity.Month, value2[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Replace("M", ""), ClauseMatchType.LessThanOrEqual)); } //maand
                                                //kwartaal
                                                if (value2[1].StartsWith("q", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    // A quarter at the end of a range contributes only
                                                    // its last month as an upper bound; for example, Q2
                                                    // gives Month <= 6.
                                                    ClauseCollection cc3 = new ClauseCollection();
                                                    cc3.ClauseType = ClauseCombinationType.And;
                                                    switch (value2[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture))
                                                    {
                                                        case "Q1": cc3.InnerClause.Add(new Clause(ClauseEntity.Month, "3", ClauseMatchType.LessThanOrEqual)); break;
                                                        case "Q2": cc3.InnerClause.Add(new Clause(ClauseEntity.Month, "6", ClauseMatchType.LessThanOrEqual)); break;
                                                        case "Q3": cc3.InnerClause.Add(new Clause(ClauseEntity.Month, "9", ClauseMatchType.LessThanOrEqual)); break;
                                                        case "Q4": cc3.InnerClause.Add(new Clause(ClauseEntity.Month, "12", ClauseMatchType.LessThanOrEqual)); break; 
                                                    }
                                                    if (cc3.AllClauses.Count > 0) { cc2.InnerClauses.Add(cc3); }
                                                }
                                                //week
                                                if (value2[1].StartsWith("w", StringComparison.OrdinalIgnoreCase)) { cc2.InnerClause.Add(new Clause(ClauseEntity.Week, value2[1].ToUpper(System.Globalization.CultureInfo.InvariantCulture).Replace("W", ""), ClauseMatchType.LessThanOrEqual)); }

                                            }

                                            // The range group is added even when neither end could
                                            // be read, in which case it holds no clauses.
                                            cc.InnerClauses.Add(cc2);
                                        }
                            #endregion
                                    }
                                }
                                // The date group joins the result even when no value produced a
                                // clause.
                                retval.InnerClauses.Add(cc);
                            }
                            break;
                            #endregion
                        case "boeknr":
                            #region boeknr
                            {
                                ClauseCollection cc = new ClauseCollection();
                                cc.ClauseType = ClauseCombinationType.Or;
                                // Values are numbers or ranges, and an empty upper end, as in 20-,
                                // becomes Int32.MaxValue. Example: 3,10-12,20- gives BoekNr = 3 OR
                                // (BoekNr >= 10 AND BoekNr <= 12) OR (BoekNr >= 20 AND BoekNr <=
                                // Int32.MaxValue).
                                string[] values = node.Text.Split(",".ToCharArray());
                                for (int j = 0; j < values.Length; j++)
                                {
                                    string value = values[j];
                                    if (value.Length > 0)
                                    {
                                        int v1 = 0, v2 = 0;
                                        string[] v = value.Split("-".ToCharArray());
                                        if (v.Length == 1)
                                        {
                                            // A single value sets both ends, so it takes the
                                            // Equals branch below.
                                            v1 = v2 = MelriNor.Conversions.StringToInt(v[0]);
                                        }
                                        else if (v.Length > 1)
                                        {
                                            v1 = MelriNor.Conversions.StringToInt(v[0]);
                                            // Only an empty upper end gets the maximum; the lower
                                            // end is always passed to StringToInt as written.
                                            if (v[1].Length == 0) { v2 = Int32.MaxValue; } else { v2 = MelriNor.Conversions.StringToInt(v[1]); }
                                        }
                                        // A range whose ends are equal, such as 7-7, collapses to
                                        // one Equals clause.
                                        if (v1 == v2)
                                        {
                                            cc.InnerClause.Add(new Clause(ClauseEntity.BoekNr, v1, ClauseMatchType.Equals));
                                        }
                                        else
                                        {
                                            ClauseCollection cc2 = new ClauseCollection();
                                            cc2.ClauseType = ClauseCombinationType.And;
                                            cc2.InnerClause.Add(new Clause(ClauseEntity.BoekNr, v1, ClauseMatchType.GreaterThanOrEqual));
                                            cc2.InnerClause.Add(new Clause(ClauseEntity.BoekNr, v2, ClauseMatchType.LessThanOrEqual));

                                            cc.InnerClauses.Add(cc2);
                                        }
                                    }
                                }
                                retval.InnerClauses.Add(cc);
                            }
                            break;
                            #endregion
                        case "boekjaar":
                            #region boekjaar
                            {
                                // Parsed like boeknr, but every value, even a single year, is
                                // wrapped in its own AND group before joining the OR.
                                ClauseCollection cc = new ClauseCollection();
                                cc.ClauseType = ClauseCombinationType.Or;
                                string[] values = node.Text.Split(",".ToCharArray());
                                for (int j = 0; j < values.Length; j++)
                                {
                                    string value = values[j];
                                    if (value.Length > 0)
                                    {
                                        int v1 = 0, v2 = 0;
                                        string[] v = value.Split("-".ToCharArray());
                                        if (v.Length == 1)
                                        {
                                            v1 = v2 = MelriNor.Conversions.StringToInt(v[0]);
                                        }
                                        else if (v.Length > 1)
                                        {
                                            v1 = MelriNor.Conversions.StringToInt(v[0]);
                                            if (v[1].Length == 0) { v2 = Int32.MaxValue; } else { v2 = MelriNor.Conversions.StringToInt(v[1]); }
                                        }
                                        ClauseCollection cc2 = new ClauseCollection();
                                        cc2.ClauseType = ClauseCombinationType.And;
                                        if (v1 == v2)
                                        {
                                            cc2.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, v1, ClauseMatchType.Equals));
                                        }
                                        else
                                        {
                                            cc2.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, v1, ClauseMatchType.GreaterThanOrEqual));
                                            cc2.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, v2, ClauseMatchType.LessThanOrEqual));
                                        }
                                        cc.InnerClauses.Add(cc2);
                                    }
                                }
                                retval.InnerClauses.Add(cc);
                            }
                            break;
                            #endregion
                        case "type":
                            #region type
                            {
                                ClauseCollection cc = new ClauseCollection();
                                cc.ClauseType = ClauseCombinationType.Or;
                                // Commas are dropped and each remaining character is a code of its
                                // own, case-insensitive. A is type 0, F is type 1 and B is type 2;
                                // other characters are ignored. Example: a,b gives Type = 0 OR
                                // Type = 2.
                                string types = node.Text.Replace(",", "");
                                if (types.Length > 0)
                                {
                                    char[] chars = types.ToUpper(System.Globalization.CultureInfo.InvariantCulture).ToCharArray();
                                    for (int j = 0; j < chars.Length; j++)
                                    {
                                        switch (chars[j])
                                        {
                                            case 'A': cc.InnerClause.Add(new Clause(ClauseEntity.Type, 0, ClauseMatchType.Equals)); break;
                                            case 'F': cc.InnerClause.Add(new Clause(ClauseEntity.Type, 1, ClauseMatchType.Equals)); break;
                                            case 'B': cc.InnerClause.Add(new Clause(ClauseEntity.Type, 2, ClauseMatchType.Equals)); break;
                                        }
                                    }
                                }
                                retval.InnerClauses.Add(cc);
                            }
                            break;
                            #endregion
                        case "status":
                            #region status
                            {
                                ClauseCollection cc = new ClauseCollection();
                                cc.ClauseType = ClauseCombinationType.Or;
                                // Same scheme as type, with A, O, D and B mapping to status 0 to
                                // 3; C and any other character add no clause.
                                string types = node.Text.Replace(",", "");
                                if (types.Length > 0)
                                {
                                    char[] chars = types.ToUpper(System.Globalization.CultureInfo.InvariantCulture).ToCharArray();
                                    for (int j = 0; j < chars.Length; j++)
                                    {
                                        switch (chars[j])
                                        {
                                            case 'A': cc.InnerClause.Add(new Clause(ClauseEntity.Status, 0, ClauseMatchType.Equals)); break;
                                            case 'O': cc.InnerClause.Add(new Clause(ClauseEntity.Status, 1, ClauseMatchType.Equals)); break;
                                            case 'D': cc.InnerClause.Add(new Clause(ClauseEntity.Status, 2, ClauseMatchType.Equals)); break;
                                            case 'B': cc.InnerClause.Add(new Clause(ClauseEntity.Status, 3, ClauseMatchType.Equals)); break;
                                            case 'C': break;
                                        }
                                    }
                                }
                                retval.InnerClauses.Add(cc);
                            }
                            break;
                            #endregion
                        case "desc":
                            #region desc
                            // Text filters go as single Contains clauses straight into the
                            // top-level AND, not as a group, and empty text adds nothing.
                            if (node.Text.Length > 0)
                            {
                                retval.InnerClause.Add(new Clause(ClauseEntity.Description, node.Text, ClauseMatchType.Contains));
                            }
                            break;
                            #endregion
                        case "extra":
                            #region extra
                            if (node.Text.Length > 0)
                            {
                                retval.InnerClause.Add(new Clause(ClauseEntity.Extra, node.Text, ClauseMatchType.Contains));
                            }
                            break;
                            #endregion
                        case "tgr":
                            #region tgr
                            {
                                // Values are parsed with B36, either single or as ranges, and an
                                // empty upper end means B36.MaxValue. Equal ends give an Equals
                                // clause on TgrNr, and other ranges become an AND pair inside this
                                // OR group.
                                ccTgr = new ClauseCollection();
                                ccTgr.ClauseType = ClauseCombinationType.Or;
                                string[] values = node.Text.Split(",".ToCharArray());
                                for (int j = 0; j < values.Length; j++)
                                {
                                    string value = values[j];
                                    if (value.Length > 0)
                                    {
                                        B36 v1 = null, v2 = null;
                                        string[] v = value.Split("-".ToCharArray());
                                        if (v.Length == 1)
                                        {
                                            v1 = v2 = new B36(v[0]);
                                        }
                                        else if (v.Length > 1)
                                        {
                                            v1 = new B36(v[0]);
                                            if (v[1].Length == 0) { v2 = B36.MaxValue; } else { v2 = new B36(v[1]); }
                                        }
                                        if (v1 != null && v2 != null)
                                        {
                                            // Ends are compared through their Value, so two
                                            // separate B36 instances with the same value still
                                            // count as equal.
                                            if (v1.Value == v2.Value)
                                            {
                                                ccTgr.InnerClause.Add(new Clause(ClauseEntity.TgrNr, v1.Value, ClauseMatchType.Equals));
                                            }
                                            else
                                            {
                                                ClauseCollection cc2 = new ClauseCollection();
                                                cc2.ClauseType = ClauseCombinationType.And;
                                                cc2.InnerClause.Add(new Clause(ClauseEntity.TgrNr, v1.Value, ClauseMatchType.GreaterThanOrEqual));
                                                cc2.InnerClause.Add(new Clause(ClauseEntity.TgrNr, v2.Value, ClauseMatchType.LessThanOrEqual));
                                                ccTgr.InnerClauses.Add(cc2);
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                            #endregion
                        case "rek":
                            #region rek
                            {
                                // Built exactly like tgr but on the Rek entity, and stored in
                                // ccRek for the combination after the loop.
                                ccRek = new ClauseCollection();
                                ccRek.ClauseType = ClauseCombinationType.Or;
                                string[] values = node.Text.Split(",".ToCharArray());
                                for (int j = 0; j < values.Length; j++)
                                {
                                    string value = values[j];
                                    if (value.Length > 0)
                                    {
                                        B36 v1 = null, v2 = null;
                                        string[] v = value.Split("-".ToCharArray());
                                        if (v.Length == 1)
                                        {
                                            v1 = v2 = new B36(v[0]);
                                        }
                                        else if (v.Length > 1)
                                        {
                                            v1 = new B36(v[0]);
                                            if (v[1].Length == 0) { v2 = B36.MaxValue; } else { v2 = new B36(v[1]); }
                                        }
                                        if (v1 != null && v2 != null)
                                        {
                                            if (v1.Value == v2.Value)
                                            {
                                                ccRek.InnerClause.Add(new Clause(ClauseEntity.Rek, v1.Value, ClauseMatchType.Equals));
                                            }
                                            else
                                            {
                                                ClauseCollection cc2 = new ClauseCollection();
                                                cc2.ClauseType = ClauseCombinationType.And;
                                                cc2.InnerClause.Add(new Clause(ClauseEntity.Rek, v1.Value, ClauseMatchType.GreaterThanOrEqual));
                                                cc2.InnerClause.Add(new Clause(ClauseEntity.Rek, v2.Value, ClauseMatchType.LessThanOrEqual));
                                                ccRek.InnerClauses.Add(cc2);
                                            }
                                        }
                                    }
                                }
                            
                            }
                            break;
                            #endregion
                        default:
                            break;
                    }
                }
            }

            // When rek, tgr or both were given, the result must match them either as stated or
            // with Rek and TgrNr exchanged. Example: rek 100 and tgr 200 give (Rek = 100 AND TgrNr
            // = 200) OR (TgrNr = 100 AND Rek = 200).
            if (ccRek != null || ccTgr != null)
            {
                //rekening en tegenrekening mogen ook omgewisseld voorkomen
                ClauseCollection ccSwapped = new ClauseCollection();
                ccSwapped.ClauseType = ClauseCombinationType.And;
                if (ccRek != null) { ccSwapped.InnerClauses.Add(ccRek); }
                if (ccTgr != null) { ccSwapped.InnerClauses.Add(ccTgr); }
                // The clone is taken before the loop below rewrites entities; cloning afterwards
                // would give two exchanged copies.
                ClauseCollection ccOriginal = ccSwapped.Clone();
                // The loop rewrites in place the entities of the clauses reached through
                // ccSwapped.AllClauses; any entity other than Rek or TgrNr is left as is.
                foreach (Clause clause in ccSwapped.AllClauses)
                {
                    if (clause.Entity == ClauseEntity.Rek) { clause.Entity = ClauseEntity.TgrNr; }
                    else if (clause.Entity == ClauseEntity.TgrNr) { clause.Entity = ClauseEntity.Rek; }
                }
                ClauseCollection ccBoth = new ClauseCollection();
                ccBoth.ClauseType = ClauseCombinationType.Or;
                ccBoth.InnerClauses.Add(ccSwapped);
                ccBoth.InnerClauses.Add(ccOriginal);
                // The two orientations are ORed together and then ANDed with the other filter
                // groups.
                retval.InnerClauses.Add(ccBoth);
            }

            return retval;
        }
		
		/// <summary>
		/// Goes straight to the data-layer table, which must be a MutatieTableBase or the cast
		/// throws InvalidCastException. Unlike VerwijderBoekjaar, it passes no deletedBy, and
		/// nothing here updates Cache.
		/// </summary>
		public void DeleteFullBoekjaar(int boekjaar)
		{
            ((MutatieTableBase)this.DLTable).DeleteFullBoekjaar(boekjaar);
        }
        /// <summary>
        /// Runs both per-year updates for every book year, in the order LoadAll returns them.
        /// </summary>
        public void FullUpdateMutatieType()
        {
            CommonTypes.Entities.BoekjaarCollection col = this.Administratie.Boekjaar.LoadAll();
            foreach (CommonTypes.Entities.Boekjaar boekjaar in col)
            {
                // The first false result from either call stops the whole loop. When
                // FullUpdateMutatieType fails for a year, FullUpdateFactuurMutaties for that year
                // and all later years are skipped.
                if (this.FullUpdateMutatieType(boekjaar.Jaar) == false) break;
                if (this.FullUpdateFactuurMutaties(boekjaar.Jaar) == false) break;
            }
            // BulkInsert is cleared after the loop, whether it finished or stopped early, but not
            // when a call throws.
            this.BulkInsert = false;
        }
    }
}
