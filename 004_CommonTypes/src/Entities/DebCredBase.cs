/*
 * Holds the fields shared by records of the debcred table and moves them between three forms: a
 * key/value dictionary, an XML node, and XML text. FromKeyValueCollection and FromXml fill the
 * fields, and FieldsToXml writes them back out under the same lower-case tag names that FromXml
 * reads. This makes Clone possible as a write-then-read round trip. Two read-only indexers expose
 * the same fields by tag string or by ClauseEntity key, and GetClauseEntity maps a tag to that
 * key. Every step calls the base class first, so the inherited fields are handled before the ones
 * declared here.
 */
using System;
using MelriNor.Xml;
using System.Data;
using System.Text;
using System.Globalization;
using MelriNor.Data;

namespace CommonTypes.Entities
{
  [Serializable()]
  public abstract class DebCredBase : HierarchicalBaseEntity
  {
    /// <summary>
    /// Written with ToString and read back through the B36 string constructor, so its text form
    /// must parse back to the same value.
    /// </summary>
    public B36 Code;
    public string @Naam = "";
    /// <summary>
    /// The TableDef summary gives 1 for debiteur and 2 for crediteur; nothing in this class checks
    /// the value.
    /// </summary>
    public int Type;
    /// <summary>
    /// Each address is held both as an object and as a separate ID field. This class never keeps
    /// the two in step: loading one leaves the other as it was.
    /// </summary>
    public Adres AdresVestiging;
    public int AdresVestigingID;
    public Adres AdresFactuur;
    public int AdresFactuurID;
    public Adres AdresVerzend;
    public int AdresVerzendID;
    public string @BTWNummer = "";
    public string @RekeningNr = "";
    public string @ZoekCode = "";
    /// <summary>
    /// Backed by the inherited _parentID. It has no case in FromKeyValueCollection or in either
    /// indexer, so those paths fall through to base handling.
    /// </summary>
    public int ParentID { get { return _parentID; } set { _parentID = value; } }
    public int Deleted;
    public Decimal @KortingPercentage;
    /// <summary>
    /// Starts as an empty memo element, so a new entity writes a memo element unless Memo is set to
    /// null.
    /// </summary>
    public Document @Memo = new Document("<memo />");
    /// <summary>
    /// The extra strings start as empty strings rather than null. An untouched entity therefore
    /// still writes an empty element for each of them, and only null leaves an element out.
    /// </summary>
    public string @Extra1 = "";
    public string @Extra2 = "";
    public string @Extra3 = "";
    public string @Extra4 = "";
    public string @Extra5 = "";

    public string @Extra6 = "";
    public string @Extra7 = "";
    public string @Extra8 = "";
    public string @Extra9 = "";
    public string @Extra10 = "";
    /// <summary>
    /// Neither timestamp is read or written by the XML methods here; they are exposed only through
    /// the string indexer.
    /// </summary>
    public DateTime Modified;
    public DateTime Created;
    /// <summary>
    /// Both constructors only forward to the base; the id overload passes the identifier on
    /// unchanged.
    /// </summary>
    protected DebCredBase() : base() { }
    protected DebCredBase(int id) : base(id) { }

