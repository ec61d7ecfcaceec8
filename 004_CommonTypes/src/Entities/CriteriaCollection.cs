using System;
using System.Collections.Generic;
using System.Globalization;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
	/// <summary>
	/// CriteriaCollection Collection
	/// </summary>
	[Serializable]
	public class CriteriaCollection : BaseEntityCollection, IEnumerable<Criteria>
	{

		#region Properties
        /// <summary>
        /// Returns the names of all criteria in collection order, joined by a comma and a space,
        /// for example "Huur, Bank".
        /// </summary>
        public string Names
        {
            get
            {
                MelriNor.Data.StringCollection col = new MelriNor.Data.StringCollection();
                foreach (Criteria cr in this)
                {
                    col.Add(cr.Name);
                }
                return col.ToString(", ");
            }
        }
		#endregion Properties
        /// <summary>
        /// Returns the first criteria, in collection order, whose every filled-in condition fits
        /// the bank transaction, so the order decides priority. A condition with empty text is not
        /// tested, and null is returned when none fits.
        /// </summary>
        public Criteria Find(BankMutatie bm)
        {
            foreach (Criteria cr in this)
            {
                string s = cr.Criteria.Root.GetText("typecode");
                // The type code is matched as a wildcard pattern. A transaction without a TypeCode
                // passes this test.
                if (s.Length > 0 && bm.TypeCode != null && !Misc.WildMatch(bm.TypeCode, s, true))
                    continue;
                s = cr.Criteria.Root.GetText("dc");
                // "dc" only restricts when it is exactly "af" or "bij"; any other text lets every
                // transaction through. A null AfBij also passes.
                if (s.Length > 0 && bm.AfBij != null && ((s == "af" && bm.AfBij != "af") || (s == "bij" && bm.AfBij != "bij")))
                        continue;
                // Tgr is tested only when the transaction has one.
                if (bm.Tgr != null)
                {
                    s = cr.Criteria.Root.GetText("tgr");
                    if (s.Length > 0 && !Misc.WildMatch(bm.Tgr, s, true))
                        continue;
                }
                // The name, description and extra conditions are substring tests made
                // case-insensitive by comparing invariant upper case. A null field on the
                // transaction passes the test.
                s = cr.Criteria.Root.GetText("tgrnaam");
                if (s.Length > 0 && bm.TgrNaam != null && !bm.TgrNaam.ToUpper(CultureInfo.InvariantCulture).Contains(s.ToUpper(CultureInfo.InvariantCulture)))
                    continue;
                s = cr.Criteria.Root.GetText("description");
                if (s.Length > 0 && bm.Description != null && !bm.Description.ToUpper(CultureInfo.InvariantCulture).Contains(s.ToUpper(CultureInfo.InvariantCulture)))
                    continue;
                s = cr.Criteria.Root.GetText("extra");
                if (s.Length > 0 && bm.Kenmerk != null && !bm.Kenmerk.ToUpper(CultureInfo.InvariantCulture).Contains(s.ToUpper(CultureInfo.InvariantCulture)))
                    continue;
                                
                return cr;
            }
            return null;
        }

		#region Constructors

		/// <summary>
		/// Create a new instance of the <see cref="CriteriaCollection" /> class with the CriteriaCollection.
		/// </summary>
		public CriteriaCollection(): base()
		{}

		/// <summary>
		/// Create a new instance of the <see cref="CriteriaCollection" /> class with the CriteriaCollection.
		/// </summary>
		/// <param name="ids">An MelriNor.Data.IntCollection of Ids to load from the DataBase</param>
		public CriteriaCollection(MelriNor.Data.IntCollection ids)
		{
			// Each id becomes a new Criteria built with the id constructor. Duplicate ids are not
			// filtered out.
			foreach (int id in ids)
				base.g.Add(new Criteria(id));
		}

		/// <summary>
		/// Create a new instance of the <see cref="CriteriaCollection" /> class with the CriteriaCollection.
		/// </summary>
		/// <param name="item">A <see cref="Criteria" /> object</param>
		public CriteriaCollection(Criteria item): this()
		{
			Add(item);
		}

		#endregion Constructors

		#region Indexer

		/// <summary>
		/// Retrieve a specific Criteria object using Index notation
		/// </summary>
		public new Criteria this[int index]
		{
			get { return (Criteria)base.g[index]; }
			set { base.g[index] = value; }
		}

		#endregion Indexer

		#region Add()

		/// <summary>
		/// This is private so only Criteria items can be added, which keeps the casts in the
		/// indexer and enumerator valid.
		/// </summary>
		private new void Add(params BaseEntity[] items)
		{
			base.Add(items);
		}

		/// <summary>
		/// Add an array of <see cref="Criteria" /> objects to the Collection
		/// </summary>
		/// <param name="items">An array of <see cref="Criteria" /> objects to add.</param>
		public void Add(params Criteria[] items)
		{
			// A null array and null entries are skipped.
			if (items != null)
			{
				foreach (Criteria Item in items)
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
		/// Add a CriteriaCollection collection to the Collection
		/// </summary>
		/// <param name="collection">The <see cref="CriteriaCollection" /> collection to add.</param>
		public void Add(CriteriaCollection collection)
		{
			if (collection != null)
			{
				// Each item goes through Add, so null items in the source are skipped.
				foreach (Criteria Item in collection)
					this.Add(Item);
			}
		}

		#endregion Add()

		#region Insert()
		/// <summary>
		/// Insert a <see cref="Criteria" /> object at a certain position
		/// </summary>
		/// <param name="position">The position where to insert the Criteria</param>
		/// <param name="item">The <see cref="Criteria" /> object to add.</param>
		public void Insert(int position, Criteria item)
		{
			// Unlike Add, the item is inserted exactly as given.
			base.g.Insert(position, item);
		}
		#endregion Insert()

		#region Find()
		/// <summary>
		/// Find a Criteria using the ID of the Criteria
		/// </summary>
		/// <param name="id">The ID of the Criteria to find</param>
		/// <returns>A <see cref="Criteria" /> object with the id, null if notfound</returns>
		public new Criteria Find(int id)
		{
			return (Criteria)base.Find(id);
		}
		#endregion Find()

		#region IndexOf()
		/// <summary>
		/// Find a <see cref="Criteria" /> object using the ID of a Criteria
		/// </summary>
		/// <param name="item">The <see cref="Criteria" /> object to find</param>
		/// <returns>The index of the found Criteria, -1 if not found</returns>
		public int IndexOf(Criteria item)
		{
			return base.g.IndexOf(item);
		}

		/// <summary>
		/// Find a <see cref="Criteria" /> object using the ID of a Criteria
		/// </summary>
		/// <param name="item">The <see cref="Criteria" /> object to find</param>
		/// <param name="index">Start searching at this index</param>
		/// <returns>The index of the found Criteria, -1 if not found</returns>
		public int IndexOf(Criteria item, int index)
		{
			return base.g.IndexOf(item, index);
		}

		/// <summary>
		/// Find a <see cref="Criteria" /> object using the ID of a Criteria
		/// </summary>
		/// <param name="item">The <see cref="Criteria" /> object to find</param>
		/// <param name="index">Start searching at this index</param>
		/// <param name="count">Perform a search for a maximum count objects</param>
		/// <returns>The index of the found Criteria, -1 if not found</returns>
		public int IndexOf(Criteria item, int index, int count)
		{
			return base.g.IndexOf(item, index, count);
		}
		#endregion IndexOf()

		#region IXML

		public override string ToXml()
		{
			// This is the default outer tag. FromXml(Document) expects "criterias/criteria", so
			// the two names must stay in step.
			return ToXml("criterias");
		}

		public override string ToXml(string tag, Node root)
		{
			// With a root, nodes are appended under a new child and the XML of the whole root is
			// returned.
			if (root != null)
			{
				Node cNode = root.AppendChild(tag);
				foreach (BaseEntity be in this)
					be.ToXml("criteria", cNode);

				return root.OuterXml;
			}

			// Without a root, the XML is built as text and the tag is inserted as is.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("<" + tag + ">");
			foreach (BaseEntity be in this)
				sb.Append(be.ToXml("criteria"));
			sb.Append("</" + tag + ">");
			return sb.ToString();
		}

		public override void FromXml(Document d)
		{
			// New items are added after existing contents; the collection is not cleared.
			foreach (Node xn in d.SelectNodes("criterias/criteria"))
			{
				Criteria obj = new Criteria();
				obj.FromXml(xn);
				base.g.Add(obj);
			}
		}

		public void FromXml(Node n)
		{
			// Reads the direct "criteria" children of n.
			foreach (Node xn in n.SelectNodes("criteria"))
			{
				Criteria obj = new Criteria();
				obj.FromXml(xn);
				base.g.Add(obj);
			}
		}

		public override void FromXmlItem(Document d)
		{
			// Reads the generic "items/item" layout.
			foreach (Node xn in d.SelectNodes("items/item"))
			{
				Criteria obj = new Criteria();
				obj.FromXml(xn);
				base.g.Add(obj);
			}
		}
		#endregion IXML
		#region IEnumerable

		public new IEnumerator<Criteria> GetEnumerator()
		{
			return new CriteriaEnumerator(base.g.GetEnumerator());
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		// Inner class implements IEnumerator interface:
		private class CriteriaEnumerator : IEnumerator<Criteria>
		{
			private IEnumerator<BaseEntity> enumerator;

			public CriteriaEnumerator(IEnumerator<BaseEntity> enumerator)
			{
				this.enumerator = enumerator;
			}

			public Criteria Current
			{
				get
				{
					// This cast relies on the collection holding only Criteria items.
					return (Criteria)enumerator.Current;
				}
			}
            #region IEnumerator<Criteria> Members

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
