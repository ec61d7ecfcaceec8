/*
 * Defines the base article entity: its fields are filled from a key/value collection or from XML
 * and written back to XML, and they can be read by name or by a clause key. FromKeyValueCollection
 * and FromXml only overwrite fields whose key or element is present, so a partial input leaves the
 * other fields as they were. FieldsToXml either appends child elements to a given XML node or,
 * when that node is null, builds the same elements as a string; Clone relies on this by writing
 * the object to XML and reading it back into a new Artikel. The string indexer and the
 * ClauseEntity indexer let callers read fields without knowing their types, and the TableDef
 * string holds a metadata description of the same fields.
 */
using System;
using CommonTypes.Clauses;
using MelriNor.Data;
using MelriNor.Xml;
using System.Data;
using System.Globalization;

namespace CommonTypes.Entities
{
	/// <summary>
	/// Summary description for Artikel.
	/// </summary>
    [Serializable]
    public abstract class ArtikelBase : BaseEntity
    {
        #region class members
        /// <summary>
        /// Backing field for Nummer; it is protected so that subclasses can set it directly without
        /// going through the virtual property.
        /// </summary>
        protected string _Nummer;
        /// <summary>
        /// Virtual so that a subclass can change how the article number is read or stored; every
        /// loader in this class assigns through this property, not through the field.
        /// </summary>
        public virtual string Nummer
        {
            get { return _Nummer; }
            set { _Nummer = value; }
        }

        /// <summary>
        /// Backing field for SortNumeriek, handled the same way as _Nummer.
        /// </summary>
        protected string _SortNumeriek;
        public virtual string SortNumeriek
        {
            get { return _SortNumeriek; }
            set { _SortNumeriek = value; }
        }
        public string Omschrijving;

        /// <summary>
        /// Written through its own ToXml under the element name "verkoopprijs" and rebuilt from
        /// that element by FromXml; the string indexer forwards "verkoopprijs.x" to this object's
        /// indexer as "x".
        /// </summary>
        public Money VerkoopPrijs;

        /// <summary>
        /// The Decimal type used here can be null and exposes Value and a string indexer; a null
        /// Korting is left out of the XML output.
        /// </summary>
        public Decimal Korting;

        public string Eenheid;

        /// <summary>
        /// Stored under the column name "omzetkaart" according to the dbname in TableDef; in XML it
        /// is written as text and rebuilt by the B36 constructor from that text.
        /// </summary>
        public B36 OmzetKaartNr;

        /// <summary>
        /// Marked intable="false" in TableDef, so only the number in OmzetKaartNr is a table
        /// column; this object exists in memory and in the XML subtree only.
        /// </summary>
        public Rekeningkaart OmzetKaart;

        /// <summary>
        /// A plain bool that is always written to XML, even when false, unlike the nullable fields.
        /// </summary>
        public Boolean BTWInclusief;

        public Decimal Voorraad;

        public Money InkoopPrijs;

        public Decimal MinVoorraad;

        public Decimal BestelAantal;

        public string Leverancier;

        public string ZoekCode;

        /// <summary>
        /// Always written to XML; a null value in FromKeyValueCollection resets it to 0.
        /// </summary>
        public Int32 Deleted;

        /// <summary>
        /// Starts as an empty memo document, so a new instance still writes an empty memo element;
        /// it becomes null only when FromKeyValueCollection receives a null "memo" value, and then
        /// no memo element is written.
        /// </summary>
        public Document Memo = new Document("<memo />");

        /// <summary>
        /// Extra1 to Extra10 are free string slots, each handled in the same way as the other
        /// string fields: written only when non-null and kept when absent from the input.
        /// </summary>
        public string Extra1;

        public string Extra2;

        public string Extra3;

        public string Extra4;

        public string Extra5;

        public string Extra6;

        public string Extra7;

        public string Extra8;

        public string Extra9;

        public string Extra10;

        /// <summary>
        /// Modified and Created can be read through the string indexer; none of the loaders or XML
        /// writers in this class reads or writes them.
        /// </summary>
        public DateTime Modified;
        public DateTime Created;
        #endregion class members

        #region construction/destruction
        /// <summary>
        /// Initializes a new instance of the Artikel class. 
        /// </summary>
        protected ArtikelBase() : base() {}

        /// <summary>
        /// Initializes a new instance of the Artikel class. 
        /// </summary>
        /// <param name="id">id for the object</param>
        protected ArtikelBase(Int32 id) : base(id) {}
        #endregion construction/destruction

