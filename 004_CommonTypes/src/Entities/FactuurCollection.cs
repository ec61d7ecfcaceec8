/*
 * Typed collection of Factuur entities over the untyped store g, which it inherits from
 * BaseEntityCollection, with aggregate views across all invoices. Regels and DebCodes build fresh
 * collections on each read. The number lookups consider only invoices whose Doorgeboekt equals 1.
 * The string indexer adds a "regels" entry before falling back to the base. XML round-trips write
 * each item as a "factuur" element under a "factuurs" wrapper and read them back by appending to
 * g.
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
	public class FactuurCollection
		: BaseEntityCollection, IEnumerable<Factuur>
	{
		/// <summary>
		/// Flattens the Regels of every invoice, in collection order, into one new
		/// FactuurRegelCollection.
		/// </summary>
		public FactuurRegelCollection Regels
		{
			get
			{
				FactuurRegelCollection coll = new FactuurRegelCollection();
				foreach (Factuur item in this)
					coll.Add(item.Regels);
				return coll;
			}
		}
        /// <summary>
        /// Codes of each invoice's Debiteur, skipping invoices without one, collected into a
        /// UniqueB36Collection.
        /// </summary>
        public B36Collection DebCodes
        {
            get
            {
                UniqueB36Collection colls = new UniqueB36Collection();
                foreach (Factuur f in this)
                    if (f.Debiteur != null)
                        colls.Add(f.Debiteur.Code);
                return colls;
            }
        }
		/// <summary>
		/// With testBoeking, only invoices whose Doorgeboekt is 1 contribute their Nummer;
		/// otherwise every invoice does. The result is a UniqueIntCollection.
		/// </summary>
		public IntCollection Nummers(bool testBoeking)
		{
			IntCollection ids = new UniqueIntCollection();
			if (testBoeking)
			{
				foreach (Factuur item in this)
					if (item.Doorgeboekt == 1)
						ids.Add(item.Nummer);
			}
			else
			{
				foreach (Factuur item in this)
						ids.Add(item.Nummer);
			}
			return ids;
		}
		/// <summary>
		/// Only invoices with Doorgeboekt 1 are considered, so a matching Nummer with any other
		/// Doorgeboekt value yields null.
		/// </summary>
		public Factuur FindNummer(int nummer)
		{
			foreach (Factuur item in this)
				if (item.Doorgeboekt == 1 && item.Nummer == nummer)
					return item;
			return null;
		}
		/// <summary>
		/// Only the exact name "regels" is handled here; every other name goes to the base indexer.
		/// </summary>
		override public object this[string entityName]
		{
			get
			{
				if (entityName == "regels")
					return this.Regels;
				return base[entityName];
			}
		}
		#region Constructors
		public FactuurCollection()
		{
		}
		/// <summary>
		/// Creates one Factuur per id through Factuur(int) and adds each straight to g.
		/// </summary>
		public FactuurCollection(IntCollection ids)
		{
			foreach (int id in ids)
				g.Add(new Factuur(id));
		}
		public FactuurCollection(Factuur item)
			: this()
		{
			this.Add(item);
		}
		#endregion Constructors

		public new Factuur this[int index]
		{
			get { return (Factuur)g[index]; }
			set { g[index] = value; }
		}

		#region All Add methods

		/// <summary>
		/// Private so outside callers can add only Factuur items through the typed overloads.
		/// </summary>
		private new void Add(params BaseEntity[] items)
		{
			base.Add(items);
		}
		/// <summary>
		/// A null array and null entries are skipped; Insert below does no such check.
		/// </summary>
		public void Add(params Factuur[] items)
		{
			if (items != null)
				foreach (Factuur item in items)
					if (item != null)
						this.g.Add(item);
		}
		private new void Add(BaseEntityCollection collection)
		{
			base.Add(collection);
		}
		public void Add(FactuurCollection collection)
		{
			if (collection != null)
				foreach (Factuur item in collection)
					this.Add(item);
		}

		#endregion All Add methods

		new public void Insert(int position, Factuur item)
		{
			g.Insert(position, item);
		}
		new public Factuur Find(int id)
		{
			return (Factuur)base.Find(id);
		}

		new public int IndexOf(Factuur item)
		{
			return g.IndexOf(item);
		}
		new public int IndexOf(Factuur item, int index)
		{
			return g.IndexOf(item, index);
		}
		new public int IndexOf(Factuur item, int index, int count)
		{
			return g.IndexOf(item, index, count);
		}

		#region Xml

		public override string ToXml()
		{
			return this.ToXml("factuurs");
		}
		/// <summary>
		/// With root, the wrapper is appended under root and the whole root's OuterXml is returned.
		/// Without root, a string is concatenated from each item's ToXml output.
		/// </summary>
		public override string ToXml(string tag, MelriNor.Xml.Node root)
		{
			if (root != null)
			{
				MelriNor.Xml.Node n = root.AppendChild(tag);
				foreach (BaseEntity item in g)
					item.ToXml("factuur", n);
				return root.OuterXml;
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("<" + tag + ">");
				foreach (BaseEntity item in g)
					sb.Append(item.ToXml("factuur"));
				sb.Append("</" + tag + ">");
				return sb.ToString();
			}
		}
		/// <summary>
		/// Appends to the existing items without clearing them; Factuur.FromXml also reads
		/// nummerlocked and valuta. The Node overload reads direct factuur children, and
		/// FromXmlItem reads items/item.
		/// </summary>
		public override void FromXml(MelriNor.Xml.Document d)
		{
			foreach (MelriNor.Xml.Node nFactuur in d.SelectNodes("factuurs/factuur"))
			{
				Factuur factuur = new Factuur();
				factuur.FromXml(nFactuur);
				g.Add(factuur);
			}
		}
		public void FromXml(MelriNor.Xml.Node d)
		{
			foreach (MelriNor.Xml.Node nFactuur in d.SelectNodes("factuur"))
			{
				Factuur factuur = new Factuur();
				factuur.FromXml(nFactuur);
				g.Add(factuur);
			}
		}

		public override void FromXmlItem(MelriNor.Xml.Document d)
		{
			foreach (MelriNor.Xml.Node nFactuur in d.SelectNodes("items/item"))
			{
				Factuur factuur = new Factuur();
				factuur.FromXml(nFactuur);
				g.Add(factuur);
			}

		}
		public new IEnumerator<Factuur> GetEnumerator()
		{
			return new FactuurEnumerator(g.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Casts each BaseEntity from the base enumerator to Factuur, so an element of another type
		/// in g throws on Current.
		/// </summary>
		private class FactuurEnumerator
			: IEnumerator<Factuur>
		{
			private IEnumerator<BaseEntity> enumerator;
			public FactuurEnumerator(IEnumerator<BaseEntity> enumerator)
			{
				this.enumerator = enumerator;
			}
			public Factuur Current
			{
				get
				{
					return (Factuur)enumerator.Current;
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