    /// <summary>
    /// Applies a partial update. Fields whose key is missing are left untouched, while a key that
    /// is present but null resets the field to null, or to 0 for ints. The casts are unboxing
    /// casts, so each value must already be the exact field type (a boxed long for an int field
    /// throws InvalidCastException).
    /// </summary>
    public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
    {

      // Base fields go first, so its handling runs before this class's fields are set.
      base.FromKeyValueCollection(data);
      if (data.ContainsKey("code"))
      {
        // Reading into object first lets the null test run before the cast, since unboxing null to
        // int would throw.
        object o = data["code"];
        if (o != null)
          this.Code = (B36)o;
        else
          this.Code = null;
      }
      if (data.ContainsKey("naam"))
      {
        object o = data["naam"];
        if (o != null)
          this.Naam = (string)o;
        else
          this.Naam = null;
      }
      if (data.ContainsKey("type"))
      {
        object o = data["type"];
        if (o != null)
          this.Type = (int)o;
        else
          this.Type = 0;
      }
      if (data.ContainsKey("adresvestiging"))
      {
        object o = data["adresvestiging"];
        if (o != null)
          this.AdresVestiging = (Adres)o;
        else
          this.AdresVestiging = null;
      }
      if (data.ContainsKey("adresvestigingid"))
      {
        object o = data["adresvestigingid"];
        if (o != null)
          this.AdresVestigingID = (int)o;
        else
          this.AdresVestigingID = 0;
      }
      if (data.ContainsKey("adresfactuur"))
      {
        object o = data["adresfactuur"];
        if (o != null)
          this.AdresFactuur = (Adres)o;
        else
          this.AdresFactuur = null;
      }
      if (data.ContainsKey("adresfactuurid"))
      {
        object o = data["adresfactuurid"];
        if (o != null)
          this.AdresFactuurID = (int)o;
        else
          this.AdresFactuurID = 0;
      }
      if (data.ContainsKey("adresverzend"))
      {
        object o = data["adresverzend"];
        if (o != null)
          this.AdresVerzend = (Adres)o;
        else
          this.AdresVerzend = null;
      }
      if (data.ContainsKey("adresverzendid"))
      {
        object o = data["adresverzendid"];
        if (o != null)
          this.AdresVerzendID = (int)o;
        else
          this.AdresVerzendID = 0;
      }
      if (data.ContainsKey("btwnummer"))
      {
        object o = data["btwnummer"];
        if (o != null)
          this.BTWNummer = (string)o;
        else
          this.BTWNummer = null;
      }
      if (data.ContainsKey("rekeningnr"))
      {
        object o = data["rekeningnr"];
        if (o != null)
          this.RekeningNr = (string)o;
        else
          this.RekeningNr = null;
      }
      if (data.ContainsKey("zoekcode"))
      {
        object o = data["zoekcode"];
        if (o != null)
          this.ZoekCode = (string)o;
        else
          this.ZoekCode = null;
      }
      if (data.ContainsKey("deleted"))
      {
        object o = data["deleted"];
        if (o != null)
          this.Deleted = (int)o;
        else
          this.Deleted = 0;
      }
      if (data.ContainsKey("kortingspercentage"))
      {
        object o = data["kortingspercentage"];
        if (o != null)
          this.KortingPercentage = (Decimal)o;
        else
          this.KortingPercentage = null;
      }
      if (data.ContainsKey("memo"))
      {
        object o = data["memo"];
        if (o != null)
          this.Memo = (Document)o;
        else
          this.Memo = null;
      }
      if (data.ContainsKey("extra1"))
      {
        object o = data["extra1"];
        if (o != null)
          this.Extra1 = (string)o;
        else
          this.Extra1 = null;
      }
      if (data.ContainsKey("extra2"))
      {
        object o = data["extra2"];
        if (o != null)
          this.Extra2 = (string)o;
        else
          this.Extra2 = null;
      }
      if (data.ContainsKey("extra3"))
      {
        object o = data["extra3"];
        if (o != null)
          this.Extra3 = (string)o;
        else
          this.Extra3 = null;
      }
      if (data.ContainsKey("extra4"))
      {
        object o = data["extra4"];
        if (o != null)
          this.Extra4 = (string)o;
        else
          this.Extra4 = null;
      }
      if (data.ContainsKey("extra5"))
      {
        object o = data["extra5"];
        if (o != null)
          this.Extra5 = (string)o;
        else
          this.Extra5 = null;
      }
      if (data.ContainsKey("extra6"))
      {
        object o = data["extra6"];
        if (o != null)
          this.Extra6 = (string)o;
        else
          this.Extra6 = null;
      }
      if (data.ContainsKey("extra7"))
      {
        object o = data["extra7"];
        if (o != null)
          this.Extra7 = (string)o;
        else
          this.Extra7 = null;
      }
      if (data.ContainsKey("extra8"))
      {
        object o = data["extra8"];
        if (o != null)
          this.Extra8 = (string)o;
        else
          this.Extra8 = null;
      }
      if (data.ContainsKey("extra9"))
      {
        object o = data["extra9"];
        if (o != null)
          this.Extra9 = (string)o;
        else
          this.Extra9 = null;
      }
      if (data.ContainsKey("extra10"))
      {
        object o = data["extra10"];
        if (o != null)
          this.Extra10 = (string)o;
        else
          this.Extra10 = null;
      }
    }