        #region operations
        /// <summary>
        /// Populates a Entity with values from the
        /// given parameter
        /// </summary>
        /// <param name="data">Data to be loaded from</param>
        public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
        {
            // The base fields are loaded first, then this class's fields; each key below is
            // handled on its own, so the order has no effect on the result.
            base.FromKeyValueCollection(data);
            
            // Every block follows one rule: a missing key leaves the field unchanged, a key
            // holding null clears it, and any other value is cast to the field's type, so a value
            // of the wrong type throws InvalidCastException.
            if (data.ContainsKey("nummer"))
            {
                object fieldValue = (object) data["nummer"];
                if(null != fieldValue)
                    this.Nummer = (System.String) fieldValue;
                else
                    this.Nummer = null;
            }
            
            if (data.ContainsKey("sortnumeriek"))
            {
                object fieldValue = (object) data["sortnumeriek"];
                if(null != fieldValue)
                    this.SortNumeriek = (System.String) fieldValue;
                else
                    this.SortNumeriek = null;
            }
            
            if (data.ContainsKey("omschrijving"))
            {
                object fieldValue = (object) data["omschrijving"];
                if(null != fieldValue)
                    this.Omschrijving = (System.String) fieldValue;
                else
                    this.Omschrijving = null;
            }
            
            if (data.ContainsKey("verkoopprijs"))
            {
                object fieldValue = (object) data["verkoopprijs"];
                if(null != fieldValue)
                    this.VerkoopPrijs = (CommonTypes.Entities.Money) fieldValue;
                else
                    this.VerkoopPrijs = null;
            }
            
            if (data.ContainsKey("korting"))
            {
                object fieldValue = (object) data["korting"];
                // Setting null is how a present but empty "korting" entry clears the discount,
                // which FieldsToXml then leaves out.
                if(null != fieldValue)
                    this.Korting = (Decimal) fieldValue;
                else
                    this.Korting = null;
            }
            
            if (data.ContainsKey("eenheid"))
            {
                object fieldValue = (object) data["eenheid"];
                if(null != fieldValue)
                    this.Eenheid = (System.String) fieldValue;
                else
                    this.Eenheid = null;
            }
            
            if (data.ContainsKey("omzetkaartnr"))
            {
                object fieldValue = (object) data["omzetkaartnr"];
                if(null != fieldValue)
                    this.OmzetKaartNr = (CommonTypes.Entities.B36) fieldValue;
                else
                    this.OmzetKaartNr = null;
            }
            
            if (data.ContainsKey("omzetkaart"))
            {
                object fieldValue = (object) data["omzetkaart"];
                if(null != fieldValue)
                    this.OmzetKaart = (CommonTypes.Entities.Rekeningkaart) fieldValue;
                else
                    this.OmzetKaart = null;
            }
            
            if (data.ContainsKey("btwinclusief"))
            {
                object fieldValue = (object) data["btwinclusief"];
                // A bool cannot hold null, so a null entry becomes false.
                if(null != fieldValue)
                    this.BTWInclusief = (System.Boolean) fieldValue;
                else
                    this.BTWInclusief = false;
            }
            
            if (data.ContainsKey("voorraad"))
            {
                object fieldValue = (object) data["voorraad"];
                if(null != fieldValue)
                    this.Voorraad = (Decimal) fieldValue;
                else
                    this.Voorraad = null;
            }
            
            if (data.ContainsKey("inkoopprijs"))
            {
                object fieldValue = (object) data["inkoopprijs"];
                if(null != fieldValue)
                    this.InkoopPrijs = (CommonTypes.Entities.Money) fieldValue;
                else
                    this.InkoopPrijs = null;
            }
            
            if (data.ContainsKey("minvoorraad"))
            {
                object fieldValue = (object) data["minvoorraad"];
                if(null != fieldValue)
                    this.MinVoorraad = (Decimal) fieldValue;
                else
                    this.MinVoorraad = null;
            }
            
            if (data.ContainsKey("bestelaantal"))
            {
                object fieldValue = (object) data["bestelaantal"];
                if(null != fieldValue)
                    this.BestelAantal = (Decimal) fieldValue;
                else
                    this.BestelAantal = null;
            }
            
            if (data.ContainsKey("leverancier"))
            {
                object fieldValue = (object) data["leverancier"];
                if(null != fieldValue)
                    this.Leverancier = (System.String) fieldValue;
                else
                    this.Leverancier = null;
            }
            
            if (data.ContainsKey("zoekcode"))
            {
                object fieldValue = (object) data["zoekcode"];
                if(null != fieldValue)
                    this.ZoekCode = (System.String) fieldValue;
                else
                    this.ZoekCode = null;
            }
            
            if (data.ContainsKey("deleted"))
            {
                object fieldValue = (object) data["deleted"];
                // new Int32() is 0, so a null "deleted" entry resets the flag to 0.
                if(null != fieldValue)
                    this.Deleted = (System.Int32) fieldValue;
                else
                    this.Deleted = new System.Int32();
            }
            
            // A null entry removes the memo completely, not just its content; later XML output
            // then contains no memo element.
            if (data.ContainsKey("memo"))
            {
                object fieldValue = (object) data["memo"];
                if(null != fieldValue)
                    this.Memo = (MelriNor.Xml.Document) fieldValue;
                else
                    this.Memo = null;
            }
            
            if (data.ContainsKey("extra1"))
            {
                object fieldValue = (object) data["extra1"];
                if(null != fieldValue)
                    this.Extra1 = (System.String) fieldValue;
                else
                    this.Extra1 = null;
            }
            
            if (data.ContainsKey("extra2"))
            {
                object fieldValue = (object) data["extra2"];
                if(null != fieldValue)
                    this.Extra2 = (System.String) fieldValue;
                else
                    this.Extra2 = null;
            }
            
            if (data.ContainsKey("extra3"))
            {
                object fieldValue = (object) data["extra3"];
                if(null != fieldValue)
                    this.Extra3 = (System.String) fieldValue;
                else
                    this.Extra3 = null;
            }
            
            if (data.ContainsKey("extra4"))
            {
                object fieldValue = (object) data["extra4"];
                if(null != fieldValue)
                    this.Extra4 = (System.String) fieldValue;
                else
                    this.Extra4 = null;
            }
            
            if (data.ContainsKey("extra5"))
            {
                object fieldValue = (object) data["extra5"];
                if(null != fieldValue)
                    this.Extra5 = (System.String) fieldValue;
                else
                    this.Extra5 = null;
            }
            
            if (data.ContainsKey("extra6"))
            {
                object fieldValue = (object) data["extra6"];
                if(null != fieldValue)
                    this.Extra6 = (System.String) fieldValue;
                else
                    this.Extra6 = null;
            }
            
            if (data.ContainsKey("extra7"))
            {
                object fieldValue = (object) data["extra7"];
                if(null != fieldValue)
                    this.Extra7 = (System.String) fieldValue;
                else
                    this.Extra7 = null;
            }
            
            if (data.ContainsKey("extra8"))
            {
                object fieldValue = (object) data["extra8"];
                if(null != fieldValue)
                    this.Extra8 = (System.String) fieldValue;
                else
                    this.Extra8 = null;
            }
            
            if (data.ContainsKey("extra9"))
            {
                object fieldValue = (object) data["extra9"];
                if(null != fieldValue)
                    this.Extra9 = (System.String) fieldValue;
                else
                    this.Extra9 = null;
            }
            
            if (data.ContainsKey("extra10"))
            {
                object fieldValue = (object) data["extra10"];
                if(null != fieldValue)
                    this.Extra10 = (System.String) fieldValue;
                else
                    this.Extra10 = null;
            }
        }
          

