/*
 * Holds ShopData entities in the base class's list g and exposes them typed through an indexer,
 * null-skipping Add overloads, Insert, Find, IndexOf and a casting enumerator. XML is written as
 * "shopdata" elements under a "shopdatas" tag, and each FromXml variant appends parsed items to
 * the current list. CBoIDs gathers the CBoID of every item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MelriNor.Data;
using MelriNor.Xml;

using CommonTypes.Clauses;

namespace CommonTypes.Entities
{
	[Serializable()]
	public class ShopDataCollection : BaseEntityCollection, IEnumerable<ShopData>
	{
		#region Constructors

		public ShopDataCollection()
			: base()
		{ }

        /// <summary>
        /// Creates empty ShopData objects that carry only their id.
        /// </summary>
        public ShopDataCollection(IntCollection ids)
            : this()
        {
            foreach (Int32 id in ids)
            {
                g.Add(new ShopData(id));
            }
        }

		public ShopDataCollection(ShopData item)
			: this()
		{
			this.Add(item);
		}

		#endregion

		#region Indexers

		public new ShopData this[Int32 index]
		{
			get
			{
				return (ShopData)g[index];
			}
			set
			{
				g[index] = value;
			}
		}

		#endregion

		#region Methods

		private new void Add(params BaseEntity[] items)
		{
			base.Add(items);
		}

		/// <summary>
		/// Appends in argument order, skips a null array or null entries, and does not check for
		/// duplicates.
		/// </summary>
		public void Add(params ShopData[] items)
		{
			if (items != null)
			{
				foreach (ShopData item in items)
				{
					if (item != null)
					{
						g.Add(item);
					}
				}
			}
		}

        private new void Add(BaseEntityCollection collection)
        {
            base.Add(collection);
        }

        public void Add(ShopDataCollection collection)
        {
            if (collection != null)
            {
                foreach (ShopData s in collection)
                {
                    Add(s);
                }
            }
        }

        /// <summary>
        /// Writes straight to g with no null check, unlike Add.
        /// </summary>
        public void Insert(Int32 position, ShopData item)
        {
            g.Insert(position, item);
        }
        
        /// <summary>
		/// Search for a item with a specific ID
		/// </summary>
		/// <param name="id">The ID we are looking for</param>
		/// <returns>The item if found otherwise return null</returns>
		public new ShopData Find(Int32 id)
		{
			return (ShopData)base.Find(id);
		}

        public int IndexOf(ShopData item)
        {
            return this.g.IndexOf(item);
        }

        public int IndexOf(ShopData item, int index)
        {
            return this.g.IndexOf(item, index);
        }

        public int IndexOf(ShopData item, int index, int count)
        {
            return this.g.IndexOf(item, index, count);
        }

        public override string ToXml()
		{
            return ToXml("shopdatas");
		}

		/// <summary>
		/// With a root, a tag child is appended, every item is written into it as "shopdata", and
		/// root.OuterXml is returned. With a null root, the text is concatenated around each item's
		/// own XML.
		/// </summary>
		public override string ToXml(string tag, Node root)
		{
			if (root != null)
			{
				Node n = root.AppendChild(tag);
				foreach (BaseEntity be in g)
				{
					be.ToXml("shopdata", n);
				}
				return root.OuterXml;
			}
			else
			{
				StringBuilder xml  = new StringBuilder();
				xml.Append("<" +tag + ">");
				foreach (BaseEntity be in g)
				{
					xml.Append(be.ToXml("shopdata"));
				}
				xml.Append("</" + tag + ">");
				return xml.ToString();
			}
		}

		/// <summary>
		/// Appends to the existing contents without clearing them; FromXml(Node) and FromXmlItem
		/// behave the same way for their paths.
		/// </summary>
		public override void FromXml(Document d)
		{
			foreach (Node n in d.SelectNodes("shopdatas/shopdata"))
			{
				ShopData i = new ShopData();
				i.FromXml(n);
				g.Add(i);
			}
		}

        public void FromXml(Node d)
        {
            foreach (Node n in d.SelectNodes("shopdata"))
            {
                ShopData i = new ShopData();
                i.FromXml(n);
                g.Add(i);
            }
        }

		public override void FromXmlItem(Document d)
		{
			foreach (Node n in d.SelectNodes("items/item"))
			{
				ShopData i = new ShopData();
				i.FromXml(n);
				g.Add(i);
			}
		}

		#endregion

		#region IEnumerable<ShopData> Members

		/// <summary>
		/// Casts each base entry to ShopData on Current, so a foreign entity in g throws
		/// InvalidCastException when it is read.
		/// </summary>
		class ShopDataEnumerator : IEnumerator<ShopData>
		{
			private IEnumerator<BaseEntity> enumerator;

			public ShopDataEnumerator(IEnumerator<BaseEntity> enumerator)
			{
				this.enumerator = enumerator;
			}
			#region IEnumerator<ShopData> Members

			public ShopData Current
			{
				get 
				{
					return (ShopData)enumerator.Current;
				}
			}

			#endregion

			#region IDisposable Members

			public void Dispose()
			{
				enumerator.Dispose();
			}

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current
			{
				get 
				{
					return (object)enumerator.Current;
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

			#endregion
		}

		public IEnumerator<ShopData> GetEnumerator()
		{
			return new ShopDataEnumerator(g.GetEnumerator());
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Builds a new collection on each read by adding every item's CBoID into a
		/// UniqueStringCollection in enumeration order.
		/// </summary>
		public StringCollection CBoIDs
		{
			get
			{
				UniqueStringCollection retVal = new UniqueStringCollection();
				foreach (ShopData s in this)
				{
					retVal.Add(s.CBoID);
				}
				return retVal;
			}
		}
	}
}