    /// <summary>
    /// Passes debcred as the element name to the base ToXml overload, which produces the outer
    /// element around these fields.
    /// </summary>
    public override string ToXml()
    {
      return this.ToXml("debcred");
    }
    /// <summary>
    /// Builds the fields in one of two ways. With a node, the fields are appended as child elements
    /// and root.InnerXml is returned. With a null root, the same elements are concatenated as text.
    /// Both branches write the same tags in the same order. String and object fields are skipped
    /// when null, while the int fields are always written.
    /// </summary>
    protected override string FieldsToXml(Node root)
    {
      if (root != null)
      {
        base.FieldsToXml(root);

        // Tag names here must match the ones FromXml selects, or values are lost on a round trip
        // such as Clone.
        if (this.Code != null) root.AppendChild("code", this.Code.ToString());
        if (this.Naam != null) root.AppendChild("naam", this.Naam);
        // InvariantCulture keeps numbers free of locale separators, so 1234 is written as 1234 and
        // never as 1.234, and GetInt can read it back.
        root.AppendChild("type", this.Type.ToString(CultureInfo.InvariantCulture));
        // Each address writes itself as a nested element named by the tag it is given, which is
        // the name FromXml looks for.
        if (this.AdresVestiging != null) this.AdresVestiging.ToXml("adresvestiging", root);
        root.AppendChild("adresvestigingid", this.AdresVestigingID.ToString(CultureInfo.InvariantCulture));
        if (this.AdresFactuur != null) this.AdresFactuur.ToXml("adresfactuur", root);
        root.AppendChild("adresfactuurid", this.AdresFactuurID.ToString(CultureInfo.InvariantCulture));
        if (this.AdresVerzend != null) this.AdresVerzend.ToXml("adresverzend", root);
        root.AppendChild("adresverzendid", this.AdresVerzendID.ToString(CultureInfo.InvariantCulture));
        if (this.BTWNummer != null) root.AppendChild("btwnummer", this.BTWNummer);
        if (this.RekeningNr != null) root.AppendChild("rekeningnr", this.RekeningNr);
        if (this.ZoekCode != null) root.AppendChild("zoekcode", this.ZoekCode);
        root.AppendChild("parentid", this.ParentID.ToString(CultureInfo.InvariantCulture));
        root.AppendChild("deleted", this.Deleted.ToString(CultureInfo.InvariantCulture));
        if (this.KortingPercentage != null) root.AppendChild("kortingspercentage", this.KortingPercentage.Value.ToString(CultureInfo.InvariantCulture).Replace(',', '.'));
        // The memo root comes from its own Document, so it is imported into root's owner document
        // before being appended, carrying its whole subtree. It lands under its own element name,
        // which is memo for the default value.
        if (this.Memo != null) root.AppendChild(root.OwnerDocument.ImportNode(this.Memo.Root, true));
        if (this.Extra1 != null) root.AppendChild("extra1", this.Extra1);
        if (this.Extra2 != null) root.AppendChild("extra2", this.Extra2);
        if (this.Extra3 != null) root.AppendChild("extra3", this.Extra3);
        if (this.Extra4 != null) root.AppendChild("extra4", this.Extra4);
        if (this.Extra5 != null) root.AppendChild("extra5", this.Extra5);
        if (this.Extra6 != null) root.AppendChild("extra6", this.Extra6);
        if (this.Extra7 != null) root.AppendChild("extra7", this.Extra7);
        if (this.Extra8 != null) root.AppendChild("extra8", this.Extra8);
        if (this.Extra9 != null) root.AppendChild("extra9", this.Extra9);
        if (this.Extra10 != null) root.AppendChild("extra10", this.Extra10);
        // Returns the content without the surrounding root element, matching what the text branch
        // produces.
        return (root.InnerXml);
      }
      else
      {
        // Text path used when no node is supplied; the null root is also passed on to the base
        // class and to Adres.ToXml, so they build text too.
        StringBuilder sb = new StringBuilder();
        // The base fields come first so the element order matches the node branch.
        sb.Append(base.FieldsToXml(root));
        if (this.Code != null) sb.Append(Utils.TaggedXmlValue("code", this.Code));
        if (this.Naam != null) sb.Append(Utils.TaggedXmlValue("naam", this.Naam));
        sb.Append(Utils.TaggedXmlValue("type", this.Type));
        if (this.AdresVestiging != null) sb.Append(this.AdresVestiging.ToXml("adresvestiging", root));
        sb.Append(Utils.TaggedXmlValue("adresvestigingid", this.AdresVestigingID));
        if (this.AdresFactuur != null) sb.Append(this.AdresFactuur.ToXml("adresfactuur", root));
        sb.Append(Utils.TaggedXmlValue("adresfactuurid", this.AdresFactuurID));
        if (this.AdresVerzend != null) sb.Append(this.AdresVerzend.ToXml("adresverzend", root));
        sb.Append(Utils.TaggedXmlValue("adresverzendid", this.AdresVerzendID));
        if (this.BTWNummer != null) sb.Append(Utils.TaggedXmlValue("btwnummer", this.BTWNummer));
        if (this.RekeningNr != null) sb.Append(Utils.TaggedXmlValue("rekeningnr", this.RekeningNr));
        if (this.ZoekCode != null) sb.Append(Utils.TaggedXmlValue("zoekcode", this.ZoekCode));
        sb.Append(Utils.TaggedXmlValue("parentid", ParentID));
        sb.Append(Utils.TaggedXmlValue("deleted", this.Deleted));
        if (this.KortingPercentage != null) sb.Append(Utils.TaggedXmlValue("kortingspercentage", this.KortingPercentage.Value));
        // Uses OuterXml so the memo element itself, and not just its content, ends up in the text.
        if (this.Memo != null) sb.Append(this.Memo.OuterXml);
        if (this.Extra1 != null) sb.Append(Utils.TaggedXmlValue("extra1", this.Extra1));
        if (this.Extra2 != null) sb.Append(Utils.TaggedXmlValue("extra2", this.Extra2));
        if (this.Extra3 != null) sb.Append(Utils.TaggedXmlValue("extra3", this.Extra3));
        if (this.Extra4 != null) sb.Append(Utils.TaggedXmlValue("extra4", this.Extra4));
        if (this.Extra5 != null) sb.Append(Utils.TaggedXmlValue("extra5", this.Extra5));
        if (this.Extra6 != null) sb.Append(Utils.TaggedXmlValue("extra6", this.Extra6));
        if (this.Extra7 != null) sb.Append(Utils.TaggedXmlValue("extra7", this.Extra7));
        if (this.Extra8 != null) sb.Append(Utils.TaggedXmlValue("extra8", this.Extra8));
        if (this.Extra9 != null) sb.Append(Utils.TaggedXmlValue("extra9", this.Extra9));
        if (this.Extra10 != null) sb.Append(Utils.TaggedXmlValue("extra10", this.Extra10));
        return (sb.ToString());
      }
    }