		/// <summary>
		/// Uses "artikel" as the element name of the root; the fields inside it come from
		/// FieldsToXml.
		/// </summary>
		public override string ToXml()
		{
			return ToXml("artikel");
		}
        

		/// <summary>
		/// Convert an artikel to an xml element
		/// </summary>
		/// <returns>The xml</returns>
		protected override String FieldsToXml(MelriNor.Xml.Node root)
		{
            // Two output modes: with a root node the elements are appended to it as real nodes,
            // and without one the same elements are built as an XML string.
            if (null != root)
            {
                // The base fields are appended first, so they come before the article fields among
                // the root's children.
                base.FieldsToXml(root);
				if(Nummer != null) root.AppendChild("nummer", Nummer);
				if(SortNumeriek != null) root.AppendChild("sortnumeriek", SortNumeriek);
				if(Omschrijving != null) root.AppendChild("omschrijving", Omschrijving);
				if(VerkoopPrijs != null) VerkoopPrijs.ToXml("verkoopprijs", root);
				// The invariant culture always uses a dot as decimal separator, and the Replace
				// keeps any comma out of the text, e.g. 12.5 is written as "12.5" whatever the
				// thread culture is.
				if(Korting != null) root.AppendChild("korting", Korting.Value.ToString(CultureInfo.InvariantCulture).Replace(',','.'));
				if(Eenheid != null) root.AppendChild("eenheid", Eenheid);
				if(OmzetKaartNr != null) root.AppendChild("omzetkaartnr", OmzetKaartNr.ToString());
				if(OmzetKaart != null) OmzetKaart.ToXml("omzetkaart", root);
				// Always written, as the literal text "true" or "false".
				root.AppendChild("btwinclusief", "" + (BTWInclusief ? "true" : "false"));
				if(Voorraad != null) root.AppendChild("voorraad", Voorraad.Value.ToString(CultureInfo.InvariantCulture).Replace(',','.'));
				if(InkoopPrijs != null) InkoopPrijs.ToXml("inkoopprijs", root);
				if(MinVoorraad != null) root.AppendChild("minvoorraad", MinVoorraad.Value.ToString(CultureInfo.InvariantCulture).Replace(',','.'));
				if(BestelAantal != null) root.AppendChild("bestelaantal", BestelAantal.Value.ToString(CultureInfo.InvariantCulture).Replace(',','.'));
				if(Leverancier != null) root.AppendChild("leverancier", Leverancier);
				if(ZoekCode != null) root.AppendChild("zoekcode", ZoekCode);
				// Always written; the invariant culture keeps the integer free of culture-specific
				// formatting.
				root.AppendChild("deleted", Deleted.ToString(CultureInfo.InvariantCulture));
				// The memo root comes from another XML document, so it is deep-copied into the
				// root's own document (ImportNode with true) before it is appended, which also
				// copies its child elements.
				if(Memo != null) root.AppendChild(root.OwnerDocument.ImportNode(Memo.Root, true));
				if(Extra1 != null) root.AppendChild("extra1", Extra1);
				if(Extra2 != null) root.AppendChild("extra2", Extra2);
				if(Extra3 != null) root.AppendChild("extra3", Extra3);
				if(Extra4 != null) root.AppendChild("extra4", Extra4);
				if(Extra5 != null) root.AppendChild("extra5", Extra5);
				if(Extra6 != null) root.AppendChild("extra6", Extra6);
				if(Extra7 != null) root.AppendChild("extra7", Extra7);
				if(Extra8 != null) root.AppendChild("extra8", Extra8);
				if(Extra9 != null) root.AppendChild("extra9", Extra9);
				if(Extra10 != null) root.AppendChild("extra10", Extra10);

				// InnerXml returns only the children of root, not the root element itself, so the
				// caller gets the same kind of fragment as in the string branch.
				return root.InnerXml;
            }
            else
            {
                // String branch: root is null here, and base.FieldsToXml(null) as well as the
                // nested ToXml calls below receive that null, so they return their XML as text.
                System.Text.StringBuilder xml = new System.Text.StringBuilder();
                xml.Append(base.FieldsToXml(root));
				if(Nummer != null) xml.Append(Utils.TaggedXmlValue("nummer",Nummer));
				if(SortNumeriek != null) xml.Append(Utils.TaggedXmlValue("sortnumeriek",SortNumeriek));
				if(Omschrijving != null) xml.Append(Utils.TaggedXmlValue("omschrijving",Omschrijving));
				// Money.ToXml with a null root returns its element as a string, which is appended
				// as it is.
				if(VerkoopPrijs != null) xml.Append(VerkoopPrijs.ToXml("verkoopprijs", root));
				if(Korting != null) xml.Append(Utils.TaggedXmlValue("korting",Korting.Value));
				if(Eenheid != null) xml.Append(Utils.TaggedXmlValue("eenheid",Eenheid));
				if(OmzetKaartNr != null) xml.Append(Utils.TaggedXmlValue("omzetkaartnr",OmzetKaartNr));
				if(OmzetKaart != null) xml.Append(OmzetKaart.ToXml("omzetkaart", root));
				xml.Append(Utils.TaggedXmlValue("btwinclusief",BTWInclusief));
				if(Voorraad != null) xml.Append(Utils.TaggedXmlValue("voorraad",Voorraad.Value));
				if(InkoopPrijs != null) xml.Append(InkoopPrijs.ToXml("inkoopprijs", root));
				if(MinVoorraad != null) xml.Append(Utils.TaggedXmlValue("minvoorraad",MinVoorraad.Value));
				if(BestelAantal != null) xml.Append(Utils.TaggedXmlValue("bestelaantal",BestelAantal.Value));
				if(Leverancier != null) xml.Append(Utils.TaggedXmlValue("leverancier",Leverancier));
				if(ZoekCode != null) xml.Append(Utils.TaggedXmlValue("zoekcode",ZoekCode));
				xml.Append(Utils.TaggedXmlValue("deleted",Deleted));
				// OuterXml includes the memo element itself, matching the element that FromXml
				// looks for by the name "memo".
				if(Memo != null) xml.Append(((MelriNor.Xml.Node)Memo).OuterXml);
				if(Extra1 != null) xml.Append(Utils.TaggedXmlValue("extra1",Extra1));
				if(Extra2 != null) xml.Append(Utils.TaggedXmlValue("extra2",Extra2));
				if(Extra3 != null) xml.Append(Utils.TaggedXmlValue("extra3",Extra3));
				if(Extra4 != null) xml.Append(Utils.TaggedXmlValue("extra4",Extra4));
				if(Extra5 != null) xml.Append(Utils.TaggedXmlValue("extra5",Extra5));
				if(Extra6 != null) xml.Append(Utils.TaggedXmlValue("extra6",Extra6));
				if(Extra7 != null) xml.Append(Utils.TaggedXmlValue("extra7",Extra7));
				if(Extra8 != null) xml.Append(Utils.TaggedXmlValue("extra8",Extra8));
				if(Extra9 != null) xml.Append(Utils.TaggedXmlValue("extra9",Extra9));
				if(Extra10 != null) xml.Append(Utils.TaggedXmlValue("extra10",Extra10));

				// The result is a sequence of sibling elements without a wrapping root.
				return xml.ToString();
            }
		}

