/*
 * Typed collection of ExchangeRate entities over the untyped store g, which it inherits from
 * BaseEntityCollection. It can look up a rate in either direction. FindCode prefers a stored pair
 * that matches exactly; otherwise it derives the reverse rate from a clone, leaving stored items
 * unchanged. Items are added through typed overloads that skip nulls. XML round-trips write each
 * item as an "exchangerate" element under an "exchangerates" wrapper and read them back by
 * appending to g.
 */
namespace CommonTypes.Entities
{
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using MelriNor;
using MelriNor.Xml;
using MelriNor.Data;
using System.Text;
#endregion Using Directives

	[Serializable]
	public class ExchangeRateCollection
		: BaseEntityCollection, IEnumerable<ExchangeRate>
	{
		/// <summary>
		/// Distinct From codes of all rates, collected into a new UniqueStringCollection on each
		/// read. Tos does the same for To.
		/// </summary>
		protected StringCollection Froms
		{
			get
			{
				StringCollection coll = new UniqueStringCollection();
				foreach (ExchangeRate item in this)
					coll.Add(item.From);
				return coll;
			}
		}
		protected StringCollection Tos
		{
			get
			{
				StringCollection coll = new UniqueStringCollection();
				foreach (ExchangeRate item in this)
					coll.Add(item.To);
				return coll;
			}
		}
		/// <summary>
		/// The exact pass runs first, so a stored from→to rate wins even if its reverse is also
		/// stored. Only if none matches does the second pass look for to→from; for example, a
		/// stored EUR→USD at 1.25 answers USD→EUR with 0.8. Returns null if neither direction
		/// exists.
		/// </summary>
		public ExchangeRate FindCode(string from, string to)
		{
			foreach (ExchangeRate item in this)
				if (item.From == from && item.To == to)
					return item;

			foreach (ExchangeRate item in this)
				if (item.From == to && item.To == from)
				{
					// The stored rate is cloned before Invert, so the collection keeps its
					// original direction. ID is zeroed so the derived rate does not carry the
					// stored record's ID.
					ExchangeRate r = item.Clone();
					r.Invert();
					r.ID = 0;
					return r;
				}

			return null;
		}

		#region Constructors
		public ExchangeRateCollection()
		{
		}
		/// <summary>
		/// Creates one ExchangeRate per id through ExchangeRate(int) and adds each straight to g.
		/// </summary>
		public ExchangeRateCollection(IntCollection ids)
		{
			foreach (int id in ids)
				g.Add(new ExchangeRate(id));
		}
		public ExchangeRateCollection(ExchangeRate item)
			: this()
		{
			this.Add(item);
		}
		#endregion Constructors

		public new ExchangeRate this[int index]
		{
			get { return (ExchangeRate)g[index]; }
			set { g[index] = value; }
		}

		#region All Add methods

		/// <summary>
		/// Private so outside callers can add only ExchangeRate items through the typed overloads.
		/// </summary>
		private new void Add(params BaseEntity[] items)
		{
			base.Add(items);
		}
		/// <summary>
		/// A null array and null entries are skipped; Insert below does no such check.
		/// </summary>
		public void Add(params ExchangeRate[] items)
		{
			if (items != null)
				foreach (ExchangeRate item in items)
					if (item != null)
						this.g.Add(item);
		}
		private new void Add(BaseEntityCollection collection)
		{
			base.Add(collection);
		}
		public void Add(ExchangeRateCollection collection)
		{
			if (collection != null)
				foreach (ExchangeRate item in collection)
					this.Add(item);
		}

		#endregion All Add methods

		new public void Insert(int position, ExchangeRate item)
		{
			g.Insert(position, item);
		}
		new public ExchangeRate Find(int id)
		{
			return (ExchangeRate)base.Find(id);
		}

		new public int IndexOf(ExchangeRate item)
		{
			return g.IndexOf(item);
		}
		new public int IndexOf(ExchangeRate item, int index)
		{
			return g.IndexOf(item, index);
		}
		new public int IndexOf(ExchangeRate item, int index, int count)
		{
			return g.IndexOf(item, index, count);
		}

		#region Xml

		public override string ToXml()
		{
			return this.ToXml("exchangerates");
		}
		/// <summary>
		/// With root, the wrapper goes under root and the whole root's OuterXml is returned.
		/// Without root, the string is concatenated from each item's ToXml output.
		/// </summary>
		public override string ToXml(string tag, MelriNor.Xml.Node root)
		{
			if (root != null)
			{
				MelriNor.Xml.Node n = root.AppendChild(tag);
				foreach (BaseEntity item in g)
					item.ToXml("exchangerate", n);
				return root.OuterXml;
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("<" + tag + ">");
				foreach (BaseEntity item in g)
					sb.Append(item.ToXml("exchangerate"));
				sb.Append("</" + tag + ">");
				return sb.ToString();
			}
		}
		/// <summary>
		/// Appends to the existing items without clearing them. The Node overload reads direct
		/// exchangerate children, and FromXmlItem reads items/item.
		/// </summary>
		public override void FromXml(MelriNor.Xml.Document d)
		{
			foreach (MelriNor.Xml.Node nExchangeRate in d.SelectNodes("exchangerates/exchangerate"))
			{
				ExchangeRate exchangerate = new ExchangeRate();
				exchangerate.FromXml(nExchangeRate);
				g.Add(exchangerate);
			}
		}
		public void FromXml(MelriNor.Xml.Node d)
		{
			foreach (MelriNor.Xml.Node nExchangeRate in d.SelectNodes("exchangerate"))
			{
				ExchangeRate exchangerate = new ExchangeRate();
				exchangerate.FromXml(nExchangeRate);
				g.Add(exchangerate);
			}
		}

		public override void FromXmlItem(MelriNor.Xml.Document d)
		{
			foreach (MelriNor.Xml.Node nExchangeRate in d.SelectNodes("items/item"))
			{
				ExchangeRate exchangerate = new ExchangeRate();
				exchangerate.FromXml(nExchangeRate);
				g.Add(exchangerate);
			}

		}
		public new IEnumerator<ExchangeRate> GetEnumerator()
		{
			return new ExchangeRateEnumerator(g.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Casts each BaseEntity from the base enumerator to ExchangeRate, so an element of another
		/// type in g throws on Current.
		/// </summary>
		private class ExchangeRateEnumerator
			: IEnumerator<ExchangeRate>
		{
			private IEnumerator<BaseEntity> enumerator;
			public ExchangeRateEnumerator(IEnumerator<BaseEntity> enumerator)
			{
				this.enumerator = enumerator;
			}
			public ExchangeRate Current
			{
				get
				{
					return (ExchangeRate)enumerator.Current;
				}
			}
			public void Dispose()
			{
				enumerator.Dispose();
			}
			object IEnumerator.Current
			{
				get
				{
					return enumerator.Current;
				}
			}
			public bool MoveNext()
			{
				return enumerator.MoveNext();
			}
			public void Reset()
			{
				enumerator.Reset();
			}
		}
		#endregion Xml
	}
}
