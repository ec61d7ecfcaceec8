using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using MelriNor;
using MelriNor.Xml;
using MelriNor.Data;

namespace CommonTypes.Entities
{
    /// <summary>
    /// <see cref="IEnumerable"/> compatible collection datatype for <see cref="BaseEntity"/>.
    /// </summary>
    [Serializable()]
    public class BaseEntityCollection : IEnumerable<BaseEntity>
    {
        /// <summary>
        /// Current item. This field is set from within the string indexer with an array-based expression
        /// (such as "samples.3.material.name")
        /// </summary>
        public int Current = 0;
        #region variables
        protected List<BaseEntity> g = new List<BaseEntity>();
        #endregion

        #region constructors
        /// <summary>
        /// default (and empty) constructor
        /// </summary>
        public BaseEntityCollection()
        {
        }
        /// <summary>
        /// constructor for single item
        /// </summary>
        /// <param name="item"></param>
        public BaseEntityCollection(BaseEntity item)
        {
            this.Add(item);
        }
        #endregion

        #region object creators
        /// <summary>
        /// Create single object. Override for instance derived from same collection
        /// </summary>
        /// <returns></returns>
        public virtual BaseEntity CreateSingle()
        {
            return new BaseEntity();
        }
        #endregion

        #region collection things

        #region programdate
        /// <summary>
        /// Sets the programdate for all items
        /// </summary>
        /// <param name="dt"></param>
        public void SetProgramDate(DateTime dt)
        {
            foreach (BaseEntity e in g)
            {
                e.ProgramDate = dt;
            }
        }
        #endregion

        #region accessors
        /// <summary>
        /// accesses item directly by index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public BaseEntity this[int index]
        {
            get { return g[index]; }
            set { g[index] = value; }
        }

        public virtual object this[string entityName]
        {
            get
            {
                if ((entityName == "count") || (entityName == "aantal"))
                {
                    return g.Count;
                }

                // Recognised aggregates are SUM and COUNT with an argument in parentheses, e.g.
                // "SUM(amount)"; the name is matched anywhere in the string and is case-sensitive,
                // so "sum(amount)" falls through to the path lookup below.
                Regex rxpCount = new Regex(@"(SUM|COUNT)\(([^\)]+)\)");
                Match mCount = rxpCount.Match(entityName);
                if (mCount.Success)
                {
                    // The case labels below include AVG, but the pattern only captures SUM or
                    // COUNT, so the AVG branches are reached only if the pattern is widened.
                    string function = mCount.Groups[1].Value;
                    switch (function)
                    {
                        case "COUNT":
                            return g.Count;

                        case "SUM":
                        case "AVG":
                            object value = null;
                            for (int i = 0; i < g.Count; i++)
                            {
                                // Group 2 is passed unchanged as a path to each item's own string
                                // indexer, so nested paths such as "SUM(lines.amount)" are
                                // resolved per item.
                                object item = g[i][mCount.Groups[2].Value];
                                if (item != null)
                                {
                                    // Null values are skipped, and values that are neither int,
                                    // Money nor decimal are ignored. The first non-null value
                                    // fixes the running type, so mixing types across items makes
                                    // the later casts throw InvalidCastException.
                                    if (item is int)
                                    {
                                        if (value == null)
                                        {
                                            value = item;
                                        }
                                        else
                                        {
                                            // Plain int addition: with unchecked arithmetic, a
                                            // very large sum wraps around silently.
                                            value = (int)value + (int)item;
                                        }
                                        if (mCount.Groups[1].Value == "AVG")
                                        {
                                            value = (int)value / g.Count;
                                        }
                                    }
                                    else if (item is Money)
                                    {
                                        if (value == null)
                                        {
                                            value = item;
                                        }
                                        else
                                        {
                                            value = (Money)value + (Money)item;
                                        }
                                        if (mCount.Groups[1].Value == "AVG")
                                        {
                                            value = (Money)value / (decimal)g.Count;
                                        }
                                    }
                                    else if (item is decimal)
                                    {
                                        if (value == null)
                                        {
                                            value = item;
                                        }
                                        else
                                        {
                                            value = (decimal)value + (decimal)item;
                                        }
                                        if (mCount.Groups[1].Value == "AVG")
                                        {
                                            value = (decimal)value / g.Count;
                                        }
                                    }
                                }
                            }
                            // Returns null when the collection is empty or no item yields a
                            // summable value, not zero; callers must handle null.
                            return value;

                        default:
                            return null;
                    }
                }

                string restName = entityName;
                // A path such as "3.material.name" selects item 3 and passes "material.name" to
                // that item. A path without a leading number selects item 0 and passes the whole
                // path on, so "material.name" reads from the first item.
                string[] parts = entityName.Split(".".ToCharArray());
                int index = 0;
                if (Conversions.IsNumeric(parts[0]))
                {
                    index = Conversions.StringToInt(parts[0]);
                    // The +1 also drops the separating dot. For "3" alone the rest would be
                    // shorter than 2 characters, so it becomes empty and the item itself is
                    // returned.
                    int removalLength = parts[0].Length + 1;
                    if (restName.Length >= removalLength)
                    {
                        restName = restName.Substring(parts[0].Length + 1);
                    }
                    else
                    {
                        restName = "";
                    }
                }
                // An out-of-range index returns null instead of throwing, and leaves Current
                // unchanged.
                if ((index >= 0) && (index < g.Count))
                {
                    // Current is updated only when the lookup hits an item, so it records the
                    // position of the last successful path access.
                    Current = index;
                    if (restName.Length > 0)
                    {
                        return g[index][restName];
                    }
                    else
                    {
                        return g[index];
                    }
                }
                return null;
            }
        }
        #endregion

