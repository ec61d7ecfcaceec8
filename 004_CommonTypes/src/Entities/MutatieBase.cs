/*
 * Holds the shared fields of an abstract entity and moves them between four forms: a
 * case-insensitive key/value dictionary, XML, lookups by string tag and lookups by ClauseEntity
 * key. FromKeyValueCollection and FromXml fill the public fields. FieldsToXml writes them either
 * as child nodes under a given root or as a tagged string fragment, and ToXml wraps them in a
 * "mutatie" element. Clone chains ToXml and FromXml, so a new field must be handled in both
 * methods to survive a copy. TableDef describes the same fields as column metadata, and
 * GetClauseEntity plus the two indexers map tags to fields.
 */
using System;
using System.Text;
using System.Globalization;
using MelriNor.Xml;
using MelriNor.Data;
using CommonTypes.Clauses;

namespace CommonTypes.Entities
{

#region Class MutatieBase

	/// <summary>
	/// Abstract base whose overrides each call the base class first, so inherited fields are
	/// handled before these. Clone always builds a Mutatie, whatever subclass it is called on.
	/// </summary>
	[Serializable]
	public abstract class MutatieBase
		: HierarchicalBaseEntity
	{
		#region Member variables

		/// <summary>
		/// Account number as a B36 value. Rek holds a loaded Rekeningkaart object, and both are
		/// serialized independently, so nothing in this class keeps the number and the object in
		/// step.
		/// </summary>
		public B36 RekNr;
		public Rekeningkaart Rek;
		/// <summary>
		/// Same pairing as RekNr and Rek: TgrNr is the number and Tgr the loaded object, each read
		/// and written on its own.
		/// </summary>
		public B36 TgrNr;
		public Rekeningkaart Tgr;
		/// <summary>
		/// The int fields BoekNr, AfschriftNr, Boekjaar, Periode and Deleted are reset to 0 when
		/// the dictionary supplies the key with a null value.
		/// </summary>
		public int BoekNr;
		public Money Bedrag;
		public Money Btw;
		public Money OriginalBtw;
		public string Description;
		public Date Datum;
		public int AfschriftNr;
		public Money OriginalBedrag;
		public string OriginalValuta;
		public int Boekjaar;
		/// <summary>
		/// Object form of the Boekjaar int above. TableDef marks "bj" as not in the table, while
		/// both XML paths still write it when it is set.
		/// </summary>
		public Boekjaar BJ;
		public int Periode;
		/// <summary>
		/// Serialized as its int value and read back with GetInt. A null from the dictionary resets
		/// it to MutatieStatus.Anders.
		/// </summary>
		public MutatieStatus Status;
		public int Deleted;
		public bool Openingsbalans;
		public string Guid;
		public B36 BTWCode;
		/// <summary>
		/// Starts as an empty mutatiefiles document, so FieldsToXml emits that element even when
		/// the field is never set. Setting it to null through the dictionary drops the element from
		/// the output.
		/// </summary>
		public MelriNor.Xml.Document MutatieFiles = new MelriNor.Xml.Document("<mutatiefiles />");
		/// <summary>
		/// Starts as an empty string, so an "extra" element is written by default. A null value
		/// suppresses the element.
		/// </summary>
		public string Extra="";
        /// <summary>
        /// RekType and TgrType are written as ints, and a null from the dictionary resets each of
        /// them to KBG.
        /// </summary>
        public RekeningkaartType RekType;
        public RekeningkaartType TgrType;
        /// <summary>
        /// Modified and Created are read only by the string indexer in this class. Neither
        /// FieldsToXml nor FromXml here handles them, so Clone does not carry them over.
        /// </summary>
        public DateTime Modified;
        public DateTime Created;

        /// <summary>
        /// Exposes _parentID. Both XML paths always write it as "parentid", even when it is 0, and
        /// FromXml reads it back.
        /// </summary>
        public int ParentID
        {
            get { return _parentID; }
            set { _parentID = value; }
        }
        
        #endregion

		#region Constructors

		protected MutatieBase()
		{}

		/// <summary>
		/// Passes the id to the base constructor. Apart from the field initializers, no other setup
		/// happens.
		/// </summary>
		protected MutatieBase(int id) : base(id)
		{}

        #endregion

		#region Methods

		/// <summary>
		/// For each lowercase key that is present, casts the value to the field's type. An absent
		/// key leaves the field untouched, and a present key with a null value resets the field to
		/// null or to a default (0, false, Anders, KBG). The casts are unboxing conversions, so the
		/// boxed value must already have the exact type. For example, a long stored under "boeknr"
		/// throws InvalidCastException instead of converting to int.
		/// </summary>
		public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
		{
			base.FromKeyValueCollection(data);
			if (data.ContainsKey("reknr"))
			{
				object field = data["reknr"];
				if (field != null)
					RekNr = (B36)field;
				else
                    RekNr=null;
			}
			if (data.ContainsKey("rek"))
			{
				object field = data["rek"];
				if (field != null)
					Rek = (Rekeningkaart)field;
				else
                    Rek=null;
			}
			if (data.ContainsKey("tgrnr"))
			{
				object field = data["tgrnr"];
				if (field != null)
					TgrNr = (B36)field;
				else
                    TgrNr=null;
			}
			if (data.ContainsKey("tgr"))
			{
				object field = data["tgr"];
				if (field != null)
					Tgr = (Rekeningkaart)field;
				else
                    Tgr=null;
			}
			if (data.ContainsKey("boeknr"))
			{
				object field = data["boeknr"];
				if (field != null)
					BoekNr = (int)field;
				else
                    BoekNr=0;
			}
			if (data.ContainsKey("bedrag"))
			{
				object field = data["bedrag"];
				if (field != null)
					Bedrag = (Money)field;
				else
                    Bedrag=null;
			}
			if (data.ContainsKey("btw"))
			{
				object field = data["btw"];
				if (field != null)
					Btw = (Money)field;
				else
                    Btw=null;
			}
			if (data.ContainsKey("originalbtw"))
			{
				object field = data["originalbtw"];
				if (field != null)
					OriginalBtw = (Money)field;
				else
                    OriginalBtw=null;
			}
			if (data.ContainsKey("description"))
			{
				object field = data["description"];
				if (field != null)
					Description = (string)field;
				else
                    Description=null;
			}
			if (data.ContainsKey("datum"))
			{
				object field = data["datum"];
				if (field != null)
					Datum = (Date)field;
				else
                    Datum=null;
			}
			if (data.ContainsKey("afschriftnr"))
			{
				object field = data["afschriftnr"];
				if (field != null)
					AfschriftNr = (int)field;
				else
                    AfschriftNr=0;
			}
			if (data.ContainsKey("originalbedrag"))
			{
				object field = data["originalbedrag"];
				if (field != null)
					OriginalBedrag = (Money)field;
				else
                    OriginalBedrag=null;
			}
			if (data.ContainsKey("originalvaluta"))
			{
				object field = data["originalvaluta"];
				if (field != null)
					OriginalValuta = (string)field;
				else
                    OriginalValuta=null;
			}
			if (data.ContainsKey("boekjaar"))
			{
				object field = data["boekjaar"];
				if (field != null)
					Boekjaar = (int)field;
				else
                    Boekjaar=0;
			}
			if (data.ContainsKey("bj"))
			{
				object field = data["bj"];
				if (field != null)
					BJ = (Boekjaar)field;
				else
                    BJ=null;
			}
			if (data.ContainsKey("periode"))
			{
				object field = data["periode"];
				if (field != null)
					Periode = (int)field;
				else
                    Periode=0;
			}
			if (data.ContainsKey("status"))
			{
				object field = data["status"];
				if (field != null)
					Status = (MutatieStatus)field;
				else
                    Status=MutatieStatus.Anders;
			}
			if (data.ContainsKey("deleted"))
			{
				object field = data["deleted"];
				if (field != null)
					Deleted = (int)field;
				else
                    Deleted=0;
			}
			if (data.ContainsKey("openingsbalans"))
			{
				object field = data["openingsbalans"];
				if (field != null)
					Openingsbalans = (bool)field;
				else
                    Openingsbalans=false;
			}
			if (data.ContainsKey("guid"))
			{
				object field = data["guid"];
				if (field != null)
					Guid = (string)field;
				else
                    Guid=null;
			}
			if (data.ContainsKey("btwcode"))
			{
				object field = data["btwcode"];
				if (field != null)
					BTWCode = (B36)field;
				else
                    BTWCode=null;
			}
			if (data.ContainsKey("mutatiefiles"))
			{
				object field = data["mutatiefiles"];
				if (field != null)
					MutatieFiles = (MelriNor.Xml.Document)field;
				else
                    MutatieFiles=null;
			}
			if (data.ContainsKey("extra"))
			{
				object field = data["extra"];
				if (field != null)
					Extra = (string)field;
				else
                    Extra=null;
			}
			if (data.ContainsKey("rektype"))
			{
				object field = data["rektype"];
				if (field != null)
					RekType = (RekeningkaartType)field;
				else
                    RekType=RekeningkaartType.KBG;
			}
			if (data.ContainsKey("tgrtype"))
			{
				object field = data["tgrtype"];
				if (field != null)
					TgrType = (RekeningkaartType)field;
				else
                    TgrType=RekeningkaartType.KBG;
			}
        }

		public override string ToXml()
		{
			// Uses "mutatie" as the element name, which is the same as the cte name in TableDef.
			return ToXml("mutatie");
		}

		/// <summary>
		/// Works in two modes. With a root node it appends child elements to that node and returns
		/// root.InnerXml. With a null root it builds and returns a tagged string fragment. Both
		/// modes write elements in the same order, so change them together.
		/// </summary>
		protected override string FieldsToXml(MelriNor.Xml.Node root)
		{
			StringBuilder xml = new StringBuilder();

			// Nested objects (Rek, Tgr, the Money values, BJ) append their own elements through
			// ToXml(name, root). The returned InnerXml therefore also includes any children the
			// base call added.
			if (root != null)
			{
				base.FieldsToXml(root);
				if (RekNr != null)
				{
					// B36 values are written with ToString, and FromXml rebuilds them with new
					// B36(text).
					root.AppendChild("reknr", RekNr.ToString());
				}
				if (Rek != null)
				{
					Rek.ToXml("rek", root);
				}
				if (TgrNr != null)
				{
					root.AppendChild("tgrnr", TgrNr.ToString());
				}
				if (Tgr != null)
				{
					Tgr.ToXml("tgr", root);
				}
				// Value-type fields are written even when 0. InvariantCulture keeps the digits
				// free of culture-specific formatting, so GetInt can parse them back.
				root.AppendChild("boeknr", BoekNr.ToString(CultureInfo.InvariantCulture));
				if (Bedrag != null)
				{
					Bedrag.ToXml("bedrag", root);
				}
				if (Btw != null)
				{
					Btw.ToXml("btw", root);
				}
				if (OriginalBtw != null)
				{
					OriginalBtw.ToXml("originalbtw", root);
				}
				root.AppendChild("parentid", ParentID.ToString(CultureInfo.InvariantCulture));
				if (Description != null)
				{
					root.AppendChild("description", Description.ToString());
				}
				if (Datum != null)
				{
					// Datum.Value goes through Utils.DateTimeToXmlDate, and FromXml reverses it
					// with MelriNor.Conversions.FromXmlDate.
					root.AppendChild("datum", Utils.DateTimeToXmlDate(Datum.Value));
				}
				root.AppendChild("afschriftnr", AfschriftNr.ToString(CultureInfo.InvariantCulture));
				if (OriginalBedrag != null)
				{
					OriginalBedrag.ToXml("originalbedrag", root);
				}
				if (OriginalValuta != null)
				{
					root.AppendChild("originalvaluta", OriginalValuta.ToString());
				}
				root.AppendChild("boekjaar", Boekjaar.ToString(CultureInfo.InvariantCulture));
				if (BJ != null)
				{
					BJ.ToXml("bj", root);
				}
				root.AppendChild("periode", Periode.ToString(CultureInfo.InvariantCulture));
				// Enums are written as their numeric value, so FromXml can read them with GetInt
				// and cast them back.
				root.AppendChild("status", ((int)Status).ToString(CultureInfo.InvariantCulture));
				root.AppendChild("deleted", Deleted.ToString(CultureInfo.InvariantCulture));
				// Writes the literal "true" or "false" instead of a culture-dependent bool text.
				root.AppendChild("openingsbalans", (Openingsbalans) ? "true" : "false");
				if (Guid != null)
				{
					root.AppendChild("guid", Guid.ToString(CultureInfo.InvariantCulture));
				}
				if (BTWCode != null)
				{
					root.AppendChild("btwcode", BTWCode.ToString());
				}
				if (MutatieFiles != null)
				{
					// MutatieFiles lives in its own Document. Its root is imported deeply into
					// root's owner document before it is appended under root.
					root.AppendChild(root.OwnerDocument.ImportNode(MutatieFiles.Root, true));
				}
				if (Extra != null)
				{
					root.AppendChild("extra", Extra.ToString());
				}
				root.AppendChild("rektype", ((int)RekType).ToString(CultureInfo.InvariantCulture));
				root.AppendChild("tgrtype", ((int)TgrType).ToString(CultureInfo.InvariantCulture));
				return root.InnerXml;
			}

			// String mode: the base is called with a null root and returns its own fragment, which
			// is placed first, just as in node mode.
			xml.Append(base.FieldsToXml(root));

			if (RekNr != null)
			{
				xml.Append(Utils.TaggedXmlValue("reknr", RekNr));
			}
			if (Rek != null)
			{
				xml.Append(Rek.ToXml("rek", root));
			}
			if (TgrNr != null)
			{
				xml.Append(Utils.TaggedXmlValue("tgrnr", TgrNr));
			}
			if (Tgr != null)
			{
				xml.Append(Tgr.ToXml("tgr", root));
			}
			xml.Append(Utils.TaggedXmlValue("boeknr", BoekNr));
			if (Bedrag != null)
			{
				xml.Append(Bedrag.ToXml("bedrag", root));
			}
			if (Btw != null)
			{
				xml.Append(Btw.ToXml("btw", root));
			}
			if (OriginalBtw != null)
			{
				xml.Append(OriginalBtw.ToXml("originalbtw", root));
			}
			xml.Append(Utils.TaggedXmlValue("parentid", ParentID));
			if (Description != null)
			{
				xml.Append(Utils.TaggedXmlValue("description", Description));
			}
			if (Datum != null)
			{
				xml.Append(Utils.TaggedXmlValue("datum", Utils.DateTimeToXmlDate(Datum.Value)));
			}
			xml.Append(Utils.TaggedXmlValue("afschriftnr", AfschriftNr));
			if (OriginalBedrag != null)
			{
				xml.Append(OriginalBedrag.ToXml("originalbedrag", root));
			}
			if (OriginalValuta != null)
			{
				xml.Append(Utils.TaggedXmlValue("originalvaluta", OriginalValuta));
			}
			xml.Append(Utils.TaggedXmlValue("boekjaar", Boekjaar));
			if (BJ != null)
			{
				xml.Append(BJ.ToXml("bj", root));
			}
			xml.Append(Utils.TaggedXmlValue("periode", Periode));
			xml.Append(Utils.TaggedXmlValue("status", (int)Status));
			xml.Append(Utils.TaggedXmlValue("deleted", Deleted));
			xml.Append(Utils.TaggedXmlValue("openingsbalans", Openingsbalans));
			if (Guid != null)
			{
				xml.Append(Utils.TaggedXmlValue("guid", Guid));
			}
			if (BTWCode != null)
			{
				xml.Append(Utils.TaggedXmlValue("btwcode", BTWCode));
			}
			if (MutatieFiles != null)
			{
				// OuterXml includes the enclosing mutatiefiles element itself, matching the
				// element that node mode imports.
				xml.Append(MutatieFiles.OuterXml);
			}
			if (Extra != null)
			{
				xml.Append(Utils.TaggedXmlValue("extra", Extra));
			}
			xml.Append(Utils.TaggedXmlValue("rektype", (int)RekType));
			xml.Append(Utils.TaggedXmlValue("tgrtype", (int)TgrType));
			// Returns a bare fragment with no enclosing element. Wrapping it is left to the
			// caller, such as ToXml.
			return xml.ToString();
		}

		/// <summary>
		/// A null node is ignored. Each element is read only if it exists. The GetInt, GetText and
		/// GetBool calls pass the current field value as their default, so a missing element leaves
		/// the field unchanged rather than clearing it. Nested objects are rebuilt as fresh
		/// instances, not filled in place.
		/// </summary>
		public override void FromXml(MelriNor.Xml.Node n)
		{
			if (n != null)
			{
				base.FromXml(n);
				MelriNor.Xml.Node root = n.SelectSingleNode("reknr");
				if (root != null)
				{
					// The text is read through n.GetText("reknr"). The selected node only serves
					// as the presence test.
					RekNr = new B36(n.GetText("reknr"));
				}
				root = n.SelectSingleNode("rek");
				if (root != null)
				{
					Rek = new Rekeningkaart();
					Rek.FromXml(root);
				}
				root = n.SelectSingleNode("tgrnr");
				if (root != null)
				{
					TgrNr = new B36(n.GetText("tgrnr"));
				}
				root = n.SelectSingleNode("tgr");
				if (root != null)
				{
					Tgr = new Rekeningkaart();
					Tgr.FromXml(root);
				}
				BoekNr = n.GetInt("boeknr", BoekNr);
				root = n.SelectSingleNode("bedrag");
				if (root != null)
				{
					Bedrag = new Money();
					Bedrag.FromXml(root);
				}
				root = n.SelectSingleNode("btw");
				if (root != null)
				{
					Btw = new Money();
					Btw.FromXml(root);
				}
				root = n.SelectSingleNode("originalbtw");
				if (root != null)
				{
					OriginalBtw = new Money();
					OriginalBtw.FromXml(root);
				}
				ParentID = n.GetInt("parentid", ParentID);
				Description = n.GetText("description", Description);
				root = n.SelectSingleNode("datum");
				if (root != null)
				{
					// Converts the XML date text with FromXmlDate and wraps the result in a new
					// Date.
					Datum = new Date(MelriNor.Conversions.FromXmlDate(n.GetText("datum")));
				}
				AfschriftNr = n.GetInt("afschriftnr", AfschriftNr);
				root = n.SelectSingleNode("originalbedrag");
				if (root != null)
				{
					OriginalBedrag = new Money();
					OriginalBedrag.FromXml(root);
				}
				OriginalValuta = n.GetText("originalvaluta", OriginalValuta);
				Boekjaar = n.GetInt("boekjaar", Boekjaar);
				root = n.SelectSingleNode("bj");
				if (root != null)
				{
					BJ = new Boekjaar();
					BJ.FromXml(root);
				}
				Periode = n.GetInt("periode", Periode);
				// Casting an int to an enum accepts any value, including one with no named member,
				// so the stored number passes through unchanged.
				Status = (MutatieStatus)n.GetInt("status", (int)Status);
				Deleted = n.GetInt("deleted", Deleted);
				Openingsbalans = n.GetBool("openingsbalans", Openingsbalans);
				Guid = n.GetText("guid", Guid);
				root = n.SelectSingleNode("btwcode");
				if (root != null)
				{
					BTWCode = new B36(n.GetText("btwcode"));
				}
				root = n.SelectSingleNode("mutatiefiles");
				if (root != null)
				{
					// Copies the element's outer XML into a new Document, so MutatieFiles shares
					// no nodes with n.
					MutatieFiles = new MelriNor.Xml.Document(root.OuterXml);
				}
				Extra = n.GetText("extra", Extra);
				RekType = (RekeningkaartType)n.GetInt("rektype", (int)RekType);
				TgrType = (RekeningkaartType)n.GetInt("tgrtype", (int)TgrType);
			}
		}

		/// <summary>
		/// Makes a deep copy by serializing to XML and parsing the result into a new Mutatie.
		/// Nested objects are re-created rather than shared. Only fields that ToXml writes and
		/// FromXml reads carry over; the others keep the defaults of a fresh Mutatie.
		/// </summary>
		public Mutatie Clone()
		{
			MelriNor.Xml.Document doc = new MelriNor.Xml.Document(ToXml());
			Mutatie tmp = new Mutatie();
			tmp.FromXml(doc.Root);
			return tmp;
		}

		/// <summary>
		/// XML metadata for the same fields. For each property, name is the tag used in XML and the
		/// dictionaries, classname is the field, and dbname, where given, is the column name, so
		/// reknr maps to column rek. Rek, Tgr and BJ are marked intable="false", since they are
		/// objects rather than stored columns.
		/// </summary>
		public static string TableDef
		{
			get
			{
				return @"<cte name=""mutatie"" classname=""Mutatie"" tablename=""mutatie"" systemstring=""ID"" baseclass=""HierarchicalBaseEntity"" timestamp=""true"" dlpointer=""Administratie"">
    <properties>
      <property name=""reknr"" classname=""RekNr"" dbname=""rek"" type=""B36"" intable=""true"" summary=""Rekening in Base36"" />
      <property name=""rek"" classname=""Rek"" type=""Rekeningkaart"" intable=""false"" />
      <property name=""tgrnr"" classname=""TgrNr"" dbname=""tgr"" type=""B36"" intable=""true"" summary=""Tegenrekening in Base36"" />
      <property name=""tgr"" classname=""Tgr"" type=""Rekeningkaart"" intable=""false"" />
      <property name=""boeknr"" classname=""BoekNr"" type=""int"" intable=""true"" summary=""Boeknummer"" />
      <property name=""bedrag"" classname=""Bedrag"" type=""Money"" intable=""true"" summary=""Bedrag"" notnegative=""true"" />
      <property name=""btw"" classname=""Btw"" type=""Money"" intable=""true"" summary=""Btw"" />
      <property name=""originalbtw"" classname=""OriginalBtw"" type=""Money"" intable=""true"" summary=""Origineel Btw"" />
      <property name=""parentid"" classname=""ParentID"" type=""int"" intable=""true"" summary=""Parent mutatie"" inbase=""true"" />
      <property name=""description"" classname=""Description"" type=""string"" intable=""true"" summary=""Mutatie beschrijving"" />
      <property name=""datum"" classname=""Datum"" type=""Date"" intable=""true"" summary=""Mutatie datum"" />
      <property name=""afschriftnr"" classname=""AfschriftNr"" type=""int"" intable=""true"" summary=""Afschrift nummer"" />
      <property name=""originalbedrag"" classname=""OriginalBedrag"" type=""Money"" intable=""true"" summary=""Origineel bedrag"" />
      <property name=""originalvaluta"" classname=""OriginalValuta"" type=""string"" intable=""true"" summary=""Origineel valuta"" />
      <property name=""boekjaar"" classname=""Boekjaar"" type=""int"" intable=""true"" summary=""Boekjaar"" />
      <property name=""bj"" classname=""BJ"" type=""Boekjaar"" intable=""false"" summary=""Boekjaar"" />
      <property name=""periode"" classname=""Periode"" type=""int"" intable=""true"" summary=""Periode nr"" />
      <property name=""status"" classname=""Status"" type=""MutatieStatus"" intable=""true"" summary=""Onbetaald = 1, Deelsbetaald = 2, Betaald = 3, Verwijderd = 9,Anders = 0"" />
      <property name=""deleted"" classname=""Deleted"" type=""int"" intable=""true"" summary=""Delete status"" />
      <property name=""openingsbalans"" classname=""Openingsbalans"" type=""bool"" intable=""true"" summary=""Openingsbalans status"" />
      <property name=""guid"" classname=""Guid"" type=""guid"" intable=""true"" summary=""Global ID"" />
      <property name=""btwcode"" classname=""BTWCode"" type=""B36"" intable=""true"" summary=""BTW Code"" />
      <property name=""mutatiefiles"" classname=""MutatieFiles"" type=""Document"" intable=""true"" summary=""Mutatie files"" init=""true"" />
      <property name=""extra"" classname=""Extra"" type=""string"" intable=""true"" summary=""Mutatie extra kolom"" init=""true"" />

      <property name=""rektype"" classname=""RekType"" type=""RekeningkaartType"" intable=""true"" summary=""Grootboek = 0, KBG = 1, Debiteur = 2, Crediteur = 3, Inkoop = 7, Verkoop = 8, BTW = 9, Overboek = 68, Openingsbalans = 67, Mutatieverslag = 69"" />
      <property name=""tgrtype"" classname=""TgrType"" type=""RekeningkaartType"" intable=""true"" summary=""Grootboek = 0, KBG = 1, Debiteur = 2, Crediteur = 3, Inkoop = 7, Verkoop = 8, BTW = 9, Overboek = 68, Openingsbalans = 67, Mutatieverslag = 69"" />
    </properties>
  </cte>
";
			}
		}

		#endregion

		#region Item Properties

		/// <summary>
		/// Dotted prefixes are checked first, ignoring case, and the rest of the tag is handed to
		/// the nested object. For example, "originalbtw.x" skips the 12-character prefix and
		/// returns OriginalBtw["x"]. If the nested object is null, the tag falls through to the
		/// switch, finds no match there, and goes to the base.
		/// </summary>
		public override object this[string entityName]
		{
			get
			{
				if (entityName.StartsWith("rek.", StringComparison.OrdinalIgnoreCase) && Rek != null)
				{
					return Rek[entityName.Substring(4)];
				}
				if (entityName.StartsWith("tgr.", StringComparison.OrdinalIgnoreCase) && Tgr != null)
				{
					return Tgr[entityName.Substring(4)];
				}
				if (entityName.StartsWith("bedrag.", StringComparison.OrdinalIgnoreCase) && Bedrag != null)
				{
					return Bedrag[entityName.Substring(7)];
				}
				if (entityName.StartsWith("btw.", StringComparison.OrdinalIgnoreCase) && Btw != null)
				{
					return Btw[entityName.Substring(4)];
				}
				if (entityName.StartsWith("originalbtw.", StringComparison.OrdinalIgnoreCase) && OriginalBtw != null)
				{
					return OriginalBtw[entityName.Substring(12)];
				}
				if (entityName.StartsWith("datum.", StringComparison.OrdinalIgnoreCase) && Datum != null)
				{
					return Datum[entityName.Substring(6)];
				}
				if (entityName.StartsWith("originalbedrag.", StringComparison.OrdinalIgnoreCase) && OriginalBedrag != null)
				{
					return OriginalBedrag[entityName.Substring(15)];
				}
				if (entityName.StartsWith("bj.", StringComparison.OrdinalIgnoreCase) && BJ != null)
				{
					return BJ[entityName.Substring(3)];
				}
				// This switch is case-sensitive, unlike the prefix checks, so "RekNr" goes to the
				// base. There is no "parentid" case here, so that tag is also answered by the
				// base.
				switch (entityName)
				{
					case "reknr":
						return RekNr;
					case "rek":
						return Rek;
					case "tgrnr":
						return TgrNr;
					case "tgr":
						return Tgr;
					case "boeknr":
						return BoekNr;
					case "bedrag":
						return Bedrag;
					case "btw":
						return Btw;
					case "originalbtw":
						return OriginalBtw;
					case "description":
						return Description;
					case "datum":
						return Datum;
					case "afschriftnr":
						return AfschriftNr;
					case "originalbedrag":
						return OriginalBedrag;
					case "originalvaluta":
						return OriginalValuta;
					case "boekjaar":
						return Boekjaar;
					case "bj":
						return BJ;
					case "periode":
						return Periode;
					case "status":
						return Status;
					case "deleted":
						return Deleted;
					case "openingsbalans":
						return Openingsbalans;
					case "guid":
						return Guid;
					case "btwcode":
						return BTWCode;
					case "mutatiefiles":
						return MutatieFiles;
					case "extra":
						return Extra;
					case "rektype":
						return RekType;
					case "tgrtype":
						return TgrType;
                    case "modified":
                        return Modified;
                    case "created":
                        return Created;
				}
				return base[entityName];
			}
		}

		#endregion

		#region Clause operations

		/// <summary>
		/// Maps exact, case-sensitive tags to ClauseEntity keys. Tags for the object fields (rek,
		/// tgr, bj) and any unknown tag return ClauseEntity.Always.
		/// </summary>
		public virtual ClauseEntity GetClauseEntity(string tag)
		{
			switch (tag)
			{
				case "reknr":
					return ClauseEntity.RekNr;
				case "tgrnr":
					return ClauseEntity.TgrNr;
				case "boeknr":
					return ClauseEntity.BoekNr;
				case "bedrag":
					return ClauseEntity.Bedrag;
				case "btw":
					return ClauseEntity.Btw;
				case "originalbtw":
					return ClauseEntity.OriginalBtw;
				case "parentid":
					// ParentID is mapped here, but the ClauseEntity indexer below has no case for
					// it, so its value comes from base[key].
					return ClauseEntity.ParentID;
				case "description":
					return ClauseEntity.Description;
				case "datum":
					return ClauseEntity.Datum;
				case "afschriftnr":
					return ClauseEntity.AfschriftNr;
				case "originalbedrag":
					return ClauseEntity.OriginalBedrag;
				case "originalvaluta":
					return ClauseEntity.OriginalValuta;
				case "boekjaar":
					return ClauseEntity.Boekjaar;
				case "periode":
					return ClauseEntity.Periode;
				case "status":
					return ClauseEntity.Status;
				case "deleted":
					return ClauseEntity.Deleted;
				case "openingsbalans":
					return ClauseEntity.Openingsbalans;
				case "guid":
					return ClauseEntity.Guid;
				case "btwcode":
					return ClauseEntity.BTWCode;
				case "mutatiefiles":
					return ClauseEntity.MutatieFiles;
				case "extra":
					return ClauseEntity.Extra;
				case "rektype":
					return ClauseEntity.RekType;
				case "tgrtype":
					return ClauseEntity.TgrType;
			}

			return ClauseEntity.Always;
		}

		/// <summary>
		/// Returns the field for each key that GetClauseEntity can produce, apart from ParentID.
		/// The object fields Rek, Tgr and BJ have no keys here.
		/// </summary>
		public override object this[ClauseEntity key]
		{
			get
			{
				switch (key)
				{
					case ClauseEntity.RekNr:
						return RekNr;
					case ClauseEntity.TgrNr:
						return TgrNr;
					case ClauseEntity.BoekNr:
						return BoekNr;
					case ClauseEntity.Bedrag:
						return Bedrag;
					case ClauseEntity.Btw:
						return Btw;
					case ClauseEntity.OriginalBtw:
						return OriginalBtw;
					case ClauseEntity.Description:
						return Description;
					case ClauseEntity.Datum:
						return Datum;
					case ClauseEntity.AfschriftNr:
						return AfschriftNr;
					case ClauseEntity.OriginalBedrag:
						return OriginalBedrag;
					case ClauseEntity.OriginalValuta:
						return OriginalValuta;
					case ClauseEntity.Boekjaar:
						return Boekjaar;
					case ClauseEntity.Periode:
						return Periode;
					case ClauseEntity.Status:
						return Status;
					case ClauseEntity.Deleted:
						return Deleted;
					case ClauseEntity.Openingsbalans:
						return Openingsbalans;
					case ClauseEntity.Guid:
						return Guid;
					case ClauseEntity.BTWCode:
						return BTWCode;
					case ClauseEntity.MutatieFiles:
						return MutatieFiles;
					case ClauseEntity.Extra:
						return Extra;
					case ClauseEntity.RekType:
						return RekType;
					case ClauseEntity.TgrType:
						return TgrType;
				}
				// Any key not listed above, including ClauseEntity.ParentID, is resolved by the
				// base class.
				return base[key];
			}
		}

		#endregion

	}

#endregion
}
