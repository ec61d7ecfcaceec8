using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace MelriNor.Data
{
	/// <summary>
	/// Simple list of strings, the string sibling of IntCollection. A string list given to the
	/// constructor is split on commas; ToString() joins with commas again.
	/// </summary>
	[Serializable]
	public class StringCollection : IEnumerable<string>
	{
		private List<string> _list = new List<string>();

		public StringCollection() { }

		/// <summary>
		/// Splits list on commas, so "a,b" gives two items. A null or empty string gives an empty
		/// collection. Empty entries are kept: "a,,b" gives three items.
		/// </summary>
		public StringCollection(string list)
		{
			if ((list != null) && (list.Length > 0))
			{
				_list.AddRange(list.Split(','));
			}
		}

		public int Count
		{
			get { return _list.Count; }
		}
		public string this[int index]
		{
			get { return _list[index]; }
		}

		public virtual void Add(string item)
		{
			_list.Add(item);
		}
		public virtual void Add(StringCollection list)
		{
			if (list != null)
			{
				_list.AddRange(list._list);
			}
		}

		public bool Contains(string item)
		{
			return _list.Contains(item);
		}

		public void Clear()
		{
			_list.Clear();
		}

		public void Sort()
		{
			_list.Sort();
		}

		public string[] ToArray()
		{
			return _list.ToArray();
		}

		public override string ToString()
		{
			return ToString(",");
		}

		public string ToString(string separator)
		{
			return string.Join(separator, _list.ToArray());
		}

		/// <summary>
		/// Joins the items from index on, each between quote characters, with every quote inside
		/// an item replaced by escapedQuote. For example, {"a","b'c"} with ',', '\'', "''", 0
		/// gives 'a','b''c'.
		/// </summary>
		public string ToString(char separator, char quote, string escapedQuote, int index)
		{
			StringBuilder str = new StringBuilder();
			for (int i = index; i < _list.Count; i++)
			{
				if (i > index)
				{
					str.Append(separator);
				}
				str.Append(quote);
				str.Append(_list[i].Replace(quote.ToString(), escapedQuote));
				str.Append(quote);
			}
			return str.ToString();
		}

		public IEnumerator<string> GetEnumerator()
		{
			return _list.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}