        #region count
        /// <summary>
        /// the number of items contained
        /// </summary>
        public int Count
        {
            get { return g.Count; }
        }
        #endregion

        #region add/remove items
        /// <summary>
        /// add item(s)
        /// </summary>
        /// <param name="items"></param>
        public virtual void Add(params BaseEntity[] items)
        {
            if (items != null)
            {
                foreach (BaseEntity item in items)
                {
                    // Null entries are dropped without notice, so Count may grow by less than the
                    // number of arguments.
                    if (item != null) g.Add(item);
                }
            }
        }

        /// <summary>
        /// remove single item from collection
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            g.RemoveAt(index);
        }

        /// <summary>
        /// add item(s)
        /// </summary>
        /// <param name="collection"></param>
        public void Add(BaseEntityCollection collection)
        {
            if (collection != null)
            {
                // Adding a collection to itself enumerates g while appending to it; List<T> then
                // throws InvalidOperationException.
                foreach (BaseEntity item in collection)
                {
                    this.Add(item);
                }
            }
        }
        #endregion

        #region clear
        /// <summary>
        /// clear collection
        /// </summary>
        public void Clear()
        {
            g.Clear();
        }
        #endregion

        #region find specific items
        /// <summary>
        /// find
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public BaseEntity Find(int id)
        {
            foreach (BaseEntity p in g)
            {
                if (p.ID == id)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Find
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public BaseEntity Find(Predicate<BaseEntity> match)
        {
            // Returns the first match in list order, or null when none matches.
            return (BaseEntity)g.Find(match);
        }
        #endregion

        #region id lists
        /// <summary>
        /// create list of ids
        /// </summary>
        /// <returns></returns>
        public IntCollection IDs
        {
            get
            {
                IntCollection ids = new IntCollection();
                foreach (BaseEntity p in g)
                {
                    ids.Add(p.ID);
                }
                return ids;
            }
        }
        #endregion

        #region sort
        /// <summary>
        /// sort
        /// </summary>
        public void Sort()
        {
            // Uses BaseEntity's default comparer; if BaseEntity does not implement IComparable,
            // List<T>.Sort throws InvalidOperationException when there are two or more items.
            g.Sort();
        }

        /// <summary>
        /// sort
        /// </summary>
        /// <param name="comparison"></param>
        public void Sort(Comparison<BaseEntity> comparison)
        {
            g.Sort(comparison);
        }
        #endregion
        #endregion

        #region IEnumerable<BaseEntity> Members
        /// <summary>
        /// Get enumerator
        /// </summary>
        /// <returns></returns>
        public IEnumerator<BaseEntity> GetEnumerator()
        {
            return (IEnumerator<BaseEntity>)g.GetEnumerator();
        }
        #endregion

        #region IEnumerable Members
        /// <summary>
        /// Get enumerator
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return g.GetEnumerator();
        }
        #endregion
        #region move
        public void MoveItem(int srcIndex,int destIndex)
        {
            // Only the source index is validated by the list access. The destination is clamped to
            // the shortened list, so any index past the end moves the item to the end. For items
            // [A,B,C], MoveItem(0,2) removes A, giving [B,C], then inserts at 2, giving [B,C,A].
            if (srcIndex != destIndex)
            {
                BaseEntity item = g[srcIndex];
                g.RemoveAt(srcIndex);
                g.Insert(Math.Min(destIndex, g.Count), item);
            }
        }
        #endregion

        #region Xml
        /// <summary>
        /// Serialize to Xml text, override if desired
        /// </summary>
        /// <returns></returns>
        public virtual string ToXml()
        {
            return ToXml("baseentities", null);
        }

        /// <summary>
        /// Serialize to Xml text, override if desired
        /// </summary>
        /// <param name="tag">Tag that this object gets encapsulated by</param>
        /// <returns></returns>
        public virtual string ToXml(string tag)
        {
            return ToXml(tag, null);
        }

        /// <summary>
        /// Serialize to Xml text, override if desired
        /// </summary>
        /// <param name="tag">Tag that this object gets encapsulated by</param>
        /// <param name="root">xml node that is parent of this node. If null, parent needs to close tag</param>
        /// <returns></returns>
        public virtual string ToXml(string tag, Node root)
        {
            // With a root node, children are appended there and the whole root's XML is returned,
            // not just this collection's fragment. Without one, the tag is written as raw text and
            // each entity serialises itself standalone.
            if ((object)root != null)
            {
                Node n = root.AppendChild(tag);
                foreach (BaseEntity e in g)
                {
                    e.ToXml("baseentity", n);
                }
                return root.OuterXml;
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<" + tag + ">");
                foreach (BaseEntity e in g)
                {
                    sb.Append(e.ToXml());
                }
                sb.Append("</" + tag + ">");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Deserialize from Xml text, override if desired
        /// </summary>
        /// <returns></returns>
        public virtual void FromXml(Document d)
        {
            // Items are appended to the existing contents, and plain BaseEntity instances are
            // created, not CreateSingle(). Callers wanting a fresh or typed load must clear or
            // override.
            foreach (Node n in d.SelectNodes("baseentities/baseentity"))
            {
                BaseEntity e = new BaseEntity();
                e.FromXml(n);
                g.Add(e);
            }
        }

        /// <summary>
        /// Deserialize from Xml text, override if desired
        /// </summary>
        /// <returns></returns>
        public virtual void FromXmlItem(Document d)
        {
            // Same as FromXml, but reads the "items/item" layout.
            foreach (Node n in d.SelectNodes("items/item"))
            {
                BaseEntity e = new BaseEntity();
                e.FromXml(n);
                g.Add(e);
            }
        }
        #endregion

        #region find/predicate functions
        /// <summary>
        /// Find item by ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Predicate<BaseEntity> FindByID(int id)
        {
            // The returned delegate captures id and throws on a null item, unlike BFD_ID and
            // CTD_ID, which tolerate nulls.
            return delegate(BaseEntity item) { return (item.ID == id); };
        }

        /// <summary>
        /// Finds index of first item with given ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int FindIndex(int id)
        {
            return this.FindIndex(FindByID(id));
        }

        /// <summary>
        /// Finds index of first item that matches
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public int FindIndex(Predicate<BaseEntity> match)
        {
            return g.FindIndex(match);
        }

        /// <summary>
        /// Finds index of first item that matches, starting at startIndex
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        public int FindIndex(int startIndex, Predicate<BaseEntity> match)
        {
            return g.FindIndex(startIndex, match);
        }

        /// <summary>
        /// Finds index of first item that matches within the given range
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        public int FindIndex(int startIndex, int count, Predicate<BaseEntity> match)
        {
            return g.FindIndex(startIndex, count, match);
        }
        #endregion

        #region ToString()
        /// <summary>
        /// String representation
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.GetType().ToString() + "; " + this.Count.ToString(CultureInfo.InvariantCulture) + " items";
        }
        #endregion

        #region stuff
        /// <summary>
        /// build index
        /// </summary>
        /// <returns></returns>
        public virtual Index BuildIndex()
        {
            Index i = new Index();
            foreach (BaseEntity e in g)
            {
                i.Add(new Index(e));
            }
            return i;
        }

        /// <summary>
        /// capacity of list of items
        /// </summary>
        public int Capacity
        {
            get { return g.Capacity; }
            set { g.Capacity = value; }
        }
        #endregion

        #region binary stuff
        /// <summary>
        /// binary find index
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public int BinaryFindIndex(int ID)
        {
            return BinaryFindIndex(BFD_ID, ID);
        }

        /// <summary>
        /// A delegate that returns 0 if the item matches the given value, a positive number if the item comes after it,
        /// and a negative number otherwise
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public delegate int BinaryFindDelegate(BaseEntity item, object value);
        /// <summary>
        /// find an item in a (sorted) collection
        /// </summary>
        /// <param name="bfd"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int BinaryFindIndex(BinaryFindDelegate bfd, object value)
        {
            // Precondition: the items must be sorted in the order bfd expects, otherwise matches
            // can be missed. Returns -1 when nothing is found, including on an empty list.
            int start = 0;
            int end = g.Count;
            int current;

            // Bisection narrows [start,end) while the span is at least 5, then a linear scan
            // finishes it. Start is set to current rather than current+1, so the loop relies on
            // the span shrinking through the midpoint and on the final scan.
            while (end - start >= 5)
            {
                current = (end + start) / 2;
                // On duplicates, the bisection may return any of the equal items, not the first
                // one.
                int cdr = (int)bfd(g[current], value);
                if (cdr == 0)
                {
                    return current;
                }
                else if (cdr > 0)
                {
                    end = current;
                }
                else
                {
                    start = current;
                }
            }

            // The remaining span has fewer than 5 items, so a linear scan is cheap and covers the
            // end cases.
            current = start;
            while (current < end)
            {
                if ((int)bfd(g[current], value) == 0)
                {
                    return current;
                }
                current++;
            }
            return -1;
        }

        /// <summary>
        /// binary find
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public BaseEntity BinaryFind(int ID)
        {
            return this.BinaryFind(BFD_ID, ID);
        }

        /// <summary>
        /// binary find
        /// </summary>
        /// <param name="bfd"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public BaseEntity BinaryFind(BinaryFindDelegate bfd, object value)
        {
            int ind = this.BinaryFindIndex(bfd, value);
            if (ind >= 0)
            {
                return g[ind];
            }
            return null;
        }
        #endregion

        /// <summary>
        /// A null item sorts before every value. The cast requires value to be a boxed int,
        /// otherwise InvalidCastException is thrown.
        /// </summary>
        int BFD_ID(BaseEntity item, object value)
        {
            if (item == null)
            {
                return -1;
            }
            return item.ID.CompareTo((int)value);
        }

        /// <summary>
        /// Orders nulls first and otherwise by ID; it is suitable for OrderedInsert and Sort.
        /// </summary>
        public static int CTD_ID(BaseEntity item1, BaseEntity item2)
        {
            if (item1 == null && item2 == null)
            {
                return 0;
            }
            else if (item1 == null)
            {
                return -1;
            }
            else if (item2 == null)
            {
                return 1;
            }
            return item1.ID.CompareTo(item2.ID);
        }


        /// <summary>
        /// A delegate that returns a negative, zero, or a positive number depending on whether item1 should come first, second,
        /// or that they are equal in the order of a sorted collection
        /// </summary>
        /// <param name="item1"></param>
        /// <param name="item2"></param>
        /// <returns></returns>
        public delegate int CompareToDelegate(BaseEntity item1,BaseEntity item2);
        /// <summary>
        /// inserts an item into the collection and keeps them in order
        /// </summary>
        /// <param name="ctd">delegate that can compare two items and returns the order of item1 relative to item2</param>
        /// <param name="item"></param>
        public void OrderedInsert(BaseEntity item, CompareToDelegate ctd)
        {
            // Add ignores a null item, so inserting null into an empty collection leaves it empty.
            if (this.Count == 0)
            {
                this.Add(item);
                return;
            }
            int start = 0;
            int end = this.Count;
            int current=0;

            // The same narrowing as in BinaryFindIndex. If the loop never runs (4 items or fewer),
            // current stays 0 and the check below tests item 0.
            while (end - start > 4)
            {
                current = (end + start) / 2;
                if (ctd(this[current], item) == 0)
                {
                    break;
                }

                if (ctd(this[current], item) < 0)
                {
                    start = current;
                }
                else
                {
                    end = current;
                }
            }

            // If current landed on an equal item, step back to the first of the run of equal
            // items.
            if (ctd(this[current], item) == 0)
            {
                while (current > 0)
                {
                    if (ctd(this[current - 1], item) != 0)
                    {
                        break;
                    }
                    current--;
                }
            }
            else
            {
                // No equal item was found at current, so scan the remaining window for the first
                // item that sorts after the new one. If none does, current ends at end.
                current = start;
                while (current < end)
                {
                    if (ctd(this[current], item) > 0)
                    {
                        break;
                    }
                    current++;
                }
            }
            // Insert at Count would also work. Add, however, drops a null item, while Insert would
            // store it.
            if (current < this.Count)
            {
                g.Insert(current, item);
            }
            else
            {
                this.Add(item);
            }
        }
    }
}
