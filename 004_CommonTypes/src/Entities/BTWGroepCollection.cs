using System;
using System.Collections.Generic;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
	/// <summary>
	/// BTWGroepCollection Collection
	/// </summary>
	[Serializable]
	public class BTWGroepCollection : BaseEntityCollection, IEnumerable<BTWGroep>
	{
		#region Methods

			/// <summary>
			/// Returns the first group whose Code, as text, equals code exactly and
			/// case-sensitively. Returns null when nothing matches or the collection is empty.
			/// </summary>
			public BTWGroep FindCode(string code)
			{
				foreach (BTWGroep Item in this)
				{
					if (Item.Code != null && Item.Code.ToString() == code)
					{
						return Item;
					}
				}

				return null;
			}

		#endregion Methods

		#region Properties

		/// <summary>
		/// An MelriNor.Data.StringCollection of all BTWGroep codes in this collection
		/// </summary>
		public MelriNor.Data.StringCollection Codes
		{
			get
			{
                // The unique collection lists a code shared by two groups only once. It is handed
                // back as the plain StringCollection type.
                MelriNor.Data.UniqueStringCollection ids = new MelriNor.Data.UniqueStringCollection();

				foreach (BTWGroep Item in this)
				{
					ids.Add(Item.Code.ToString());
				}
				return ids;
			}
		}


		#endregion Properties

		#region Constructors

		/// <summary>
		/// Create a new instance of the <see cref="BTWGroepCollection" /> class with the BTWGroepCollection.
		/// </summary>
		public BTWGroepCollection(): base()
		{}

		/// <summary>
		/// Create a new instance of the <see cref="BTWGroepCollection" /> class with the BTWGroepCollection.
		/// </summary>
		/// <param name="ids">An MelriNor.Data.IntCollection of Ids to load from the DataBase</param>
		public BTWGroepCollection(MelriNor.Data.IntCollection ids)
		{
			// Each id becomes a new BTWGroep built with the id constructor. Duplicate ids are not
			// filtered out.
			foreach (int id in ids)
				base.g.Add(new BTWGroep(id));
		}

		/// <summary>
		/// Create a new instance of the <see cref="BTWGroepCollection" /> class with the BTWGroepCollection.
		/// </summary>
		/// <param name="item">A <see cref="BTWGroep" /> object</param>
		public BTWGroepCollection(BTWGroep item): this()
		{
			Add(item);
		}

		#endregion Constructors

		#region Indexer

		/// <summary>
		/// Retrieve a specific BTWGroep object using Index notation
		/// </summary>
		public new BTWGroep this[int index]
		{
			get { return (BTWGroep)base.g[index]; }
			set { base.g[index] = value; }
		}

		#endregion Indexer

		#region Add()

		/// <summary>
		/// This is private so callers can only add BTWGroep items, which keeps the casts in the
		/// indexer and enumerator valid.
		/// </summary>
		private new void Add(params BaseEntity[] items)
		{
			base.Add(items);
		}

		/// <summary>
		/// Add an array of <see cref="BTWGroep" /> objects to the Collection
		/// </summary>
		/// <param name="items">An array of <see cref="BTWGroep" /> objects to add.</param>
		public void Add(params BTWGroep[] items)
		{
			// A null array and null entries are skipped without being stored.
			if (items != null)
			{
				foreach (BTWGroep Item in items)
				{
					if (Item != null)
						base.g.Add(Item);
				}
			}
		}

		/// <summary>
		/// This is private for the same reason: a general BaseEntityCollection could bring in items
		/// of another type.
		/// </summary>
		private new void Add(BaseEntityCollection collection)
		{
			base.Add(collection);
		}

		/// <summary>
		/// Add a BTWGroepCollection collection to the Collection
		/// </summary>
		/// <param name="collection">The <see cref="BTWGroepCollection" /> collection to add.</param>
		public void Add(BTWGroepCollection collection)
		{
			if (collection != null)
			{
				// Each item goes through Add, so null items in the source are skipped here too.
				foreach (BTWGroep Item in collection)
					this.Add(Item);
			}
		}

		#endregion Add()

		#region Insert()
		/// <summary>
		/// Insert a <see cref="BTWGroep" /> object at a certain position
		/// </summary>
		/// <param name="position">The position where to insert the BTWGroep</param>
		/// <param name="item">The <see cref="BTWGroep" /> object to add.</param>
		public void Insert(int position, BTWGroep item)
		{
			// Unlike Add, the item is inserted exactly as given.
			base.g.Insert(position, item);
		}
		#endregion Insert()

		#region Find()
		/// <summary>
		/// Find a BTWGroep using the ID of the BTWGroep
		/// </summary>
		/// <param name="id">The ID of the BTWGroep to find</param>
		/// <returns>A <see cref="BTWGroep" /> object with the id, null if notfound</returns>
		public new BTWGroep Find(int id)
		{
			return (BTWGroep)base.Find(id);
		}
		#endregion Find()

		#region IndexOf()
		/// <summary>
		/// Find a <see cref="BTWGroep" /> object using the ID of a BTWGroep
		/// </summary>
		/// <param name="item">The <see cref="BTWGroep" /> object to find</param>
		/// <returns>The index of the found BTWGroep, -1 if not found</returns>
		public int IndexOf(BTWGroep item)
		{
			// Matching uses the inner list's IndexOf, so it follows the item's Equals.
			return base.g.IndexOf(item);
		}

		/// <summary>
		/// Find a <see cref="BTWGroep" /> object using the ID of a BTWGroep
		/// </summary>
		/// <param name="item">The <see cref="BTWGroep" /> object to find</param>
		/// <param name="index">Start searching at this index</param>
		/// <returns>The index of the found BTWGroep, -1 if not found</returns>
		public int IndexOf(BTWGroep item, int index)
		{
			return base.g.IndexOf(item, index);
		}

		/// <summary>
		/// Find a <see cref="BTWGroep" /> object using the ID of a BTWGroep
		/// </summary>
		/// <param name="item">The <see cref="BTWGroep" /> object to find</param>
		/// <param name="index">Start searching at this index</param>
		/// <param name="count">Perform a search for a maximum count objects</param>
		/// <returns>The index of the found BTWGroep, -1 if not found</returns>
		public int IndexOf(BTWGroep item, int index, int count)
		{
			return base.g.IndexOf(item, index, count);
		}
		#endregion IndexOf()

		#region IXML

		public override string ToXml()
		{
			// This is the default outer tag. FromXml(Document) reads back "btwgroeps/btwgroep", so
			// the two names must change together.
			return ToXml("btwgroeps");
		}

		public override string ToXml(string tag, Node root)
		{
			// With a root, the items are appended under a new child node, and the XML of the whole
			// root is returned, not only this collection's part.
			if (root != null)
			{
				Node cNode = root.AppendChild(tag);
				foreach (BaseEntity be in this)
					be.ToXml("btwgroep", cNode);

				return root.OuterXml;
			}

			// Without a root, the XML is built as text. The tag is inserted as is, so it must be a
			// valid element name.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("<" + tag + ">");
			foreach (BaseEntity be in this)
				sb.Append(be.ToXml("btwgroep"));
			sb.Append("</" + tag + ">");
			return sb.ToString();
		}

		public override void FromXml(Document d)
		{
			// New items are added after any existing contents; the collection is not cleared
			// first.
			foreach (Node xn in d.SelectNodes("btwgroeps/btwgroep"))
			{
				BTWGroep obj = new BTWGroep();
				obj.FromXml(xn);
				base.g.Add(obj);
			}
		}

		public void FromXml(Node n)
		{
			// Reads only the direct "btwgroep" children of n, which is what the node form of ToXml
			// writes under its tag.
			foreach (Node xn in n.SelectNodes("btwgroep"))
			{
				BTWGroep obj = new BTWGroep();
				obj.FromXml(xn);
				base.g.Add(obj);
			}
		}

		public override void FromXmlItem(Document d)
		{
			// Reads the generic "items/item" layout instead of the typed tag names.
			foreach (Node xn in d.SelectNodes("items/item"))
			{
				BTWGroep obj = new BTWGroep();
				obj.FromXml(xn);
				base.g.Add(obj);
			}
		}
		#endregion IXML

		#region IEnumerable

		public new IEnumerator<BTWGroep> GetEnumerator()
		{
			// Wraps the inner enumerator so that foreach yields typed BTWGroep items.
			return new BTWGroepEnumerator(base.g.GetEnumerator());
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		// Inner class implements IEnumerator interface:
		private class BTWGroepEnumerator : IEnumerator<BTWGroep>
		{
			private IEnumerator<BaseEntity> enumerator;

			public BTWGroepEnumerator(IEnumerator<BaseEntity> enumerator)
			{
				this.enumerator = enumerator;
			}

			public BTWGroep Current
			{
				get
				{
					// This cast relies on the collection holding only BTWGroep items.
					return (BTWGroep)enumerator.Current;
				}
			}
            #region IEnumerator<BTWGroep> Members

            public void Dispose()
            {
                this.enumerator.Dispose();    
            }

            #endregion

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get { return this.enumerator.Current; }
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
		#endregion IEnumerable
	}
}