    /// <summary>
    /// Reads each field from the child element with the matching tag and does nothing if n is null.
    /// For scalars, the field's current value is passed as the second argument to GetText, GetInt
    /// and GetDecimal. Object fields are rebuilt only when their element exists, so an absent
    /// element keeps the existing reference.
    /// </summary>
    public override void FromXml(Node n)
    {
      if (n != null)
      {
        base.FromXml(n);
        // SelectSingleNode serves only as a presence test here; the value itself is read by tag
        // through GetText.
        Node child = n.SelectSingleNode("code");
        if (child != null) this.Code = new B36(n.GetText("code"));
        this.Naam = n.GetText("naam", this.Naam);
        this.Type = n.GetInt("type", this.Type);
        child = n.SelectSingleNode("adresvestiging");
        // A fresh Adres is created before loading, so the entity never shares the address object
        // it had before. Clone depends on this to avoid sharing references.
        if (child != null) { this.AdresVestiging = new Adres(); this.AdresVestiging.FromXml(child); }
        this.AdresVestigingID = n.GetInt("adresvestigingid", this.AdresVestigingID);
        child = n.SelectSingleNode("adresfactuur");
        if (child != null) { this.AdresFactuur = new Adres(); this.AdresFactuur.FromXml(child); }
        this.AdresFactuurID = n.GetInt("adresfactuurid", this.AdresFactuurID);
        child = n.SelectSingleNode("adresverzend");
        if (child != null) { this.AdresVerzend = new Adres(); this.AdresVerzend.FromXml(child); }
        this.AdresVerzendID = n.GetInt("adresverzendid", this.AdresVerzendID);
        this.BTWNummer = n.GetText("btwnummer", this.BTWNummer);
        this.RekeningNr = n.GetText("rekeningnr", this.RekeningNr);
        this.ZoekCode = n.GetText("zoekcode", this.ZoekCode);
        this.ParentID = n.GetInt("parentid", this.ParentID);
        this.Deleted = n.GetInt("deleted", this.Deleted);
        child = n.SelectSingleNode("kortingspercentage");
        if (child != null) this.KortingPercentage = new Decimal(n.GetDecimal("kortingspercentage"));
        child = n.SelectSingleNode("memo");
        // The memo is rebuilt from the element's OuterXml as a separate Document, so its root is
        // the memo element itself.
        if (child != null) this.Memo = new Document(child.OuterXml);
        this.Extra1 = n.GetText("extra1", this.Extra1);
        this.Extra2 = n.GetText("extra2", this.Extra2);
        this.Extra3 = n.GetText("extra3", this.Extra3);
        this.Extra4 = n.GetText("extra4", this.Extra4);
        this.Extra5 = n.GetText("extra5", this.Extra5);
        this.Extra6 = n.GetText("extra6", this.Extra6);
        this.Extra7 = n.GetText("extra7", this.Extra7);
        this.Extra8 = n.GetText("extra8", this.Extra8);
        this.Extra9 = n.GetText("extra9", this.Extra9);
        this.Extra10 = n.GetText("extra10", this.Extra10);
      }
    }

