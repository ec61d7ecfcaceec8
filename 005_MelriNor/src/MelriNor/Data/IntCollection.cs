/*
 * A mutable list of integers that wraps one private List<int>, which every member reads or
 * changes. It can be built from listed values, from another collection, or from
 * separator-delimited text. On top of the list operations it offers set-style operations (Union,
 * Intersection, LastMinuteAdd, Contains of a collection), all of which use the linear Find.
 * Several ToString forms turn it back into delimited text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MelriNor.Data
{
	[Serializable]
	public class IntCollection : IList<int>
	{
		private List<int> _list = new List<int>();

		public IntCollection() { }
		public IntCollection(int value1, params int[] args)
		{
			_list.Add(value1);
			foreach (int value in args)
			{
				_list.Add(value);
			}
		}

		public IntCollection(IntCollection input)
		{
			if (input != null)
			{
				this.Add(input);
			}
		}
		public IntCollection(string list) : this(list,',') { }
		public IntCollection(string list, char separator)
		{
			if ((list != null) && (list.Length > 0))
			{
                // Pieces that int.TryParse rejects are skipped silently, so "1,,x,3" gives {1,3}.
                string[] str = list.Split(separator.ToString().ToCharArray());
                int item;
                foreach(string s in str)
                {
                    item = 0;
                    if (int.TryParse(s, out item))
                    {
                        _list.Add(item);
                    }
                }
			}
		}
		public int Count
		{
			get { return _list.Count; }
		}
		public int this[int index]
		{
			get { return _list[index]; }
			set { _list[index] = value; }
		}


		public virtual void Add(Int32 item)
		{
			_list.Add(item);
		}
		public virtual void Add(IntCollection list)
		{
			if (list != null)
			{
				_list.AddRange(list._list);
			}
		}

		[Obsolete("Preferred method is Add(list)")]
		public virtual void AddRange(IntCollection list)
		{
			this.Add(list);
		}

		public IntCollection LastMinuteAdd(int value)
		{
			// Adds only when the value is absent and returns this so calls can be chained;
			// {1,2}.LastMinuteAdd(2) stays {1,2}.
			if (this.Find(value) < 0)
			{
				this.Add(value);
			}
			return this;
		}
		public IntCollection LastMinuteAdd(IntCollection values)
		{
			foreach (int value in values)
			{
				if (this.Find(value) < 0)
				{
					this.Add(value);
				}
			}
			return this;
		}
		public bool Remove(Int32 item)
		{
			return _list.Remove(item);
		}

		public void Remove(IntCollection ids)
		{
			// Each id removes only its first occurrence, so {5,5} minus {5} leaves {5}.
			foreach (int delId in ids)
			{
				this.Remove(delId);
			}
		}
		public void RemoveAt(Int32 index)
		{
			_list.RemoveAt(index);
		}

		public void Clear()
		{
			_list.Clear();
		}

		public override String ToString()
		{
            return this.ToString(',');
		}

		public string ToString(char separator)
		{
            if (_list.Count == 0)
            {
                return "";
            }
			StringBuilder str = new StringBuilder();

			foreach (int value in _list)
			{
				// The separator goes before every value and the leading one is cut off afterwards,
				// so {3,7} builds ",3,7" and returns "3,7".
				str.Append(separator);
				str.Append(value);
			}
            if (str.Length > 0)
            {
                return str.ToString(1, str.Length - 1);
            }
            return "";
		}

		public string ToString(char separator, char quote)
		{
			StringBuilder str = new StringBuilder();

			foreach (int value in _list)
			{
				str.Append(separator);
				// Each value is wrapped in the quote character: {3,7} with ';' and '\'' gives
				// "'3';'7'".
				str.Append(quote);
				str.Append(value);
				str.Append(quote);
			}
			if (str.Length == 0)
			{
				return "";
			}
			return str.ToString(1, str.Length - 1);
		}

		public string ToString(int start, int count)
		{
			StringBuilder str = new StringBuilder();

			// Indices past the end are skipped and the separator is always a comma, so start 1,
			// count 5 on {4,5,6} gives "5,6".
			for (int i = 0; i < count; i++)
			{
				if ((start + i) < _list.Count)
				{
					str.Append("," + _list[start + i].ToString());
				}
			}

			if (str.Length > 0)
			{
				return str.ToString(1, str.Length - 1);
			}
            return str.ToString();
		}

		/// <summary>
		/// Linear scan that returns the first matching index or -1. Union, Intersection and
		/// LastMinuteAdd call it once per item, so their cost grows with the product of both sizes.
		/// </summary>
		public Int32 Find(Int32 item)
		{
			for (int i = 0; i < _list.Count; i++)
			{
				if (_list[i] == item)
				{
					return i;
				}
			}
			return -1;
		}
		public void Union(IntCollection list)
		{
			if (list == null)
			{
				return;
			}
			foreach (int item in list)
			{
				// Items appended earlier in this loop are found again, so a value repeated in list
				// is added only once, while duplicates already in this collection stay.
				if (this.Find(item) < 0)
				{
					_list.Add(item);
				}
			}
		}
		public void Intersection(IntCollection list)
		{
			if (list == null)
			{
				return;
			}
			// Walks backwards so RemoveAt never shifts an index that has not been checked yet.
			for (int i = _list.Count - 1; i >= 0; i--)
			{
				if (list.Find(_list[i]) < 0)
				{
					_list.RemoveAt(i);
				}
			}
		}
        public void Sort()
        {
            _list.Sort();
        }
        public void Sort(Comparison<int> comparision)
        {
            _list.Sort(comparision);
        }
        public void Sort(IComparer<int> comparer)
        {
            _list.Sort(comparer);
        }
        public void Sort(int index, int count, IComparer<int> comparer)
        {
            _list.Sort(index, count, comparer);
        }

		// IList,IEnumerable,ICollection
		public System.Collections.IEnumerator GetEnumerator()
		{
			// foreach over an IntCollection binds to this public non-generic enumerator, so each
			// element is boxed and unboxed; the generic one below is used only through
			// IEnumerable<int>.
			return _list.GetEnumerator();
		}
        IEnumerator<int> IEnumerable<int>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
		public Int32 IndexOf(Int32 item)
		{
			return _list.IndexOf(item);
		}

		public void Insert(Int32 index, Int32 item)
		{
			_list.Insert(index, item);
		}
		public bool Contains(Int32 item)
		{
			return _list.Contains(item);
		}

		public bool Contains(IntCollection items)
		{
			// Returns true when every item is present, including when items is empty.
			foreach(int test in items)
			{
				if (!_list.Contains(test))
				{
					return false;
				}
			}
			return true;
		}
		public void CopyTo(Int32[] array, Int32 arrayIndex)
		{
			_list.CopyTo(array, arrayIndex);
		}
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Uses a binary search to find value, and returns the index if found, otherwise -1.
		/// VERY IMPORTANT: collection must have been sorted.
		/// </summary>
		public int BinarySearch(int value)
		{
			int min = 0;
			int max = _list.Count;
			// Narrows the half-open range [min, max) while it holds at least 5 items, then scans
			// what is left. With width 5 or more, mid lies strictly inside the range, so setting
			// min = mid still shrinks it. With duplicates, any matching index may be returned.
			while ((max - min) >= 5)
			{
				// Binary search.
				int mid = (min + max) / 2;
				if (_list[mid] == value)
				{
					return mid;
				}
				if (_list[mid] > value)
				{
					max = mid;
				}
				else
				{
					min = mid;
				}
			}
			// Linear search over the remaining few items.
			for (int i = min; i < max; i++)
			{
				if (_list[i] == value)
				{
					return i;
				}
			}
			return -1;
		}

		public int Max
		{
			get
			{
				// An empty collection returns Int32.MinValue, and Min returns Int32.MaxValue.
				int max = Int32.MinValue;
				foreach(int i in _list)
				{
					max = Math.Max(max,i);
				}
				return max;
			}
		}
		public int Min
		{
			get
			{
				int min = Int32.MaxValue;
				foreach(int i in _list)
				{
					min = Math.Min(min,i);
				}
				return min;
			}
		}
	}
}