		/// <summary>
		/// Populate the fields from xml
		/// </summary>
		/// <param name="n"></param>
		public override void FromXml(MelriNor.Xml.Node n)
		{
            // A null node is ignored, so the object keeps all its current values.
            if (null != n)
            {
                base.FromXml(n);
                // GetText gets the current value as a default, so a missing element keeps the
                // existing Nummer instead of clearing it.
                Nummer = n.GetText("nummer", Nummer);
                SortNumeriek = n.GetText("sortnumeriek", SortNumeriek);
                Omschrijving = n.GetText("omschrijving", Omschrijving);
                MelriNor.Xml.Node subNode = null;
                // subNode is reused for each optional child element; a field is rebuilt only when
                // its element exists.
                subNode = (MelriNor.Xml.Node)n.SelectSingleNode("verkoopprijs");
                if (subNode != null) {
					// A new Money is created instead of filling the existing one, so values from
					// an earlier VerkoopPrijs object do not carry over.
					VerkoopPrijs = new CommonTypes.Entities.Money();
					VerkoopPrijs.FromXml(subNode);
				}
                subNode = (MelriNor.Xml.Node)n.SelectSingleNode("korting");
                if (subNode != null) {
					// The value is read again by name through n.GetDecimal; subNode only confirms
					// that the element exists.
					Korting = new Decimal(n.GetDecimal("korting"));
				}
                Eenheid = n.GetText("eenheid", Eenheid);
                subNode = (MelriNor.Xml.Node)n.SelectSingleNode("omzetkaartnr");
                if (subNode != null) {
					// The number is taken from the element's text and given to the B36
					// constructor.
					OmzetKaartNr = new CommonTypes.Entities.B36(n.GetText("omzetkaartnr"));
				}
                subNode = (MelriNor.Xml.Node)n.SelectSingleNode("omzetkaart");
                if (subNode != null) {
					OmzetKaart = new CommonTypes.Entities.Rekeningkaart();
					OmzetKaart.FromXml(subNode);
				}
                // A missing element keeps the current BTWInclusief value.
                BTWInclusief = n.GetBool("btwinclusief", BTWInclusief);
                subNode = (MelriNor.Xml.Node)n.SelectSingleNode("voorraad");
                if (subNode != null) {
					Voorraad = new Decimal(n.GetDecimal("voorraad"));
				}
                subNode = (MelriNor.Xml.Node)n.SelectSingleNode("inkoopprijs");
                if (subNode != null) {
					InkoopPrijs = new CommonTypes.Entities.Money();
					InkoopPrijs.FromXml(subNode);
				}
                subNode = (MelriNor.Xml.Node)n.SelectSingleNode("minvoorraad");
                if (subNode != null) {
					MinVoorraad = new Decimal(n.GetDecimal("minvoorraad"));
				}
                subNode = (MelriNor.Xml.Node)n.SelectSingleNode("bestelaantal");
                if (subNode != null) {
					BestelAantal = new Decimal(n.GetDecimal("bestelaantal"));
				}
                Leverancier = n.GetText("leverancier", Leverancier);
                ZoekCode = n.GetText("zoekcode", ZoekCode);
                // A missing "deleted" element keeps the current value.
                Deleted = n.GetInt("deleted", Deleted);
                subNode = (MelriNor.Xml.Node)n.SelectSingleNode("memo");
                if (subNode != null) {
					// The memo is parsed again from the element's OuterXml, so the new Memo is a
					// separate document and does not share nodes with n.
					Memo = new MelriNor.Xml.Document(subNode.OuterXml);
				}
                // Each extra field keeps its current value when its element is missing.
                Extra1 = n.GetText("extra1", Extra1);
                Extra2 = n.GetText("extra2", Extra2);
                Extra3 = n.GetText("extra3", Extra3);
                Extra4 = n.GetText("extra4", Extra4);
                Extra5 = n.GetText("extra5", Extra5);
                Extra6 = n.GetText("extra6", Extra6);
                Extra7 = n.GetText("extra7", Extra7);
                Extra8 = n.GetText("extra8", Extra8);
                Extra9 = n.GetText("extra9", Extra9);
                Extra10 = n.GetText("extra10", Extra10);
            }
		}

