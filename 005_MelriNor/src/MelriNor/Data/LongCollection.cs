/*
 * A list of 64-bit integers that passes most calls straight to an inner List<long>, and adds
 * set-style helpers, joining into text, parsing from text, and a search over sorted data. Values
 * can be given to the constructors as separate arguments, as another collection, or as
 * separator-delimited text. Union, LastMinuteAdd and Intersection use the linear Find, so each of
 * them takes time proportional to the product of the two sizes. Duplicates are allowed unless the
 * caller goes through the skip-if-present methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace MelriNor.Data
{
    /// <summary>
    /// simple list replacement for using List'long'
    /// </summary>
    [Serializable]
    public class LongCollection : IList<long>
    {
        #region Members
        /// <summary>
        /// The one backing store that every member reads or changes. It starts empty, so no
        /// constructor needs to create it.
        /// </summary>
        private List<long> _list = new List<long>();
        #endregion

        #region Constructors
        public LongCollection()
        {
        }
        /// <summary>note: specify at least one id!</summary>
        public LongCollection(long value1, params long[] args)
        {
            // The first value is a required parameter so that the call always carries at least one
            // value. Values keep their argument order.
            _list.Add(value1);
            foreach (long arg in args)
                _list.Add(arg);
        }

        public LongCollection(LongCollection input)
        {
            // A null source gives an empty collection instead of throwing.
            if (input == null)
                return;
            Add(input);
        }

        public LongCollection(string list)
            : this(list, ',')
        {
        }

        public LongCollection(string list, char separator)
        {
            if (list == null)
                return;
            if (list.Length == 0)
                return;
            // Entries that TryParse rejects are dropped without error. For example, "1,x,,3" gives
            // 1 and 3. Leading or trailing whitespace around a number is accepted by the default
            // integer style.
            string[] lists = list.Split(separator.ToString().ToCharArray());
            long value;
            foreach (string s in lists)
            {
                value = 0;
                if (long.TryParse(s, out value))
                    _list.Add(value);
            }
        }
        #endregion

        #region Methods
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        public long this[int index]
        {
            get
            {
                return (_list[index]);
            }
            set
            {
                _list[index] = value;
            }
        }

        public virtual void Add(long item)
        {
            _list.Add(item);
        }

        public virtual void Add(LongCollection list)
        {
            if (list == null)
                return;
            // Appends every value, including ones already present. Union is the method that skips
            // duplicates.
            _list.AddRange(list._list);
        }

        /// <summary>use Add(list) instead</summary>
        [Obsolete("Preferred method is Add(list)")]
        public virtual void AddRange(LongCollection list)
        {
            Add(list);
        }

        /// <summary>
        /// only added if the value is not already contained
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public LongCollection LastMinuteAdd(long value)
        {
            // Returns this so calls can be chained. Each call scans the whole list once.
            if (Find(value) < 0)
                Add(value);
            return this;
        }

        public LongCollection LastMinuteAdd(LongCollection values)
        {
            // Each value is checked against the list as it grows, so a value repeated in values is
            // added only once.
            foreach(long i in values)
                if (Find(i) < 0)
                    Add(i);
            return this;
        }

        public bool Remove(long item)
        {
            // Removes only the first occurrence.
            return _list.Remove(item);
        }

        public void Remove(LongCollection ids)
        {
            // Removes one occurrence for each entry in ids. If ids holds 5 twice, two 5s are
            // removed.
            foreach (long id in ids)
            {
                Remove(id);
            }
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public override string ToString()
        {
            return (ToString(','));
        }

        public string ToString(char separator)
        {
            if (_list.Count == 0)
                return ("");
            StringBuilder b = new StringBuilder();
            foreach (long i in _list)
            {
                // Every value is preceded by the separator, and the leading one is cut off
                // afterwards. For example, [1,2,3] builds ",1,2,3" and returns "1,2,3".
                b.Append(separator);
                b.Append(i);
            }
            if (b.Length > 0)
                return (b.ToString(1, b.Length - 1));
            return ("");
        }

        public string ToString(char separator, char quote)
        {
            StringBuilder b = new StringBuilder();
            foreach (long i in _list)
            {
                b.Append(separator);
                // With ',' and '\'' the list [1,2] becomes "'1','2'".
                b.Append(quote);
                b.Append(i);
                b.Append(quote);
            }
            if (b.Length > 0)
                return (b.ToString(1, b.Length - 1));
            return ("");
        }

        public string ToString(int start, int count)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                // Indexes past the end are skipped, and the separator is always a comma. With 5
                // items, start 3 and count 4 give items 3 and 4 only.
                if (start + i < _list.Count)
                    b.Append("," + _list[start + i].ToString());
            }
            if (b.Length > 0) return (b.ToString(1, b.Length - 1));
            return (b.ToString());
        }
        /// <summary>
        /// finds the item in the list - returns its ordinal or -1.
        /// </summary>
        public int Find(long item)
        {
            // Linear scan that returns the first matching index, the same result as IndexOf.
            for (int index = 0; index < _list.Count; index++)
                if (_list[index] == item)
                    return (index);
            return (-1);
        }

        public void Union(LongCollection list)
        {
            if (list == null)
                return;
            foreach (long item in list)
            {
                // Adds only values not already here. Duplicates that were already in this list
                // stay.
                if (Find(item) < 0)
                    _list.Add(item);
            }
        }

        public void Intersection(LongCollection list)
        {
            if (list == null)
                return;
            // any item from my list that is not contained in the parameter is removed from my list
            for (int i = _list.Count - 1; i >= 0; i--)
            {
                // The loop walks backwards so that RemoveAt shifts only indexes that have already
                // been checked.
                if (list.Find(_list[i]) < 0)
                    _list.RemoveAt(i);
            }
        }

        /// <summary>
        /// sorts the list in ascending order
        /// </summary>
        public void Sort()
        {
            _list.Sort();
        }

        public void Sort(Comparison<long> comparision)
        {
            _list.Sort(comparision);
        }

        /// <summary>
        /// if you want to sort IDList by number of elements in each, pass an IComparer&lt;T&gt;
        /// </summary>
        public void Sort(IComparer<long> comparer)
        {
            _list.Sort(comparer);
        }

        public void Sort(int index, int count, IComparer<long> comparer)
        {
            _list.Sort(index, count, comparer);
        }

        /// <summary>
        /// ICollection to IList are implemented through these others methods
        /// </summary>
        /// <returns></returns>
        IEnumerator<long> System.Collections.Generic.IEnumerable<long>.GetEnumerator()
        {
            // Explicit generic enumerator, used through IEnumerable<long> and LINQ.
            return ((IEnumerator<long>)_list.GetEnumerator());
        }

        public IEnumerator GetEnumerator()
        {
            // A foreach over a LongCollection variable binds to this non-generic enumerator, and
            // each object is unboxed to the loop variable's type.
            return ((IEnumerator)_list.GetEnumerator());
        }
        public int IndexOf(long item)
        {
            return _list.IndexOf(item);
        }
        public void Insert(int index, long item)
        {
            _list.Insert(index, item);
        }
        public bool Contains(long item)
        {
            return _list.Contains(item);
        }
        public bool Contains(LongCollection items)
        {
            // An empty items collection returns true.
            foreach (long item in items)
            {
                if (!_list.Contains(item))
                    return (false);
            }
            return (true);
        }
        public void CopyTo(long[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        // assumes the list is sorted in ascending order
        public long BinarySearch(long value)
        {
            // Searches the half-open window [lowest, highest). Once fewer than 5 entries remain,
            // they are scanned directly. For example, in [1,3,5,7,9,11,13] a search for 11 takes
            // middle 3 (value 7), sets lowest to 3, then scans indexes 3 to 6 and returns 5. An
            // empty list returns -1.
            int lowest = 0;
            int highest = _list.Count;
            int middle;
            while (true)
            {
                // if we are down to small numbers, just look at them all
                if (highest - lowest < 5)
                {
                    for (int index = lowest; index < highest; index++)
                        if (_list[index] == value)
                            return (index);
                    break;
                }

                // cut the list in two
                middle = (lowest + highest) / 2;

                // have we found the id?
                if (_list[middle] == value)
                    return (middle);

                // if it's bigger, set middle as the highest number
                // if it's smaller, set middle the lowest number
                if (_list[middle] > value)
                    highest = middle;
                else
                    lowest = middle;
            }

            // didn't find it
            return (-1);
        }

        public long Max
        {
            get
            {
                // An empty list returns long.MinValue.
                long max = long.MinValue;
                foreach (long val in _list)
                    max = Math.Max(max, val);
                return (max);
            }
        }

        public long Min
        {
            get
            {
                // An empty list returns long.MaxValue.
                long min = long.MaxValue;
                foreach (long val in _list)
                    min = Math.Min(min, val);
                return (min);
            }
        }
        #endregion
    }
}
