using System;
using System.Collections.Generic;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
	/// <summary>
	/// CustomConditionCollection Collection
	/// </summary>
	[Serializable]
	public class CustomConditionCollection : BaseEntityCollection, IEnumerable<CustomCondition>
	{
        /// <summary>
        /// Removes the entries whose ID equals id, checking only non-null entries.
        /// </summary>
        public void Remove(int id)
        {
            for (int i = 0; i < this.g.Count; i++)
            {
                if (this.g[i] != null && this.g[i].ID == id)
                {
                    this.g.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Returns the highest ID present, or 0 when the collection is empty. For example, IDs 3, 7
        /// and 5 give 7.
        /// </summary>
        public int LastID
        {
            get
            {
                IntCollection ids = this.IDs;
                ids.Sort();
                if (ids.Count > 0)
                    return ids[ids.Count - 1];
                return 0;
            }
        }

		#region Constructors

		/// <summary>
		/// Create a new instance of the <see cref="CustomConditionCollection" /> class with the CustomConditionCollection.
		/// </summary>
		public CustomConditionCollection(): base()
		{}

		/// <summary>
		/// Create a new instance of the <see cref="CustomConditionCollection" /> class with the CustomConditionCollection.
		/// </summary>
		/// <param name="ids">An MelriNor.Data.IntCollection of Ids to load from the DataBase</param>
		public CustomConditionCollection(MelriNor.Data.IntCollection ids)
		{
			// Each id becomes a new CustomCondition built with the id constructor.
			foreach (int id in ids)
				base.g.Add(new CustomCondition(id));
		}

		/// <summary>
		/// Create a new instance of the <see cref="CustomConditionCollection" /> class with the CustomConditionCollection.
		/// </summary>
		/// <param name="item">A <see cref="CustomCondition" /> object</param>
		public CustomConditionCollection(CustomCondition item): this()
		{
			Add(item);
		}

		#endregion Constructors

		#region Indexer

		/// <summary>
		/// Retrieve a specific CustomCondition object using Index notation
		/// </summary>
		public new CustomCondition this[int index]
		{
			get { return (CustomCondition)base.g[index]; }
			set { base.g[index] = value; }
		}

		#endregion Indexer

		#region Add()

		/// <summary>
		/// This is private so only CustomCondition items can be added, which keeps the casts valid.
		/// </summary>
		private new void Add(params BaseEntity[] items)
		{
			base.Add(items);
		}

		/// <summary>
		/// Add an array of <see cref="CustomCondition" /> objects to the Collection
		/// </summary>
		/// <param name="items">An array of <see cref="CustomCondition" /> objects to add.</param>
		public void Add(params CustomCondition[] items)
		{
			// A null array and null entries are skipped.
			if (items != null)
			{
				foreach (CustomCondition Item in items)
				{
					if (Item != null)
						base.g.Add(Item);
				}
			}
		}

		/// <summary>
		/// This is private so collections holding other entity types cannot be merged in.
		/// </summary>
		private new void Add(BaseEntityCollection collection)
		{
			base.Add(collection);
		}

		/// <summary>
		/// Add a CustomConditionCollection collection to the Collection
		/// </summary>
		/// <param name="collection">The <see cref="CustomConditionCollection" /> collection to add.</param>
		public void Add(CustomConditionCollection collection)
		{
			if (collection != null)
			{
				// Each item goes through Add, so null items in the source are skipped.
				foreach (CustomCondition Item in collection)
					this.Add(Item);
			}
		}

		#endregion Add()

		#region Insert()
		/// <summary>
		/// Insert a <see cref="CustomCondition" /> object at a certain position
		/// </summary>
		/// <param name="position">The position where to insert the CustomCondition</param>
		/// <param name="item">The <see cref="CustomCondition" /> object to add.</param>
		public void Insert(int position, CustomCondition item)
		{
			// Unlike Add, the item is inserted exactly as given.
			base.g.Insert(position, item);
		}
		#endregion Insert()

		#region Find()
		/// <summary>
		/// Find a CustomCondition using the ID of the CustomCondition
		/// </summary>
		/// <param name="id">The ID of the CustomCondition to find</param>
		/// <returns>A <see cref="CustomCondition" /> object with the id, null if notfound</returns>
		public new CustomCondition Find(int id)
		{
			return (CustomCondition)base.Find(id);
		}
		#endregion Find()

		#region IndexOf()
		/// <summary>
		/// Find a <see cref="CustomCondition" /> object using the ID of a CustomCondition
		/// </summary>
		/// <param name="item">The <see cref="CustomCondition" /> object to find</param>
		/// <returns>The index of the found CustomCondition, -1 if not found</returns>
		public int IndexOf(CustomCondition item)
		{
			return base.g.IndexOf(item);
		}

		/// <summary>
		/// Find a <see cref="CustomCondition" /> object using the ID of a CustomCondition
		/// </summary>
		/// <param name="item">The <see cref="CustomCondition" /> object to find</param>
		/// <param name="index">Start searching at this index</param>
		/// <returns>The index of the found CustomCondition, -1 if not found</returns>
		public int IndexOf(CustomCondition item, int index)
		{
			return base.g.IndexOf(item, index);
		}

		/// <summary>
		/// Find a <see cref="CustomCondition" /> object using the ID of a CustomCondition
		/// </summary>
		/// <param name="item">The <see cref="CustomCondition" /> object to find</param>
		/// <param name="index">Start searching at this index</param>
		/// <param name="count">Perform a search for a maximum count objects</param>
		/// <returns>The index of the found CustomCondition, -1 if not found</returns>
		public int IndexOf(CustomCondition item, int index, int count)
		{
			return base.g.IndexOf(item, index, count);
		}
		#endregion IndexOf()

		#region IXML

		public override string ToXml()
		{
			// This is the default outer tag. FromXml(Document) expects
			// "customconditions/customcondition", so the two names must stay in step.
			return ToXml("customconditions");
		}

		public override string ToXml(string tag, Node root)
		{
			// With a root, nodes are appended under a new child and the XML of the whole root is
			// returned.
			if (root != null)
			{
				Node cNode = root.AppendChild(tag);
				foreach (BaseEntity be in this)
					be.ToXml("customcondition", cNode);

				return root.OuterXml;
			}

			// Without a root, the XML is built as text and the tag is inserted as is.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("<" + tag + ">");
			foreach (BaseEntity be in this)
				sb.Append(be.ToXml("customcondition"));
			sb.Append("</" + tag + ">");
			return sb.ToString();
		}

		public override void FromXml(Document d)
		{
			// New items are added after existing contents; the collection is not cleared.
			foreach (Node xn in d.SelectNodes("customconditions/customcondition"))
			{
				CustomCondition obj = new CustomCondition();
				obj.FromXml(xn);
				base.g.Add(obj);
			}
		}

		public void FromXml(Node n)
		{
			// Reads the direct "customcondition" children of n.
			foreach (Node xn in n.SelectNodes("customcondition"))
			{
				CustomCondition obj = new CustomCondition();
				obj.FromXml(xn);
				base.g.Add(obj);
			}
		}

		public override void FromXmlItem(Document d)
		{
			// Reads the generic "items/item" layout.
			foreach (Node xn in d.SelectNodes("items/item"))
			{
				CustomCondition obj = new CustomCondition();
				obj.FromXml(xn);
				base.g.Add(obj);
			}
		}
		#endregion IXML
		#region IEnumerable

		public new IEnumerator<CustomCondition> GetEnumerator()
		{
			return new CustomConditionEnumerator(base.g.GetEnumerator());
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		// Inner class implements IEnumerator interface:
		private class CustomConditionEnumerator : IEnumerator<CustomCondition>
		{
			private IEnumerator<BaseEntity> enumerator;

			public CustomConditionEnumerator(IEnumerator<BaseEntity> enumerator)
			{
				this.enumerator = enumerator;
			}

			public CustomCondition Current
			{
				get
				{
					// This cast relies on the collection holding only CustomCondition items.
					return (CustomCondition)enumerator.Current;
				}
			}
            #region IEnumerator<CustomCondition> Members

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