        /// <summary>
        /// Gets a copy of this object
        /// </summary>
        /// <returns></returns>
        public Artikel Clone()
        {
            // The copy is always a new Artikel, whatever subclass this object is.
            Artikel artikel = new Artikel();
            // The copy is made by writing to XML and reading back, so only what ToXml writes is
            // copied, and nested objects such as VerkoopPrijs and Memo are new instances rather
            // than shared ones.
            MelriNor.Xml.Document document = new MelriNor.Xml.Document(this.ToXml());
            // FromXml receives the document root, i.e. the "artikel" element created by ToXml, and
            // reads the field elements below it.
            artikel.FromXml(document.Root);
            return artikel;
        }
        #endregion operations

        #region Meta definition

        /// <summary>
        /// A metadata description of the entity as an XML string: the table name, and for each
        /// property its XML name, class member name, type and whether it is a table column;
        /// omzetkaart is the only property with intable="false".
        /// </summary>
        public static string TableDef
        {
            get
            {      
                return
@"<cte name=""artikel"" classname=""Artikel"" tablename=""artikel"" systemstring=""ID"" timestamp=""true"" dlpointer=""Administratie"">
    <properties>
      <property name=""nummer"" classname=""Nummer"" type=""string"" intable=""true"" summary=""Artikelnummer"" asproperty=""true"" />
      <property name=""sortnumeriek"" classname=""SortNumeriek"" type=""string"" intable=""true"" summary=""Artikelnummer numeriek gesorteerd"" asproperty=""true"" />
      <property name=""omschrijving"" classname=""Omschrijving"" type=""string"" intable=""true"" summary=""Artikel omschrijving"" />
      <property name=""verkoopprijs"" classname=""VerkoopPrijs"" type=""Money"" intable=""true"" summary=""Verkoop prijs"" valstore=""valuta"" />
      <property name=""korting"" classname=""Korting"" type=""Decimal"" intable=""true"" summary=""Korting percentage"" />
      <property name=""eenheid"" classname=""Eenheid"" type=""string"" intable=""true"" summary=""Bestel eenheid"" />

      <property name=""omzetkaartnr"" classname=""OmzetKaartNr"" dbname=""omzetkaart"" type=""B36"" intable=""true"" summary=""Omzet kaart in Base36"" />
      <property name=""omzetkaart"" classname=""OmzetKaart"" type=""Rekeningkaart"" intable=""false"" />

      <property name=""btwinclusief"" classname=""BTWInclusief"" type=""bool"" intable=""true"" summary=""BTW Inclusief als prijs"" />
      <property name=""voorraad"" classname=""Voorraad"" type=""Decimal"" intable=""true"" summary=""Voorraad"" />
      <property name=""inkoopprijs"" classname=""InkoopPrijs"" type=""Money"" intable=""true"" summary=""Inkoop prijs"" valstore=""ivaluta"" />
      <property name=""minvoorraad"" classname=""MinVoorraad"" type=""Decimal"" intable=""true"" summary=""Minimum voorraad"" />
      <property name=""bestelaantal"" classname=""BestelAantal"" type=""Decimal"" intable=""true"" summary=""Bestel aantal"" />
      <property name=""leverancier"" classname=""Leverancier"" type=""string"" intable=""true"" summary=""Leverancier"" />
      <property name=""zoekcode"" classname=""ZoekCode"" type=""string"" intable=""true"" summary=""Zoek code"" />
      <property name=""deleted"" classname=""Deleted"" type=""int"" intable=""true"" summary=""Delete status"" />
      <property name=""memo"" classname=""Memo"" type=""Document"" intable=""true"" init=""true"" summary=""Extra velden artikel"" />

      <property name=""extra1"" classname=""Extra1"" type=""string"" intable=""true"" summary=""Extra 1"" />
      <property name=""extra2"" classname=""Extra2"" type=""string"" intable=""true"" summary=""Extra 2"" />
      <property name=""extra3"" classname=""Extra3"" type=""string"" intable=""true"" summary=""Extra 3"" />
      <property name=""extra4"" classname=""Extra4"" type=""string"" intable=""true"" summary=""Extra 4"" />
      <property name=""extra5"" classname=""Extra5"" type=""string"" intable=""true"" summary=""Extra 5"" />

      <property name=""extra6"" classname=""Extra6"" type=""string"" intable=""true"" summary=""Extra 6"" />
      <property name=""extra7"" classname=""Extra7"" type=""string"" intable=""true"" summary=""Extra 7"" />
      <property name=""extra8"" classname=""Extra8"" type=""string"" intable=""true"" summary=""Extra 8"" />
      <property name=""extra9"" classname=""Extra9"" type=""string"" intable=""true"" summary=""Extra 9"" />
      <property name=""extra10"" classname=""Extra10"" type=""string"" intable=""true"" summary=""Extra 10"" />
    </properties>
  </cte>
";
            }
        }
        #endregion Meta definition   

