/*
 * Loads, serializes and lists account balances: each Saldo pairs a Rekeningkaart with a Money
 * amount. SaldoCollection keeps them in the base class's list g, returns them typed through its
 * indexer and a casting enumerator, and writes and reads them as "saldo" elements under a "saldos"
 * tag. SaldoBase carries the two fields with key-value loading, XML round-trip, a dotted indexer
 * and a Clone that goes through XML. Saldo adds sign-based views: AbsSaldo for the magnitude and
 * DC for the debit/credit letter. Both are written into the XML next to the signed amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MelriNor.Data;
using MelriNor.Xml;

using CommonTypes.Clauses;

namespace CommonTypes.Entities
{
    [Serializable()]
    public class SaldoCollection : BaseEntityCollection, IEnumerable<Saldo>
    {

        public Int32 Boekjaar = 0; //Ter info: welk boekjaar geladen is in de betreffende saldolijst



        #region IEnumerable<Saldo> Members

        /// <summary>
        /// Wraps the base enumerator and casts each Current to Saldo, so a non-Saldo entry in g
        /// throws InvalidCastException when it is read. Dispose and Reset are passed through
        /// unchanged.
        /// </summary>
        class SaldoEnumerator : IEnumerator<Saldo>
        {
            private IEnumerator<BaseEntity> enumerator;

            public SaldoEnumerator(IEnumerator<BaseEntity> enumerator)
            {
                this.enumerator = enumerator;
            }
            #region IEnumerator<Saldo> Members

            public Saldo Current
            {
                get 
                {
                    return (Saldo)enumerator.Current;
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

        #endregion


        
        
        #region Constructors

        public SaldoCollection():base()
		{ }

        /// <summary>
        /// Creates empty Saldo objects carrying only their id; Rekeningkaart and Saldo stay null
        /// until they are loaded.
        /// </summary>
        public SaldoCollection(IntCollection ids)
            : this()
        {
            foreach (Int32 id in ids)
            {
                g.Add(new Saldo(id));
            }
        }

        /// <summary>
        /// Goes through the null-skipping Add, so a null item leaves the collection empty.
        /// </summary>
        public SaldoCollection(Saldo item)
            : this()
        {
            this.Add(item);
        }

		#endregion

		#region Indexers

		public new Saldo this[Int32 index]
		{
			get
			{
				return (Saldo)g[index];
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
		/// Appends in argument order and skips a null array or null entries. Nothing here checks
		/// for duplicates, so the same Saldo can be added twice.
		/// </summary>
		public void Add(params Saldo[] items)
		{
			if (items != null)
			{
				foreach (Saldo item in items)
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
        /// Adds the other collection's items one by one through the typed Add, so null entries in
        /// it are skipped as well.
        /// </summary>
        public void Add(SaldoCollection collection)
        {
            if (collection != null)
            {
                foreach (Saldo s in collection)
                {
                    Add(s);
                }
            }
        }

        /// <summary>
        /// Unlike Add, this writes straight to g with no null check.
        /// </summary>
        public void Insert(Int32 position, Saldo item)
        {
            g.Insert(position, item);
        }
        
        /// <summary>
		/// Search for a item with a specific ID
		/// </summary>
		/// <param name="id">The ID we are looking for</param>
		/// <returns>The item if found otherwise return null</returns>
		public new Saldo Find(Int32 id)
		{
           // The base lookup result is cast to Saldo, so a non-Saldo entry with that id throws
           // InvalidCastException.
           return (Saldo)base.Find(id);
		}

        public int IndexOf(Saldo item)
        {
            return this.g.IndexOf(item);
        }

        public int IndexOf(Saldo item, int index)
        {
            return this.g.IndexOf(item, index);
        }

        public int IndexOf(Saldo item, int index, int count)
        {
            return this.g.IndexOf(item, index, count);
        }

        /// <summary>
        /// Uses the "saldos" root tag, which is the path FromXml(Document) reads back as
        /// "saldos/saldo".
        /// </summary>
        public override string ToXml()
		{
            return ToXml("saldos");
		}

		/// <summary>
		/// With a root, a child named tag is appended, each item is written into it as "saldo", and
		/// the whole root.OuterXml is returned, not just the new node. With a null root, the text
		/// is concatenated directly around the items' own XML.
		/// </summary>
		public override string ToXml(string tag, Node root)
		{
			if (root != null)
			{
				Node n = root.AppendChild(tag);
				foreach (BaseEntity be in g)
				{
					be.ToXml("saldo", n);
				}
				return root.OuterXml;
			}
			else
			{
				StringBuilder xml  = new StringBuilder();
				xml.Append("<" +tag + ">");
				foreach (BaseEntity be in g)
				{
					xml.Append(be.ToXml("saldo"));
				}
				xml.Append("</" + tag + ">");
				return xml.ToString();
			}
		}

		/// <summary>
		/// Appends to whatever the collection already holds without clearing it, so loading the
		/// same document twice duplicates every entry.
		/// </summary>
		public override void FromXml(Document d)
		{
			foreach (Node n in d.SelectNodes("saldos/saldo"))
			{
				Saldo i = new Saldo();
				i.FromXml(n);
				g.Add(i);
			}
		}

        /// <summary>
        /// Reads only the direct "saldo" children of d, such as the node that ToXml(tag, root)
        /// creates; it also appends.
        /// </summary>
        public void FromXml(Node d)
        {
            foreach (Node n in d.SelectNodes("saldo"))
            {
                Saldo i = new Saldo();
                i.FromXml(n);
                g.Add(i);
            }
        }

		/// <summary>
		/// Same as FromXml but for the generic "items/item" layout, and it also appends.
		/// </summary>
		public override void FromXmlItem(Document d)
		{
			foreach (Node n in d.SelectNodes("items/item"))
			{
				Saldo i = new Saldo();
				i.FromXml(n);
				g.Add(i);
			}
		}

		#endregion

        public IEnumerator<Saldo> GetEnumerator()
		{
			return new SaldoEnumerator(g.GetEnumerator());
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

        /// <summary>
        /// Zoek in lijst op B36 code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public Saldo BinaryFind(B36 code)
        {
            return (Saldo)this.BinaryFind(BFD_Code, code);
        }

        protected int BFD_Code(BaseEntity item, object value)
        {
            // Follows the usual comparer sign: negative when the item's code is below the searched
            // code, zero on a match.
            return ((Saldo)item).Rekeningkaart.Code.CompareTo((B36)value);
        }

        public event SaldiLijstChangedHandler SaldiLijstChanged;
        public delegate void SaldiLijstChangedHandler();

        /// <summary>
        /// Raises the parameterless event if anyone subscribed. None of this collection's own add,
        /// insert or load methods call it, so callers must raise it after changing the list.
        /// </summary>
        public virtual void OnSaldiLijstChanged()
        {
            if (SaldiLijstChanged != null)
            {
                SaldiLijstChanged();
            }
        }
    }

    /// <summary>
    /// The base class for Saldo objects
    /// </summary>
    [Serializable()]
    public abstract class SaldoBase : BaseEntity
	{
		#region Declarations

        /// <summary>
        /// Both fields may be null; the serializers and the indexer check for that before use.
        /// </summary>
        public Rekeningkaart Rekeningkaart;
        public Money Saldo;
		#endregion

		#region Constructors

        /// <summary>
        /// CTOR
        /// </summary>
        protected SaldoBase() : base() { }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="id">Unique ID of the Saldo to be constructed</param>
        protected SaldoBase(Int32 id) : base(id) { }

		#endregion

		#region Methods

        /// <summary>
        /// The base method fills a SaldoBase or a decendant of that class with the properties of a KeyValueCollection
        /// </summary>
        /// <param name="data">The KeyValueCollection to be used by the method</param>
        public override void FromKeyValueCollection(CaseInsensitiveDictionary<Object> data)
        {
            // A field changes only when its key is present: a present null clears it, an absent
            // key leaves it untouched. A value of another type throws InvalidCastException on the
            // cast.
            base.FromKeyValueCollection(data);
            if (data.ContainsKey("rekeningkaart"))
            {
                Object val = data["rekeningkaart"];
                if (val != null)
                {
                    Rekeningkaart = (Rekeningkaart)val;
                }
                else
                {
                    Rekeningkaart = null;
                }
            }



            if (data.ContainsKey("saldo"))
            {
                Object val = data["saldo"];
                if (val != null)
                {
                    Saldo = (Money)val;
                }
                else
                {
                    Saldo = null;
                }
            }
        }

        public override string ToXml()
		{
            return ToXml("saldo");
		}

		/// <summary>
		/// Base fields come first, then the nested card and amount, each written by its own ToXml
		/// under "rekeningkaart" and "saldo". In string mode the null root is passed on, so the
		/// nested objects also return text.
		/// </summary>
		protected override string FieldsToXml(Node root)
		{
			if (root != null)
			{
				base.FieldsToXml(root);

                if (Rekeningkaart != null)
                {
                    Rekeningkaart.ToXml("rekeningkaart", root);
                }
                if (Saldo != null)
                {
                    Saldo.ToXml("saldo", root);
                }
				return root.InnerXml;
			}
			else
			{
				StringBuilder xml  = new StringBuilder();
                xml.Append(base.FieldsToXml(root));
                if (Rekeningkaart != null)
                {
                    xml.Append(Rekeningkaart.ToXml("rekeningkaart", root));
                }
                if (Saldo != null)
                {
                    xml.Append(Saldo.ToXml("saldo", root));
                }
                return xml.ToString();
			}
		}

		/// <summary>
		/// A null node does nothing. Each field is rebuilt as a new object only when its child
		/// element exists; a missing element keeps the current value.
		/// </summary>
		public override void FromXml(Node n)
		{
			if (n != null)
			{
				base.FromXml(n);
                Node tn = n.SelectSingleNode("rekeningkaart");
                if (tn != null)
                {
                    Rekeningkaart = new Rekeningkaart();
                    Rekeningkaart.FromXml(tn);
                }
                tn = n.SelectSingleNode("saldo");
                if (tn != null)
                {
                    Saldo = new Money();
                    Saldo.FromXml(tn);
                }
			}
		}

        /// <summary>
        /// Clone method
        /// </summary>
        /// <returns></returns>
        public Saldo Clone()
        {
            // Deep copy through an XML round-trip: the result is always a plain Saldo with fresh
            // Rekeningkaart and Money objects. It holds only what those objects' XML writes and
            // reads back, and shares no references with the source.
            Document d = new Document(this.ToXml());
            Saldo retVal = new Saldo();
            retVal.FromXml(d.Root);
            return retVal;
        }
		#endregion

        #region Statics

        public static string TableDef
        {
            get
            {
                // Fixed definition string declaring the entity's two properties, rekeningkaart and
                // saldo, with the same types as the fields above.
                return "<cte name=\"saldo\" classname=\"Saldo\" nodl=\"true\" nobl=\"true\" systemstring=\"ID\" dlpointer=\"Administratie\">\r\n    <properties>\r\n      <property name=\"rekeningkaart\" classname=\"Rekeningkaart\" type=\"Rekeningkaart\" />\r\n      <property name=\"saldo\" classname=\"Saldo\" type=\"Money\" />\r\n    </properties>\r\n  </cte>\r\n";
            }
        }

        #endregion

        #region Heritage

        /// <summary>
        /// Case-insensitive prefixes "rekeningkaart." (14 characters) and "saldo." (6 characters)
        /// forward the rest to the nested object, so "saldo.value" asks Saldo for "value". If that
        /// object is null, the key falls through to the exact-match switch and then to the base.
        /// </summary>
        public override Object this[String entityName]
        {
            get
            {
                
                if (entityName.StartsWith("rekeningkaart.", StringComparison.OrdinalIgnoreCase) && Rekeningkaart != null)
                {
                    return Rekeningkaart[entityName.Substring(14)];
                }
                if (entityName.StartsWith("saldo.", StringComparison.OrdinalIgnoreCase) && Saldo != null)
                {
                    return Saldo[entityName.Substring(6)];
                }
                switch (entityName)
                {
                    case "rekeningkaart":
                        return Rekeningkaart;
                    case "saldo":
                        return Saldo;
                    default:
                        return base[entityName];
                }
            }
        }

        /// <summary>
        /// Virtual rather than an override; here it maps every tag to ClauseEntity.Always.
        /// </summary>
        public virtual ClauseEntity GetClauseEntity(String tag)
        {
            return ClauseEntity.Always;
        }

        public override Object this[ClauseEntity key]
        {
            get
            {
                return base[key];
            }
        }

        #endregion
	}

    /// <summary>
    /// The default class for Saldo objects
    /// </summary>
    [Serializable()]
    public class Saldo : SaldoBase
	{
		#region Constructors

		public Saldo()
			: base()
		{ }

		public Saldo(Int32 id)
			: base(id)
		{ }

		/// <summary>
		/// The getter returns the magnitude with the same currency code, or null when Saldo is
		/// null. The setter stores the given value as-is, sign included: assigning -5 keeps Saldo
		/// at -5 while AbsSaldo reads 5.
		/// </summary>
		public Money AbsSaldo
		{
            get
            {
                if (Saldo != null)
                {
                    return new Money(Math.Abs(Saldo.Value), Saldo.Code);
                }
                return null;
            }
            
			set
			{
				Saldo = value;
			}
		}

		/// <summary>
		/// 'C' only for a negative amount; zero, positive or missing amounts read as 'D'. The
		/// setter changes the sign of the existing Money in place: 'C' forces it negative, and any
		/// other letter forces it non-negative. With Saldo 12.5, setting 'C' gives -12.5. Nothing
		/// happens when Saldo is null.
		/// </summary>
		public Char DC
		{
			get
			{
				if (Saldo == null)
				{
					return 'D';
				}
				else if (Saldo.Value < 0)
				{
					return 'C';
				}
				else
				{
					return 'D';
				}
			}
			set
			{
				if (Saldo != null)
				{
					if (value == 'C')
					{
						Saldo.Value = -Math.Abs(Saldo.Value);
					}
					else
					{
						Saldo.Value = Math.Abs(Saldo.Value);
					}
				}
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// "dc" and "abssaldo" are matched in any case. The "rekeningkaart." prefix is checked here
		/// before the base indexer, and all other keys go to SaldoBase.
		/// </summary>
		public override Object this[String entityName]
		{
            get
            {
                switch (entityName.ToLower(CultureInfo.InvariantCulture))
                {
                    case "dc":
                        return DC;
                    case "abssaldo":
                        return AbsSaldo;
                    default:
                        if (entityName.StartsWith("rekeningkaart.", StringComparison.OrdinalIgnoreCase) && Rekeningkaart != null)
                        {
                            return Rekeningkaart[entityName.Substring(14)];
                        }
                        break;
                }
                return base[entityName];
            }
		}

		protected override String FieldsToXml(Node root)
		{
			if (root != null)
			{

                //De standaard fields van de SaldoBase worden eerst verzorgd
                base.FieldsToXml(root);
                
                //DC field wordt eerst verzorgd
				root.AppendChild("dc", DC.ToString());
                // Written only when Saldo exists, so the XML then carries both the signed saldo
                // and the dc plus magnitude pair.
                if (AbsSaldo != null)
                {
                    root.AppendChild("abssaldo", AbsSaldo.Value.ToString(CultureInfo.InvariantCulture).Replace(',', '.'));
                }
				return root.InnerXml;
			}
			else
			{
				StringBuilder xml = new StringBuilder();

                //De standaard fields van de SaldoBase worden eerst verzorgd
                xml.Append(base.FieldsToXml(root));

                //DC field wordt eerst verzorgd
				xml.Append(MelriNor.Xml.Utils.TaggedXmlValue("dc", DC.ToString()));
                if (AbsSaldo != null)
                {
                    xml.Append(MelriNor.Xml.Utils.TaggedXmlValue("abssaldo", AbsSaldo.Value.ToString(CultureInfo.InvariantCulture).Replace(',', '.')));
                }
				return xml.ToString();
			}
		}
        #endregion
    }
}