    /// <summary>
    /// Copies through XML: the entity is serialised with ToXml, parsed into a new Document, and
    /// loaded into a new DebCred. The copy is always a DebCred whatever the runtime type of this
    /// object. It carries only what ToXml writes and FromXml reads, and it gets its own Adres and
    /// Memo objects.
    /// </summary>
    public DebCred Clone()
    {
       Document t = new Document(this.ToXml());
       DebCred res = new DebCred();
       res.FromXml(t.Root);
       return (res);
    }


    /// <summary>
    /// Describes the table and class as XML. For each property it gives the tag name, the field
    /// name, the type and whether it is stored in the table. The address objects are marked intable
    /// false and their ID fields intable true. The tag names match those used by the serialisers
    /// and indexers in this class.
    /// </summary>
    public static string TableDef
    {
      get
      {
        return
@"<cte name=""debcred"" classname=""DebCred"" tablename=""debcred"" systemstring=""ID"" baseclass=""HierarchicalBaseEntity"" timestamp=""true"" dlpointer=""Administratie"">
    <properties>
      <property name=""code"" classname=""Code"" type=""B36"" intable=""true"" summary=""DebCred Code"" />
      <property name=""naam"" classname=""Naam"" type=""string"" intable=""true"" summary=""Naam"" init=""true"" />
      <property name=""type"" classname=""Type"" type=""int"" intable=""true"" summary=""1=Debiteur,2=crediteur"" />

      <property name=""adresvestiging"" classname=""AdresVestiging"" type=""Adres"" intable=""false"" summary=""Vestigings adres"" />
      <property name=""adresvestigingid"" classname=""AdresVestigingID"" type=""int"" intable=""true"" summary=""Vestigings adres"" />

      <property name=""adresfactuur"" classname=""AdresFactuur"" type=""Adres"" intable=""false"" summary=""Factuur adres"" />
      <property name=""adresfactuurid"" classname=""AdresFactuurID"" type=""int"" intable=""true"" summary=""Factuur adres"" />

      <property name=""adresverzend"" classname=""AdresVerzend"" type=""Adres"" intable=""false"" summary=""Verzend adres"" />
      <property name=""adresverzendid"" classname=""AdresVerzendID"" type=""int"" intable=""true"" summary=""Verzend adres"" />

      <property name=""btwnummer"" classname=""BTWNummer"" type=""string"" intable=""true"" summary=""BTW code"" init=""true"" />
      <property name=""rekeningnr"" classname=""RekeningNr"" type=""string"" intable=""true"" summary=""Rekeningnummer"" init=""true"" />
      <property name=""zoekcode"" classname=""ZoekCode"" type=""string"" intable=""true"" summary=""zoek / sorteer code"" init=""true"" />

      <property name=""parentid"" classname=""ParentID"" type=""int"" intable=""true"" summary=""Parent mutatie"" inbase=""true"" />
      <property name=""deleted"" classname=""Deleted"" type=""int"" intable=""true"" summary=""Delete status"" />
      <property name=""kortingspercentage"" classname=""KortingPercentage"" type=""Decimal"" intable=""true"" summary=""Korting percentage"" />

      <property name=""memo"" classname=""Memo"" type=""Document"" intable=""true"" init=""true"" summary=""Extra velden debcred"" />

      <property name=""extra1"" classname=""Extra1"" type=""string"" intable=""true"" summary=""Extra 1"" init=""true"" />
      <property name=""extra2"" classname=""Extra2"" type=""string"" intable=""true"" summary=""Extra 2"" init=""true"" />
      <property name=""extra3"" classname=""Extra3"" type=""string"" intable=""true"" summary=""Extra 3"" init=""true"" />
      <property name=""extra4"" classname=""Extra4"" type=""string"" intable=""true"" summary=""Extra 4"" init=""true"" />
      <property name=""extra5"" classname=""Extra5"" type=""string"" intable=""true"" summary=""Extra 5"" init=""true"" />

      <property name=""extra6"" classname=""Extra6"" type=""string"" intable=""true"" summary=""Extra 6"" init=""true"" />
      <property name=""extra7"" classname=""Extra7"" type=""string"" intable=""true"" summary=""Extra 7"" init=""true"" />
      <property name=""extra8"" classname=""Extra8"" type=""string"" intable=""true"" summary=""Extra 8"" init=""true"" />
      <property name=""extra9"" classname=""Extra9"" type=""string"" intable=""true"" summary=""Extra 9"" init=""true"" />
      <property name=""extra10"" classname=""Extra10"" type=""string"" intable=""true"" summary=""Extra 10"" init=""true"" />
    </properties>
  </cte>
";
      }
    }