        #region indexer
        /// <summary>
        /// Returns a field by its lowercase XML name; names with a dot are passed on to a nested
        /// object, and names not handled here go to the base indexer.
        /// </summary>
        public override object this[string entityName] 
        {
            get
            {
                // The prefix check ignores case, and the Substring length equals the prefix length
                // including the dot, e.g. "verkoopprijs.x" gives VerkoopPrijs["x"]; when the
                // nested value is null the name falls through to the switch.
                if (entityName.StartsWith("verkoopprijs.", StringComparison.OrdinalIgnoreCase) && VerkoopPrijs != null)
                    return VerkoopPrijs[entityName.Substring(13)];
                if (entityName.StartsWith("korting.", StringComparison.OrdinalIgnoreCase) && Korting != null)
                    return Korting[entityName.Substring(8)];
                if (entityName.StartsWith("omzetkaart.", StringComparison.OrdinalIgnoreCase) && OmzetKaart != null)
                    return OmzetKaart[entityName.Substring(11)];
                if (entityName.StartsWith("voorraad.", StringComparison.OrdinalIgnoreCase) && Voorraad != null)
                    return Voorraad[entityName.Substring(9)];
                if (entityName.StartsWith("inkoopprijs.", StringComparison.OrdinalIgnoreCase) && InkoopPrijs != null)
                    return InkoopPrijs[entityName.Substring(12)];
                if (entityName.StartsWith("minvoorraad.", StringComparison.OrdinalIgnoreCase) && MinVoorraad != null)
                    return MinVoorraad[entityName.Substring(12)];
                if (entityName.StartsWith("bestelaantal.", StringComparison.OrdinalIgnoreCase) && BestelAantal != null)
                    return BestelAantal[entityName.Substring(13)];
                // This switch compares exactly, so only lowercase names match; "Nummer" ends up at
                // the base indexer, as does a dotted name whose nested value was null.
                switch(entityName)
                {
                    case "nummer": return Nummer;
                    case "sortnumeriek": return SortNumeriek;
                    case "omschrijving": return Omschrijving;
                    case "verkoopprijs": return VerkoopPrijs;
                    case "korting": return Korting;
                    case "eenheid": return Eenheid;
                    // "omzetkaartnr" is not caught by the "omzetkaart." prefix check above because
                    // that check needs the dot.
                    case "omzetkaartnr": return OmzetKaartNr;
                    case "omzetkaart": return OmzetKaart;
                    case "btwinclusief": return BTWInclusief;
                    case "voorraad": return Voorraad;
                    case "inkoopprijs": return InkoopPrijs;
                    case "minvoorraad": return MinVoorraad;
                    case "bestelaantal": return BestelAantal;
                    case "leverancier": return Leverancier;
                    case "zoekcode": return ZoekCode;
                    case "deleted": return Deleted;
                    case "memo": return Memo;
                    case "extra1": return Extra1;
                    case "extra2": return Extra2;
                    case "extra3": return Extra3;
                    case "extra4": return Extra4;
                    case "extra5": return Extra5;
                    case "extra6": return Extra6;
                    case "extra7": return Extra7;
                    case "extra8": return Extra8;
                    case "extra9": return Extra9;
                    case "extra10": return Extra10;
                    // Modified and Created are reachable only through this indexer, not through
                    // the ClauseEntity indexer.
                    case "modified" : return Modified;
                    case "created" : return Created;
                    // Names not handled here, including those of base fields, are resolved by
                    // BaseEntity.
                    default: return base[entityName];
                }
            }
        }

