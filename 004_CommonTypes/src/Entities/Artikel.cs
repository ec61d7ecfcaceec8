/*
 * Defines the article entity and its typed collection. ArtikelCollection stores items in the
 * inherited list g and wraps add, insert, find, index and enumeration so they deal in Artikel. It
 * also offers comparisons on Nummer for sorting and binary search, plus XML reading and writing
 * that hands each element to Artikel. Artikel keeps its number upper-cased, works out prices with
 * and without BTW from the BTWGroep percentage of its OmzetKaart, and searches text across its
 * descriptive fields. ProtectedArtikelCollection only names ArtikelCollection as the concrete
 * collection its base creates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using CommonTypes.Configuration;
using CommonTypes.Feedback;
using CommonTypes.Format;

using MelriNor.Data;

namespace CommonTypes.Entities
{
    public class ProtectedArtikelCollection : ProtectedBaseEntityCollection
    {
        /// <summary>
        /// Factory hook: gives the base class an ArtikelCollection whenever it needs a new, empty
        /// collection instance.
        /// </summary>
        protected override BaseEntityCollection CreateNewCollection()
        {
            return new ArtikelCollection();
        }
    }

	[Serializable]
    public class ArtikelCollection : BaseEntityCollection, System.Collections.Generic.IEnumerable<Artikel>, System.Collections.IEnumerable
	{

        /// <summary>
        /// Sort comparison on Nummer. Null entities sort before non-null ones, then null numbers
        /// before set ones, and two nulls compare equal. Numbers use string CompareTo, which is
        /// culture-sensitive and not numeric, so "A10" sorts before "A2".
        /// </summary>
        public static int CTD_Nummer(BaseEntity item1, BaseEntity item2)
        {
            if (item1 == null && item2 == null) return 0;
            if (item1 == null) return -1;
            if (item2 == null) return 1;
            if (((Artikel)item1).Nummer == null && ((Artikel)item2).Nummer == null) return 0;
            if (((Artikel)item1).Nummer == null) return -1;
            if (((Artikel)item2).Nummer == null) return 1;
            return ((Artikel)item1).Nummer.CompareTo(((Artikel)item2).Nummer);
        }

		public Artikel FindNummer(string nummer)
		{
			// Linear scan returning the first match. Stored numbers are already upper-case through
			// the Nummer getter, so upper-casing the argument makes the search case-insensitive;
			// nummer must not be null.
			foreach (Artikel art in g)
			{
				if (art.Nummer == nummer.ToUpper(CultureInfo.InvariantCulture))
				{
					return art;
				}
			}
			return null;
		}

        public Artikel BinaryFind(string nummer)
        {
            // Delegates to the base binary search with BFD_Nummer as the comparison and casts the
            // result to Artikel.
            return (Artikel)BinaryFind(new BinaryFindDelegate(BFD_Nummer), nummer);
        }

        public int BinaryFindIndex(string nummer)
        {
            return BinaryFindIndex(new BinaryFindDelegate(BFD_Nummer), nummer);
        }


        /// <summary>
        /// Compares one item with the searched value. A null item or null Nummer reports -1, that
        /// is smaller than the value, which matches CTD_Nummer putting nulls first; otherwise it is
        /// string CompareTo against value.ToString().
        /// </summary>
        public static int BFD_Nummer(BaseEntity item, object value)
        {
            if (item == null) return -1;
            if (((Artikel)item).Nummer == null) return -1;
            return ((Artikel)item).Nummer.CompareTo(value.ToString());
        }

		#region Constructors
        public ArtikelCollection()
        {
		}

        /// <summary>
        /// Builds one Artikel per id, each created through Artikel(int) with only its ID set;
        /// duplicate ids give duplicate entries.
        /// </summary>
        public ArtikelCollection(IntCollection ids)
            : base()
		{
			foreach (int id in ids)
			{
                g.Add(new Artikel(id));
			}
		}

        public ArtikelCollection(Artikel item)
            : this()
		{
			Add(item);
		}
		#endregion

		#region Properties
        public new Artikel this[int index]
		{
            get { return (Artikel)g[index]; }
            set { g[index] = value; }
		}
		#endregion

		#region Methods
        /// <summary>
        /// Hides the base Add overloads behind private members, so code holding an
        /// ArtikelCollection can only add Artikel items, which keeps the casts in the indexer and
        /// enumerator valid. A reference typed as BaseEntityCollection still reaches the base
        /// methods.
        /// </summary>
        private new void Add(params BaseEntity[] items)
        {
            base.Add(items);
        }

		/// <summary>
		/// Voegt één of meerdere artikelen toe aan de collectie
		/// </summary>
        public void Add(params Artikel[] items)
		{
			// A null array is ignored and null items are skipped; duplicates are not checked.
			if (items != null)
			{
				foreach (Artikel item in items)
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

		/// <summary>
		/// Voegt de artikelen uit een andere collectie toe aan de collectie
		/// </summary>
        public void Add(ArtikelCollection collection)
		{
			// A null collection is ignored; each item goes through Add(params Artikel[]), so nulls
			// are skipped the same way.
			if (collection != null)
			{
				foreach (Artikel item in collection)
				{
                    Add(item);
				}
			}
		}
		/// <summary>
		/// Voegt een artikel in op een bepaalde positie
		/// </summary>
		public void Insert(int position, Artikel item)
		{
			// Unlike Add, Insert does not filter out null items.
			g.Insert(position, item);
		}

		/// <summary>
		/// Zoekt een Artikel op ID.
		/// </summary>
		/// <returns>Artikel of null als deze niet wordt gevonden.</returns>
		public new Artikel Find(int id)
		{
            return (Artikel)base.Find(id);
		}

		/// <summary>
		/// Retourneert de positie waarop een artikel voor het eerst voorkomt in een lijst.
		/// </summary>
		public int IndexOf(Artikel item)
		{
            return g.IndexOf(item);
		}
		/// <summary>
		/// Retourneert de positie waarop een artikel voor het eerst voorkomt in een lijst. De lijst wordt pas na de gegeven index doorzocht.
		/// </summary>
		public int IndexOf(Artikel item, int index)
		{
            return g.IndexOf(item, index);
        }
		/// <summary>
		/// Retourneert de positie waarop een artikel voor het eerst voorkomt in een lijst. De lijst wordt pas na de gegeven index doorzocht, aantal posities.
		/// </summary>
		public int IndexOf(Artikel item, int index, int count)
		{
			return g.IndexOf(item, index, count);
        }

        public override string ToXml()
        {
            return ToXml("artikels");
        }

        public override string ToXml(string tag, MelriNor.Xml.Node root)
        {
            // With a root node the elements are built in that document: one child named tag, with
            // each Artikel written beneath it as "artikel". The returned text is the whole root's
            // OuterXml, not only the new child.
            if (root != null)
            {
                MelriNor.Xml.Node n = root.AppendChild(tag);
                foreach (Artikel item in g)
                {
                    item.ToXml("artikel", n);
                }
                return root.OuterXml;
            }
            else
            {
                // Without a root the XML is put together as text, so two items give "<" + tag +
                // ">", then both item strings, then "</" + tag + ">".
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("<" + tag + ">");
                foreach (Artikel item in g)
                {
                    sb.Append(item.ToXml("artikel"));
                }
                sb.Append("</" + tag + ">");
                return sb.ToString();
            }
        }
        public override void FromXml(MelriNor.Xml.Document d)
        {
            // Reads every artikel element under artikels and appends it; items already in the
            // collection are kept, so reading the same document twice doubles them.
            foreach (MelriNor.Xml.Node n in d.SelectNodes("artikels/artikel"))
            {
                Artikel item = new Artikel();
                item.FromXml(n);
                g.Add(item);
            }
        }

        public void FromXml(MelriNor.Xml.Node d)
        {
            // Same as the document overload but relative to the given node, reading its artikel
            // children.
            foreach (MelriNor.Xml.Node n in d.SelectNodes("artikel"))
            {
                Artikel item = new Artikel();
                item.FromXml(n);
                g.Add(item);
            }
        }

        public override void FromXmlItem(MelriNor.Xml.Document d)
        {
            // Reads the generic items/item layout with the same Artikel.FromXml parser.
            foreach (MelriNor.Xml.Node n in d.SelectNodes("items/item"))
            {
                Artikel item = new Artikel();
                item.FromXml(n);
                g.Add(item);
            }
        }

        #region IEnumerable Members

        public System.Collections.Generic.IEnumerator<Artikel> GetEnumerator()
        {
            return new ArtikelEnumerator(g.GetEnumerator());
        }

        /// <summary>
        /// Wraps the inherited BaseEntity enumerator and casts each Current to Artikel; MoveNext,
        /// Reset and Dispose are passed straight through.
        /// </summary>
        class ArtikelEnumerator : System.Collections.Generic.IEnumerator<Artikel>, IDisposable
        {
            System.Collections.Generic.IEnumerator<BaseEntity> enumerator;

            public ArtikelEnumerator(System.Collections.Generic.IEnumerator<BaseEntity> enumerator)
            {
                this.enumerator = enumerator;
            }

            #region IEnumerator<Artikel> Members

            public Artikel Current
            {
                get { return (Artikel)enumerator.Current; }
            }
            #endregion

            #region IDisposable Members

            public void  Dispose()
            {
 	            enumerator.Dispose();
            }

            #endregion

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get { return (object)enumerator.Current; }
            }

            public bool  MoveNext()
            {
                return enumerator.MoveNext();
            }

            public void  Reset()
            {
                 enumerator.Reset();
            }

            #endregion
        }

        /// <summary>
        /// The non-generic enumerator returns the typed one, so both foreach forms see the same
        /// sequence.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
        #endregion
    }
    [Serializable]
    public class Artikel : ArtikelBase
    {

        /// <summary>
        /// Both getter and setter upper-case with the invariant culture, so a number set as "ab1"
        /// reads back as "AB1". The setter needs a non-null value, while a null held by the base is
        /// returned as null.
        /// </summary>
        public override string Nummer
        {
            get
            {
                if (base.Nummer != null)
                    return base.Nummer.ToUpper(CultureInfo.InvariantCulture);
                else
                    return null;
            }

            set
            {
                base.Nummer = value.ToUpper(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// When the price already includes BTW, or OmzetKaart, its BTWGroep, the Percentage or
        /// VerkoopPrijs is missing, the stored price is returned unchanged. Otherwise it is
        /// multiplied by Percentage / 100 + 1, so 100 at 21 gives 121. The property hides the base
        /// one, so only callers typed as Artikel, or the indexer, get this value.
        /// </summary>
        public new Money VerkoopPrijsInclBtw
        {
            get
            {
                if (BTWInclusief || OmzetKaart == null || OmzetKaart.BTWGroep == null || OmzetKaart.BTWGroep.Percentage == null || VerkoopPrijs == null)
                {
                    return VerkoopPrijs;
                }
                else
                {
                    return VerkoopPrijs * ((OmzetKaart.BTWGroep.Percentage / 100) + 1);
                }

            }
        }
        /// <summary>
        /// Mirror of the inclusive price: only a price entered including BTW is divided by the same
        /// factor, so 121 / 1.21 = 100; in every other case VerkoopPrijs is returned as is.
        /// </summary>
        public new Money VerkoopPrijsExclBtw
        {
            get
            {
                if (!BTWInclusief || OmzetKaart == null || OmzetKaart.BTWGroep == null || OmzetKaart.BTWGroep.Percentage == null || VerkoopPrijs == null)
                {
                    return VerkoopPrijs;
                }
                else
                {
                    return VerkoopPrijs / ((OmzetKaart.BTWGroep.Percentage / 100) + 1);
                }

            }
        }

        public override object this[string entityName]
        {
            get
            {
                // Keys are matched exactly and case-sensitively; only these two lower-case names
                // reach the computed prices, and all others go to ArtikelBase.
                switch (entityName)
                {
                    case "verkoopprijsexclbtw": return VerkoopPrijsExclBtw;
                    case "verkoopprijsinclbtw": return VerkoopPrijsInclBtw;
                    default:
                        return base[entityName];
                }
            }
        }


        #region Methods
        /// <summary>
        /// Zoek een tekst in de artikelen
        /// </summary>
        public bool FindText(string text)
        {
            // Case-insensitive substring match over Nummer, Leverancier, Omschrijving, ZoekCode
            // and Extra1 to Extra10, returning on the first hit. text must not be null, and an
            // empty text matches the first non-null field.
            if (Nummer != null && Nummer.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (Leverancier != null && Leverancier.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (Omschrijving != null && Omschrijving.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (ZoekCode != null && ZoekCode.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }

            if (Extra1 != null && Extra1.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (Extra2 != null && Extra2.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (Extra3 != null && Extra3.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (Extra4 != null && Extra4.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (Extra5 != null && Extra5.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (Extra6 != null && Extra6.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (Extra7 != null && Extra7.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (Extra8 != null && Extra8.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (Extra9 != null && Extra9.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }
            if (Extra10 != null && Extra10.ToUpper(CultureInfo.InvariantCulture).Contains(text.ToUpper(CultureInfo.InvariantCulture)))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Constructors
        public Artikel()
		{
		}

		public Artikel(int id)
			: base(id)
        {
        }

        /// <summary>
        /// Goes through the Nummer setter, so the number is stored upper-cased; the base is built
        /// with its parameterless constructor, not with an id.
        /// </summary>
        public Artikel(string nummer)
        {
            Nummer = nummer;
        }

        #endregion
    }
}