    /// <summary>
    /// Looks up a field value by tag. A dotted path starting with an address prefix is passed to
    /// that address's own indexer with the prefix removed; for example, adresfactuur.x becomes a
    /// lookup of x on AdresFactuur. The prefix test ignores case, but the plain switch cases are
    /// case-sensitive lower-case strings.
    /// </summary>
    public override object this[string entityName]
    {
      get
      {
        // 15 is the length of adresvestiging with its dot, and 13 is the length of adresfactuur.
        // or adresverzend., so each Substring keeps only the part after the dot. When the address
        // is null, the check fails and lookup goes on to the switch, where a dotted name reaches
        // the base indexer.
        if (entityName.StartsWith("adresvestiging.", StringComparison.OrdinalIgnoreCase) && this.AdresVestiging != null) return this.AdresVestiging[entityName.Substring(15)];
        if (entityName.StartsWith("adresfactuur.", StringComparison.OrdinalIgnoreCase) && this.AdresFactuur != null) return this.AdresFactuur[entityName.Substring(13)];
        if (entityName.StartsWith("adresverzend.", StringComparison.OrdinalIgnoreCase) && this.AdresVerzend != null) return this.AdresVerzend[entityName.Substring(13)];
        if (entityName.StartsWith("kortingspercentage.", StringComparison.OrdinalIgnoreCase) && this.KortingPercentage != null) return this.KortingPercentage[entityName.Substring(19)];
        switch (entityName)
        {
          case "code":
            return this.Code;
          case "naam":
            return this.Naam;
          case "type":
            return this.Type;
          case "adresvestiging":
            return this.AdresVestiging;
          case "adresvestigingid":
            return this.AdresVestigingID;
          case "adresfactuur":
            return this.AdresFactuur;
          case "adresfactuurid":
            return this.AdresFactuurID;
          case "adresverzend":
            return this.AdresVerzend;
          case "adresverzendid":
            return this.AdresVerzendID;
          case "btwnummer":
            return this.BTWNummer;
          case "rekeningnr":
            return this.RekeningNr;
          case "zoekcode":
            return this.ZoekCode;
          case "deleted":
            return this.Deleted;
          case "kortingspercentage":
            return this.KortingPercentage;
          case "memo":
            return this.Memo;
          case "extra1":
            return this.Extra1;
          case "extra2":
            return this.Extra2;
          case "extra3":
            return this.Extra3;
          case "extra4":
            return this.Extra4;
          case "extra5":
            return this.Extra5;
          case "extra6":
            return this.Extra6;
          case "extra7":
            return this.Extra7;
          case "extra8":
            return this.Extra8;
          case "extra9":
            return this.Extra9;
          case "extra10":
            return this.Extra10;
          case "modified":
            return this.Modified;
          case "created":
            return this.Created;
          // Anything not matched here, including parentid and differently-cased tags, is answered
          // by the base indexer.
          default:
            return (base[entityName]);
        }

      }
    }