        /// <summary>
        /// Maps an XML field name to its ClauseEntity value; the lookup is exact and
        /// case-sensitive.
        /// </summary>
        public virtual ClauseEntity GetClauseEntity(string tag)
        {
            switch(tag)
            {
                case "nummer": return ClauseEntity.Nummer;
                case "sortnumeriek": return ClauseEntity.SortNumeriek;
                case "omschrijving": return ClauseEntity.Omschrijving;
                case "verkoopprijs": return ClauseEntity.VerkoopPrijs;
                case "korting": return ClauseEntity.Korting;
                case "eenheid": return ClauseEntity.Eenheid;
                // "omzetkaart" has no case of its own, so that name falls to the default below.
                case "omzetkaartnr": return ClauseEntity.OmzetKaartNr;
                case "btwinclusief": return ClauseEntity.BTWInclusief;
                case "voorraad": return ClauseEntity.Voorraad;
                case "inkoopprijs": return ClauseEntity.InkoopPrijs;
                case "minvoorraad": return ClauseEntity.MinVoorraad;
                case "bestelaantal": return ClauseEntity.BestelAantal;
                case "leverancier": return ClauseEntity.Leverancier;
                case "zoekcode": return ClauseEntity.ZoekCode;
                case "deleted": return ClauseEntity.Deleted;
                case "memo": return ClauseEntity.Memo;
                case "extra1": return ClauseEntity.Extra1;
                case "extra2": return ClauseEntity.Extra2;
                case "extra3": return ClauseEntity.Extra3;
                case "extra4": return ClauseEntity.Extra4;
                case "extra5": return ClauseEntity.Extra5;
                case "extra6": return ClauseEntity.Extra6;
                case "extra7": return ClauseEntity.Extra7;
                case "extra8": return ClauseEntity.Extra8;
                case "extra9": return ClauseEntity.Extra9;
                case "extra10": return ClauseEntity.Extra10;
                // Any tag not listed, including null, gives ClauseEntity.Always.
                default: return ClauseEntity.Always;
            }
        }

