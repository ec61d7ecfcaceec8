/*
 * Keeps Valuta entities in the inherited list g with typed access, XML reading and writing under
 * valutas/valuta elements, and a typed enumerator. The lookup routines scan the collection in
 * order through that enumerator to find a currency by its 3-letter code or its symbol code. Codes
 * gathers the 3-letter codes into a new collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
    [Serializable]
    public class ValutaCollection : BaseEntityCollection, IEnumerable<Valuta>
	{
		#region Constructors

        public ValutaCollection()
            : base()
        {
        }

        /// <summary>
        /// Each id becomes a Valuta that holds only that id; its other fields stay at their
        /// defaults.
        /// </summary>
        public ValutaCollection(IntCollection ids)
            : this()
        {
            foreach (int i in ids)
            {
                g.Add(new Valuta(i));
            }
        }

        public ValutaCollection(Valuta item)
			: this()
		{
			Add(new Valuta[]{item});
		}

		#endregion		
	
		#region Properties

		public Valuta this[int index]
		{
			get {return (Valuta)g[index];}
			set {g[index] = value;}
		}

		#endregion
	
		#region Methods
		private void Add(params BaseEntity[] items)
		{
			base.Add(items);
		}

		/// <summary>
		/// A null array and null entries are skipped, so Add(null, v) adds one item.
		/// </summary>
		public void Add(params Valuta[] items)
		{
			if (items != null)
			{
                foreach (Valuta i in items)
				{
					if (i != null)
					{
						g.Add(i);
					}
				}
			}
        }

        private void Add(BaseEntityCollection collection)
        {
            base.Add(collection);
        }

        /// <summary>
        /// Items are added by reference through the typed enumerator, not copied.
        /// </summary>
        public void Add(ValutaCollection collection)
        {
            if (collection != null)
            {
                foreach (Valuta item in collection)
                {
                    this.Add(item);
                }
            }
        }

        public void Insert(int position, Valuta item)
        {
            g.Insert(position, item);
        }

        /// <summary>
        /// If base.Find returns null, the cast keeps it null.
        /// </summary>
        public Valuta Find(int id)
        {
            return (Valuta)base.Find(id);
        }

        public int IndexOf(Valuta item)
        {
            return g.IndexOf(item);
        }

        public int IndexOf(Valuta item, int index)
        {
            return g.IndexOf(item, index);
        }

        public int IndexOf(Valuta item, int index, int count)
        {
            return g.IndexOf(item, index, count);
        }

		#endregion
	
		#region Xml
		/// <summary>
		/// Xml representatie van item
		/// </summary>
		/// <returns>String met XML wat achtereenvolgens alle instanties bevat met tag [tag]</returns>
		public override string ToXml()
		{
			return ToXml("valutas");
		}
       
        /// <summary>
        /// With a root, a tag element is appended to it, each currency is written inside as
        /// "valuta", and the whole root's outer XML is returned. Without a root, the tag wraps the
        /// concatenated strings.
        /// </summary>
        public override string ToXml(string tag, Node root )
        {
			if (root != null)
			{
				Node collections = root.AppendChild(tag);
				foreach (Valuta item in this)
				{
					item.ToXml("valuta", collections);
				}
				return root.OuterXml;
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("<" + tag + ">");
                foreach (BaseEntity item in this)
				{
					sb.Append(item.ToXml("valuta"));
				}
				sb.Append("</" + tag + ">");
				return sb.ToString();
			}
        }

		/// <summary>
		/// Reads every valuta under a valutas root and appends it; existing items are not cleared.
		/// </summary>
		public override void FromXml(Document d)
		{
			foreach (Node collectionNode in d.SelectNodes("valutas/valuta"))
			{
				Valuta item = new Valuta();
				item.FromXml(collectionNode);
				g.Add(item);
			}
		}
        
        /// <summary>
        /// Reads only the direct valuta children of d.
        /// </summary>
        public void FromXml(Node d)
        {
            foreach (Node collectionNode in d.SelectNodes("valuta"))
            {
                Valuta item = new Valuta();
                item.FromXml(collectionNode);
                g.Add(item);
            }
        }

        /// <summary>
        /// Turns each &lt;items&gt;&lt;item&gt; element into a Valuta.
        /// </summary>
        public override void FromXmlItem(Document d)
		{
			foreach (Node itemNode in d.SelectNodes("items/item"))
			{
				Valuta item = new Valuta();
				item.FromXml(itemNode);
				g.Add(item);
			}
		}
        #endregion

        #region IEnumerable<Valuta> Members

        /// <summary>
        /// Wraps g's enumerator and casts each element to Valuta as it is read.
        /// </summary>
        public new IEnumerator<Valuta> GetEnumerator()
        {
            return new ValutaEnumerator((IEnumerator<BaseEntity>)g.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Forwards every call to the wrapped enumerator; only the typed Current adds the cast.
        /// </summary>
        private class ValutaEnumerator : IEnumerator<Valuta>
        {
            #region Constructors

            private IEnumerator<BaseEntity> enumerator;
            public ValutaEnumerator(IEnumerator<BaseEntity> enumerator)
            {
                this.enumerator = enumerator;
            }
            #endregion

            #region IEnumerator<Valuta> Members

            public Valuta Current
            {
                get { return (Valuta)enumerator.Current; }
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
                get { return enumerator.Current; }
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
        #region "ValutaCollections lookup routines"
        /// <summary>
        /// Returns exactly what FindCode3 returns for the same code.
        /// </summary>
        public Valuta FindCode(string code)
        {
            // Deze procedure is niet meer in gebruik en het wordt afgeraden hem te gebruiken
            //  Reden: n ISO4217 valutacode kan toebehoren aan meerdere landen (maar het altijd
            //  dezelfde omschrijving bevatten).
            return FindCode3(code);
        }
        /// <summary>
        /// The first match in collection order wins. The == comparison is ordinal and
        /// case-sensitive, so "eur" does not find "EUR". Returns null when nothing matches.
        /// </summary>
        public Valuta FindCode3(string code)
        {
            // De 3-letter code is de ISO4217 (euro-standaard)
            foreach (Valuta v in this)
            {
                if (v.Code3 == code) return v;
            }
            return null;
        }
        /// <summary>
        /// Same ordered scan over Code1: the first exact match, or null.
        /// </summary>
        public Valuta FindCode1(string code)
        {
            // De symbool-code, voor interne doeleinden
            foreach (Valuta v in this)
            {
                if (v.Code1 == code) return v;
            }
            return null;
        }
        /// <summary>
        /// Builds a new collection on every read, so changing the result does not affect the
        /// currencies.
        /// </summary>
        public MelriNor.Data.StringCollection Codes
        {
            get
            {
                // Getable for ValidValue lists on Website products
                UniqueStringCollection col = new UniqueStringCollection();
                foreach (Valuta item in this)
                {
                    ((MelriNor.Data.StringCollection)col).Add(item.Code3.ToString());
                }
                return col;
            }
        }
        #endregion
    }
}