    /// <summary>
    /// Maps a lower-case tag to its ClauseEntity key, following the same names as the indexers. The
    /// address object tags, modified, created and any unknown or differently-cased tag have no case
    /// and get ClauseEntity.Always. Virtual, so derived types can add their own tags.
    /// </summary>
    public virtual CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag)
    {
      switch (tag)
      {
        case "code":
          return CommonTypes.Clauses.ClauseEntity.Code;
        case "naam":
          return CommonTypes.Clauses.ClauseEntity.Naam;
        case "type":
          return CommonTypes.Clauses.ClauseEntity.Type;
        case "adresvestigingid":
          return CommonTypes.Clauses.ClauseEntity.AdresVestigingID;
        case "adresfactuurid":
          return CommonTypes.Clauses.ClauseEntity.AdresFactuurID;
        case "adresverzendid":
          return CommonTypes.Clauses.ClauseEntity.AdresVerzendID;
        case "btwnummer":
          return CommonTypes.Clauses.ClauseEntity.BTWNummer;
        case "rekeningnr":
          return CommonTypes.Clauses.ClauseEntity.RekeningNr;
        case "zoekcode":
          return CommonTypes.Clauses.ClauseEntity.ZoekCode;
        case "parentid":
          return CommonTypes.Clauses.ClauseEntity.ParentID;
        case "deleted":
          return CommonTypes.Clauses.ClauseEntity.Deleted;
        case "kortingspercentage":
          return CommonTypes.Clauses.ClauseEntity.KortingPercentage;
        case "memo":
          return CommonTypes.Clauses.ClauseEntity.Memo;
        case "extra1":
          return CommonTypes.Clauses.ClauseEntity.Extra1;
        case "extra2":
          return CommonTypes.Clauses.ClauseEntity.Extra2;
        case "extra3":
          return CommonTypes.Clauses.ClauseEntity.Extra3;
        case "extra4":
          return CommonTypes.Clauses.ClauseEntity.Extra4;
        case "extra5":
          return CommonTypes.Clauses.ClauseEntity.Extra5;
        case "extra6":
          return CommonTypes.Clauses.ClauseEntity.Extra6;
        case "extra7":
          return CommonTypes.Clauses.ClauseEntity.Extra7;
        case "extra8":
          return CommonTypes.Clauses.ClauseEntity.Extra8;
        case "extra9":
          return CommonTypes.Clauses.ClauseEntity.Extra9;
        case "extra10":
          return CommonTypes.Clauses.ClauseEntity.Extra10;
      }
      // Always is the result for every tag without its own key, so callers cannot tell an unknown
      // tag apart from a deliberate Always.
      return (CommonTypes.Clauses.ClauseEntity.Always);
    }