        /// <summary>
        /// Reads a field by ClauseEntity key, covering the same fields as GetClauseEntity maps, so
        /// a tag passed through GetClauseEntity and then this indexer returns the matching field.
        /// </summary>
        public override object this[ClauseEntity key]
        {
            get
            {
                switch(key)
                {
                    case ClauseEntity.Nummer: return this.Nummer;
                    case ClauseEntity.SortNumeriek: return this.SortNumeriek;
                    case ClauseEntity.Omschrijving: return this.Omschrijving;
                    case ClauseEntity.VerkoopPrijs: return this.VerkoopPrijs;
                    case ClauseEntity.Korting: return this.Korting;
                    case ClauseEntity.Eenheid: return this.Eenheid;
                    case ClauseEntity.OmzetKaartNr: return this.OmzetKaartNr;
                    case ClauseEntity.BTWInclusief: return this.BTWInclusief;
                    case ClauseEntity.Voorraad: return this.Voorraad;
                    case ClauseEntity.InkoopPrijs: return this.InkoopPrijs;
                    case ClauseEntity.MinVoorraad: return this.MinVoorraad;
                    case ClauseEntity.BestelAantal: return this.BestelAantal;
                    case ClauseEntity.Leverancier: return this.Leverancier;
                    case ClauseEntity.ZoekCode: return this.ZoekCode;
                    case ClauseEntity.Deleted: return this.Deleted;
                    case ClauseEntity.Memo: return this.Memo;
                    case ClauseEntity.Extra1: return this.Extra1;
                    case ClauseEntity.Extra2: return this.Extra2;
                    case ClauseEntity.Extra3: return this.Extra3;
                    case ClauseEntity.Extra4: return this.Extra4;
                    case ClauseEntity.Extra5: return this.Extra5;
                    case ClauseEntity.Extra6: return this.Extra6;
                    case ClauseEntity.Extra7: return this.Extra7;
                    case ClauseEntity.Extra8: return this.Extra8;
                    case ClauseEntity.Extra9: return this.Extra9;
                    case ClauseEntity.Extra10: return this.Extra10;
                    // Keys not covered here, such as Always or those of base fields, are resolved
                    // by the base class.
                    default: return base[key];
                }
            }
        }
        #endregion indexer
    }
}