    /// <summary>
    /// Reads a field by ClauseEntity key and covers the same keys that GetClauseEntity produces.
    /// ParentID has no case here and is answered by the base indexer, as are all keys not handled
    /// in this class.
    /// </summary>
    public override object this[CommonTypes.Clauses.ClauseEntity key]
    {
      get
      {
        switch (key)
        {
          case CommonTypes.Clauses.ClauseEntity.Code:
            return this.Code;
          case CommonTypes.Clauses.ClauseEntity.Naam:
            return this.Naam;
          case CommonTypes.Clauses.ClauseEntity.Type:
            return this.Type;
          case CommonTypes.Clauses.ClauseEntity.AdresVestigingID:
            return this.AdresVestigingID;
          case CommonTypes.Clauses.ClauseEntity.AdresFactuurID:
            return this.AdresFactuurID;
          case CommonTypes.Clauses.ClauseEntity.AdresVerzendID:
            return this.AdresVerzendID;
          case CommonTypes.Clauses.ClauseEntity.BTWNummer:
            return this.BTWNummer;
          case CommonTypes.Clauses.ClauseEntity.RekeningNr:
            return this.RekeningNr;
          case CommonTypes.Clauses.ClauseEntity.ZoekCode:
            return this.ZoekCode;
          case CommonTypes.Clauses.ClauseEntity.Deleted:
            return this.Deleted;
          case CommonTypes.Clauses.ClauseEntity.KortingPercentage:
            return this.KortingPercentage;
          case CommonTypes.Clauses.ClauseEntity.Memo:
            return this.Memo;
          case CommonTypes.Clauses.ClauseEntity.Extra1:
            return this.Extra1;
          case CommonTypes.Clauses.ClauseEntity.Extra2:
            return this.Extra2;
          case CommonTypes.Clauses.ClauseEntity.Extra3:
            return this.Extra3;
          case CommonTypes.Clauses.ClauseEntity.Extra4:
            return this.Extra4;
          case CommonTypes.Clauses.ClauseEntity.Extra5:
            return this.Extra5;
          case CommonTypes.Clauses.ClauseEntity.Extra6:
            return this.Extra6;
          case CommonTypes.Clauses.ClauseEntity.Extra7:
            return this.Extra7;
          case CommonTypes.Clauses.ClauseEntity.Extra8:
            return this.Extra8;
          case CommonTypes.Clauses.ClauseEntity.Extra9:
            return this.Extra9;
          case CommonTypes.Clauses.ClauseEntity.Extra10:
            return this.Extra10;
          default:
            // Keys for inherited fields, and any this class does not list, are resolved by the
            // base indexer.
            return (base[key]);
        }
      }
    }
  }
}
