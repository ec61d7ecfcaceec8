/*
 * Holds one priced line with quantity, price, VAT and discount amounts, and converts it between
 * four shapes: a key/value dictionary, XML (appended into a DOM node or built as a string), a
 * lookup by lower-case name or dotted path, and a lookup by clause key. FieldsToXml, FromXml,
 * FromKeyValueCollection and TableDef use the same lower-case names, so what one path writes
 * another reads back. Clone relies on this by writing ToXml and reading the result into a new
 * FactuurRegel. Members that can be null are written only when set, and reading XML leaves a
 * member unchanged when its element is absent.
 */
#pragma warning disable 1591,1592,1574
using MelriNor.Data;
using NorveVo;
using System;
using MelriNor.Xml;
using CommonTypes.Interfaces;
namespace CommonTypes.Entities {
/// <summary>
/// Abstract base for line entities; Clone builds the concrete FactuurRegel, and names or keys not
/// handled here are passed on to BaseEntity.
/// </summary>
[Serializable()]
public abstract class FactuurRegelBase : BaseEntity {
  
  
  /// <summary>
  /// Written by every serialisation path without a null check, so it appears as 0 when never set.
  /// </summary>
  public int FactuurID;
  /// <summary>
  /// Sort position among lines; the TableDef summary describes it as used for sorting and moving
  /// items.
  /// </summary>
  public int Rank;
  /// <summary>
  /// Line kind as a plain int; the TableDef summary lists its values, and nothing in this class
  /// branches on it.
  /// </summary>
  public int Type;
  /// <summary>
  /// Backing field of the virtual ArtikelNummer; the readers in this class assign through the
  /// property, so a subclass override sees every load.
  /// </summary>
  protected string _ArtikelNummer;
  /// <summary>
  /// Loaded article object; TableDef gives it no table column (intable false), so only
  /// ArtikelNummer is stored.
  /// </summary>
  public Artikel Artikel;
  /// <summary>
  /// Stored card number; the matching OmzetKaart object is marked intable false in TableDef and
  /// travels only through XML and the dictionary.
  /// </summary>
  public B36 OmzetKaartNr;
  public Rekeningkaart OmzetKaart;
  public string Omschrijving;
  public Decimal Aantal;
  public Money Prijs;
  public Decimal PrijsPer;
  public bool PrijsIncBTW;
  public B36 BTWCode;
  /// <summary>
  /// Starts at zero rather than null, matching init="true" in TableDef, so a fresh line writes a
  /// btwpercentage element.
  /// </summary>
  public Decimal BTWPercentage = new Decimal(0);
  public Decimal KortingPercentage;
  public Money KortingBedrag;
  public Money RegelTotaal;
  public Money BTWTotaal;
  /// <summary>
  /// Starts as an empty extra element, matching init="true" in TableDef; FromXml finds it again
  /// only by the element name extra, so its root must keep that name.
  /// </summary>
  public Document Extra = new Document("<extra />");
  /// <summary>
  /// Line number that TableDef marks intable false; it has no entry in GetClauseEntity or the
  /// clause indexer.
  /// </summary>
  public int LineNr;
  public virtual string ArtikelNummer {
    get { return(_ArtikelNummer); }
    set { _ArtikelNummer = value; }
  }
  /// <summary>
  /// Protected, so only subclasses create lines; the id overload hands the id to BaseEntity.
  /// </summary>
  protected FactuurRegelBase() : base () {
    }
  protected FactuurRegelBase(int id) : base (id) {
    }
  /// <summary>
  /// Copies only the keys present in data, and a key present with null resets the member to 0,
  /// false or null. The casts are direct unboxing, so each value must already have the member's
  /// exact type: a boxed long under factuurid throws InvalidCastException instead of converting.
  /// </summary>
  public override void FromKeyValueCollection (CaseInsensitiveDictionary<object> data) {
    base.FromKeyValueCollection (data);
    if (data.ContainsKey("factuurid")) { object o = data["factuurid"]; if (o!=null) { FactuurID = (int) o; } else { FactuurID = 0;} }
    if (data.ContainsKey("rank")) { object o = data["rank"]; if (o!=null) { Rank = (int) o; } else { Rank = 0;} }
    if (data.ContainsKey("type")) { object o = data["type"]; if (o!=null) { Type = (int) o; } else { Type = 0;} }
    // Assigns through the property, so a subclass override of ArtikelNummer is applied.
    if (data.ContainsKey("artikelnummer")) { object o = data["artikelnummer"]; if (o!=null) { ArtikelNummer = (string) o; } else { ArtikelNummer = null;} }
    if (data.ContainsKey("artikel")) { object o = data["artikel"]; if (o!=null) { this.Artikel = (Artikel) o; } else { this.Artikel = null;} }
    if (data.ContainsKey("omzetkaartnr")) { object o = data["omzetkaartnr"]; if (o!=null) { OmzetKaartNr = (B36) o; } else { OmzetKaartNr = null;} }
    if (data.ContainsKey("omzetkaart")) { object o = data["omzetkaart"]; if (o!=null) { OmzetKaart = (Rekeningkaart) o; } else { OmzetKaart = null;} }
    if (data.ContainsKey("omschrijving")) { object o = data["omschrijving"]; if (o!=null) { Omschrijving = (string) o; } else { Omschrijving = null;} }
    if (data.ContainsKey("aantal")) { object o = data["aantal"]; if (o!=null) { Aantal = (Decimal) o; } else { Aantal = null;} }
    if (data.ContainsKey("prijs")) { object o = data["prijs"]; if (o!=null) { Prijs = (Money) o; } else { Prijs = null;} }
    if (data.ContainsKey("prijsper")) { object o = data["prijsper"]; if (o!=null) { PrijsPer = (Decimal) o; } else { PrijsPer = null;} }
    if (data.ContainsKey("prijsincbtw")) { object o = data["prijsincbtw"]; if (o!=null) { PrijsIncBTW = (bool) o; } else { PrijsIncBTW = false;} }
    if (data.ContainsKey("btwcode")) { object o = data["btwcode"]; if (o!=null) { BTWCode = (B36) o; } else { BTWCode = null;} }
    if (data.ContainsKey("btwpercentage")) { object o = data["btwpercentage"]; if (o!=null) { BTWPercentage = (Decimal) o; } else { BTWPercentage = null;} }
    if (data.ContainsKey("kortingspercentage")) { object o = data["kortingspercentage"]; if (o!=null) { KortingPercentage = (Decimal) o; } else { KortingPercentage = null;} }
    if (data.ContainsKey("kortingsbedrag")) { object o = data["kortingsbedrag"]; if (o!=null) { KortingBedrag = (Money) o; } else { KortingBedrag = null;} }
    if (data.ContainsKey("regeltotaal")) { object o = data["regeltotaal"]; if (o!=null) { RegelTotaal = (Money) o; } else { RegelTotaal = null;} }
    if (data.ContainsKey("btwtotaal")) { object o = data["btwtotaal"]; if (o!=null) { BTWTotaal = (Money) o; } else { BTWTotaal = null;} }
    // A null value removes the initial empty extra element, and FieldsToXml then writes no extra
    // element at all.
    if (data.ContainsKey("extra")) { object o = data["extra"]; if (o!=null) { Extra = (Document) o; } else { Extra = null;} }
    if (data.ContainsKey("linenr")) { object o = data["linenr"]; if (o!=null) { LineNr = (int) o; } else { LineNr = 0;} }
    }
  /// <summary>
  /// Uses factuurregel as the element name, the same name the TableDef entry carries.
  /// </summary>
  public override string ToXml() {
    return(ToXml("factuurregel"));
    }
  /// <summary>
  /// Works in two modes. Given a node, it appends children into that node and returns the node's
  /// inner XML. Given null, it joins tagged strings from Utils.TaggedXmlValue. Both modes call the
  /// base first, so base fields come before these. FromXml looks each element up by name, so the
  /// order is not needed for reading back.
  /// </summary>
  protected override string FieldsToXml(Node root) {
    if (root != null) {
      base.FieldsToXml (root);
      // factuurid, rank, type, prijsincbtw and linenr are always written, even as 0 or false; the
      // other members only when not null.
      root.AppendChild("factuurid", FactuurID.ToString(System.Globalization.CultureInfo.InvariantCulture));
      root.AppendChild("rank", Rank.ToString(System.Globalization.CultureInfo.InvariantCulture));
      root.AppendChild("type", Type.ToString(System.Globalization.CultureInfo.InvariantCulture));
      if (ArtikelNummer != null) {
        root.AppendChild("artikelnummer", ArtikelNummer);
      }
      if (this.Artikel != null) {
        this.Artikel.ToXml("artikel", root);
      }
      if (OmzetKaartNr != null) {
        root.AppendChild("omzetkaartnr", OmzetKaartNr.ToString());
      }
      if (OmzetKaart != null) {
        OmzetKaart.ToXml("omzetkaart", root);
      }
      if (Omschrijving != null) {
        root.AppendChild("omschrijving", Omschrijving);
      }
      if (Aantal != null) {
        // Written with invariant formatting and any comma turned into a dot, so the text does not
        // depend on the current culture.
        root.AppendChild("aantal", Aantal.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(',', '.'));
      }
      if (Prijs != null) {
        Prijs.ToXml("prijs", root);
      }
      if (PrijsPer != null) {
        root.AppendChild("prijsper", PrijsPer.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(',', '.'));
      }
      // Written as the lower-case words true or false, not through the Boolean formatter.
      root.AppendChild("prijsincbtw", PrijsIncBTW ? "true" : "false");
      if (BTWCode != null) {
        root.AppendChild("btwcode", BTWCode.ToString());
      }
      if (BTWPercentage != null) {
        root.AppendChild("btwpercentage", BTWPercentage.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(',', '.'));
      }
      if (KortingPercentage != null) {
        root.AppendChild("kortingspercentage", KortingPercentage.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(',', '.'));
      }
      if (KortingBedrag != null) {
        KortingBedrag.ToXml("kortingsbedrag", root);
      }
      if (RegelTotaal != null) {
        RegelTotaal.ToXml("regeltotaal", root);
      }
      if (BTWTotaal != null) {
        BTWTotaal.ToXml("btwtotaal", root);
      }
      if (Extra != null) {
      // Imports Extra's root with all its children into root's owning document, then appends it as
      // a child element of root.
      root.AppendChild(root.OwnerDocument.ImportNode(Extra.Root, true));
    }
      root.AppendChild("linenr", LineNr.ToString(System.Globalization.CultureInfo.InvariantCulture));
      // Returns everything inside root, including any content root already held before this call
      // and the base fields.
      return(root.InnerXml);
      }
    // Reached only when root is null; nested objects are then asked for their XML with that null
    // root, so they return strings as well.
    var sb = new System.Text.StringBuilder();
    sb.Append(base.FieldsToXml(root));
    sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("factuurid", FactuurID));
    sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("rank", Rank));
    sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("type", Type));
    if (ArtikelNummer != null) {
      sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("artikelnummer", ArtikelNummer));
    }
    if (this.Artikel != null) {
      sb.Append(this.Artikel.ToXml("artikel", root));
    }
    if (OmzetKaartNr != null) {
      sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("omzetkaartnr", OmzetKaartNr));
    }
    if (OmzetKaart != null) {
      sb.Append(OmzetKaart.ToXml("omzetkaart", root));
    }
    if (Omschrijving != null) {
      sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("omschrijving", Omschrijving));
    }
    if (Aantal != null) {
      sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("aantal", Aantal.Value));
    }
    if (Prijs != null) {
      sb.Append(Prijs.ToXml("prijs", root));
    }
    if (PrijsPer != null) {
      sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("prijsper", PrijsPer.Value));
    }
    sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("prijsincbtw", PrijsIncBTW));
    if (BTWCode != null) {
      sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("btwcode", BTWCode));
    }
    if (BTWPercentage != null) {
      sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("btwpercentage", BTWPercentage.Value));
    }
    if (KortingPercentage != null) {
      sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("kortingspercentage", KortingPercentage.Value));
    }
    if (KortingBedrag != null) {
      sb.Append(KortingBedrag.ToXml("kortingsbedrag", root));
    }
    if (RegelTotaal != null) {
      sb.Append(RegelTotaal.ToXml("regeltotaal", root));
    }
    if (BTWTotaal != null) {
      sb.Append(BTWTotaal.ToXml("btwtotaal", root));
    }
    if (Extra != null) {
      // Appends the whole extra document as text, the string counterpart of the import in the node
      // branch.
      sb.Append(Extra.OuterXml);
    }
    sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("linenr", LineNr));
    return(sb.ToString());
    }
  /// <summary>
  /// Each scalar falls back to its current value when its element is missing, so calling this on a
  /// filled line merges rather than resets. Nested objects and members that can be null are
  /// replaced only when their element exists, and a null node leaves the line untouched.
  /// </summary>
  public override void FromXml(Node n) {
    if (n != null) {
      base.FromXml(n);
      FactuurID = n.GetInt("factuurid", FactuurID);
      Rank = n.GetInt("rank", Rank);
      Type = n.GetInt("type", Type);
      // Assigns through the virtual property, like FromKeyValueCollection, so an override sees the
      // loaded value.
      ArtikelNummer = n.GetText("artikelnummer", ArtikelNummer);
      var child = n.SelectSingleNode("artikel");
      if (child != null) {
        this.Artikel = new Artikel();
        this.Artikel.FromXml(child);
      }
      child = n.SelectSingleNode("omzetkaartnr");
      if (child != null) {
        OmzetKaartNr = new B36(n.GetText("omzetkaartnr"));
      }
      child = n.SelectSingleNode("omzetkaart");
      if (child != null) {
        OmzetKaart = new Rekeningkaart();
        OmzetKaart.FromXml(child);
      }
      Omschrijving = n.GetText("omschrijving", Omschrijving);
      child = n.SelectSingleNode("aantal");
      if (child != null) {
        // Reads the value with n.GetDecimal and wraps it in a new Decimal, replacing any earlier
        // object instead of changing it.
        Aantal = new Decimal(n.GetDecimal("aantal"));
      }
      child = n.SelectSingleNode("prijs");
      if (child != null) {
        Prijs = new Money();
        Prijs.FromXml(child);
      }
      child = n.SelectSingleNode("prijsper");
      if (child != null) {
        PrijsPer = new Decimal(n.GetDecimal("prijsper"));
      }
      // Missing prijsincbtw keeps the current flag rather than defaulting to false.
      PrijsIncBTW = n.GetBool("prijsincbtw", PrijsIncBTW);
      child = n.SelectSingleNode("btwcode");
      if (child != null) {
        BTWCode = new B36(n.GetText("btwcode"));
      }
      child = n.SelectSingleNode("btwpercentage");
      if (child != null) {
        BTWPercentage = new Decimal(n.GetDecimal("btwpercentage"));
      }
      child = n.SelectSingleNode("kortingspercentage");
      if (child != null) {
        KortingPercentage = new Decimal(n.GetDecimal("kortingspercentage"));
      }
      child = n.SelectSingleNode("kortingsbedrag");
      if (child != null) {
        KortingBedrag = new Money();
        KortingBedrag.FromXml(child);
      }
      child = n.SelectSingleNode("regeltotaal");
      if (child != null) {
        RegelTotaal = new Money();
        RegelTotaal.FromXml(child);
      }
      child = n.SelectSingleNode("btwtotaal");
      if (child != null) {
        BTWTotaal = new Money();
        BTWTotaal.FromXml(child);
      }
      child = n.SelectSingleNode("extra");
      if (child != null) {
        // Rebuilds Extra from the element's outer XML, so the new document's root is the extra
        // element itself, which is the shape FieldsToXml embeds.
        Extra = new Document(child.OuterXml);
      }
      // Read last; like the other ints, it keeps its current value when absent.
      LineNr = n.GetInt("linenr", LineNr);
      }
    }
  /// <summary>
  /// Copies by a full XML round trip: ToXml, parse, then FromXml into a new FactuurRegel. Only what
  /// FieldsToXml writes survives, and nested objects such as Artikel and Prijs come back as new
  /// instances rather than shared references.
  /// </summary>
  public FactuurRegel Clone() {
    var doc = new Document(ToXml());
    var baseEntity = new FactuurRegel();
    baseEntity.FromXml(doc.Root);
    return (baseEntity); 
    }
  /// <summary>
  /// Static mapping of the line table. Each property gives the lower-case name used in XML and the
  /// dictionary, the member name, its type and whether it has a column. artikel, omzetkaart and
  /// linenr are intable false, and btwpercentage and extra carry init true, matching their field
  /// initialisers.
  /// </summary>
  public static string TableDef {
    get {return(@"<cte name=""factuurregel"" classname=""FactuurRegel"" tablename=""factuurregel"" systemstring=""ID"" dlpointer=""Administratie"" directdelete=""true"">
    <properties>
      <property name=""factuurid"" classname=""FactuurID"" type=""int"" intable=""true"" summary=""Factuur koppeling"" />
      <property name=""rank"" classname=""Rank"" type=""int"" intable=""true"" summary=""Item rank (sort / move)"" />
      <property name=""type"" classname=""Type"" type=""int"" intable=""true"" summary=""Artikel=0, Mixmode=1, Tekst=2"" />
      <property name=""artikelnummer"" classname=""ArtikelNummer"" type=""string"" intable=""true"" summary=""Artikelnummer"" asproperty=""true"" />
      <property name=""artikel"" classname=""Artikel"" type=""Artikel"" intable=""false"" summary=""Artikel"" />
      <property name=""omzetkaartnr"" classname=""OmzetKaartNr"" dbname=""OmzetKaartNr"" type=""B36"" intable=""true"" summary=""Omzet kaart in Base36"" />
      <property name=""omzetkaart"" classname=""OmzetKaart"" type=""Rekeningkaart"" intable=""false"" />
      <property name=""omschrijving"" classname=""Omschrijving"" type=""string"" intable=""true"" summary=""regel omschrijving"" />
      <property name=""aantal"" classname=""Aantal"" type=""Decimal"" intable=""true"" summary=""aantal keer besteld"" />
      <property name=""prijs"" classname=""Prijs"" type=""Money"" intable=""true"" summary=""Prijs per stuk"" nullable=""true"" />
      <property name=""prijsper"" classname=""PrijsPer"" type=""Decimal"" intable=""true"" summary=""Factor voor prijs"" />
      <property name=""prijsincbtw"" classname=""PrijsIncBTW"" type=""bool"" intable=""true"" summary=""BTW Inclusief als prijs"" />
      <property name=""btwcode"" classname=""BTWCode"" type=""B36"" intable=""true"" summary=""BTW Code"" />
      <property name=""btwpercentage"" classname=""BTWPercentage"" type=""Decimal"" intable=""true"" summary=""BTW per stuk"" init=""true"" />
      <property name=""kortingspercentage"" classname=""KortingPercentage"" type=""Decimal"" intable=""true"" summary=""Korting percentage"" />
      <property name=""kortingsbedrag"" classname=""KortingBedrag"" type=""Money"" intable=""true"" summary=""Korting bedrag"" />
      <property name=""regeltotaal"" classname=""RegelTotaal"" type=""Money"" intable=""true"" summary=""Totaal bedrag regel"" />
      <property name=""btwtotaal"" classname=""BTWTotaal"" type=""Money"" intable=""true"" summary=""Totaal btw bedrag regel"" />
      <property name=""extra"" classname=""Extra"" type=""Document"" intable=""true"" init=""true"" summary=""Extra velden factuurregel"" />

      <property name=""linenr"" classname=""LineNr"" type=""int"" intable=""false"" summary=""Automatisch regelnummer"" />
    </properties>
  </cte>
");}
    }
  /// <summary>
  /// A dotted name goes to the nested object's own indexer after its prefix is cut off: artikel.x
  /// matches the 8-character prefix artikel. and passes x on. Prefix tests ignore case, but the
  /// switch below matches case exactly. If the nested member is null, the dotted name falls through
  /// the switch to the base indexer.
  /// </summary>
  public override Object this[string entityName] { 
    get {
      if (entityName.StartsWith("artikel.", StringComparison.OrdinalIgnoreCase) && this.Artikel != null) {
        return(this.Artikel[entityName.Substring(8)]);
        }
      if (entityName.StartsWith("omzetkaart.", StringComparison.OrdinalIgnoreCase) && OmzetKaart != null) {
        return(OmzetKaart[entityName.Substring(11)]);
        }
      if (entityName.StartsWith("aantal.", StringComparison.OrdinalIgnoreCase) && Aantal != null) {
        return(Aantal[entityName.Substring(7)]);
        }
      if (entityName.StartsWith("prijs.", StringComparison.OrdinalIgnoreCase) && Prijs != null) {
        return(Prijs[entityName.Substring(6)]);
        }
      // Not hidden by the earlier prijs. test, because prijsper.x has p, not a dot, right after
      // prijs.
      if (entityName.StartsWith("prijsper.", StringComparison.OrdinalIgnoreCase) && PrijsPer != null) {
        return(PrijsPer[entityName.Substring(9)]);
        }
      if (entityName.StartsWith("btwpercentage.", StringComparison.OrdinalIgnoreCase) && BTWPercentage != null) {
        return(BTWPercentage[entityName.Substring(14)]);
        }
      if (entityName.StartsWith("kortingspercentage.", StringComparison.OrdinalIgnoreCase) && KortingPercentage != null) {
        return(KortingPercentage[entityName.Substring(19)]);
        }
      if (entityName.StartsWith("kortingsbedrag.", StringComparison.OrdinalIgnoreCase) && KortingBedrag != null) {
        return(KortingBedrag[entityName.Substring(15)]);
        }
      if (entityName.StartsWith("regeltotaal.", StringComparison.OrdinalIgnoreCase) && RegelTotaal != null) {
        return(RegelTotaal[entityName.Substring(12)]);
        }
      if (entityName.StartsWith("btwtotaal.", StringComparison.OrdinalIgnoreCase) && BTWTotaal != null) {
        return(BTWTotaal[entityName.Substring(10)]);
        }
      // Exact lower-case names return the member itself, with value types boxed; any other name,
      // including a differently cased one, goes to BaseEntity.
      switch (entityName) {
        case "factuurid": return(FactuurID);
        case "rank": return(Rank);
        case "type": return(Type);
        case "artikelnummer": return(ArtikelNummer);
        case "artikel": return(this.Artikel);
        case "omzetkaartnr": return(OmzetKaartNr);
        case "omzetkaart": return(OmzetKaart);
        case "omschrijving": return(Omschrijving);
        case "aantal": return(Aantal);
        case "prijs": return(Prijs);
        case "prijsper": return(PrijsPer);
        case "prijsincbtw": return(PrijsIncBTW);
        case "btwcode": return(BTWCode);
        case "btwpercentage": return(BTWPercentage);
        case "kortingspercentage": return(KortingPercentage);
        case "kortingsbedrag": return(KortingBedrag);
        case "regeltotaal": return(RegelTotaal);
        case "btwtotaal": return(BTWTotaal);
        case "extra": return(Extra);
        case "linenr": return(LineNr);
        default: return(base[entityName]);
        }
      }
    }
  /// <summary>
  /// Maps an exact lower-case tag to its clause key. artikel, omzetkaart, linenr and any unknown or
  /// differently cased tag give Always. It is virtual so a subclass can add tags.
  /// </summary>
  public virtual CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag) {
    switch (tag) { 
      case "factuurid": return(CommonTypes.Clauses.ClauseEntity.FactuurID);
      case "rank": return(CommonTypes.Clauses.ClauseEntity.Rank);
      case "type": return(CommonTypes.Clauses.ClauseEntity.Type);
      case "artikelnummer": return(CommonTypes.Clauses.ClauseEntity.ArtikelNummer);
      case "omzetkaartnr": return(CommonTypes.Clauses.ClauseEntity.OmzetKaartNr);
      case "omschrijving": return(CommonTypes.Clauses.ClauseEntity.Omschrijving);
      case "aantal": return(CommonTypes.Clauses.ClauseEntity.Aantal);
      case "prijs": return(CommonTypes.Clauses.ClauseEntity.Prijs);
      case "prijsper": return(CommonTypes.Clauses.ClauseEntity.PrijsPer);
      case "prijsincbtw": return(CommonTypes.Clauses.ClauseEntity.PrijsIncBTW);
      case "btwcode": return(CommonTypes.Clauses.ClauseEntity.BTWCode);
      case "btwpercentage": return(CommonTypes.Clauses.ClauseEntity.BTWPercentage);
      case "kortingspercentage": return(CommonTypes.Clauses.ClauseEntity.KortingPercentage);
      case "kortingsbedrag": return(CommonTypes.Clauses.ClauseEntity.KortingBedrag);
      case "regeltotaal": return(CommonTypes.Clauses.ClauseEntity.RegelTotaal);
      case "btwtotaal": return(CommonTypes.Clauses.ClauseEntity.BTWTotaal);
      case "extra": return(CommonTypes.Clauses.ClauseEntity.Extra);
      default: return(CommonTypes.Clauses.ClauseEntity.Always);
      }
    }
  /// <summary>
  /// Reverse of GetClauseEntity for the same keys; any other key, Always included, goes to the base
  /// indexer.
  /// </summary>
  public override object this[CommonTypes.Clauses.ClauseEntity key] {
    get {
      switch (key) { 
        case CommonTypes.Clauses.ClauseEntity.FactuurID: return(FactuurID);
        case CommonTypes.Clauses.ClauseEntity.Rank: return(Rank);
        case CommonTypes.Clauses.ClauseEntity.Type: return(Type);
        case CommonTypes.Clauses.ClauseEntity.ArtikelNummer: return(ArtikelNummer);
        case CommonTypes.Clauses.ClauseEntity.OmzetKaartNr: return(OmzetKaartNr);
        case CommonTypes.Clauses.ClauseEntity.Omschrijving: return(Omschrijving);
        case CommonTypes.Clauses.ClauseEntity.Aantal: return(Aantal);
        case CommonTypes.Clauses.ClauseEntity.Prijs: return(Prijs);
        case CommonTypes.Clauses.ClauseEntity.PrijsPer: return(PrijsPer);
        case CommonTypes.Clauses.ClauseEntity.PrijsIncBTW: return(PrijsIncBTW);
        case CommonTypes.Clauses.ClauseEntity.BTWCode: return(BTWCode);
        case CommonTypes.Clauses.ClauseEntity.BTWPercentage: return(BTWPercentage);
        case CommonTypes.Clauses.ClauseEntity.KortingPercentage: return(KortingPercentage);
        case CommonTypes.Clauses.ClauseEntity.KortingBedrag: return(KortingBedrag);
        case CommonTypes.Clauses.ClauseEntity.RegelTotaal: return(RegelTotaal);
        case CommonTypes.Clauses.ClauseEntity.BTWTotaal: return(BTWTotaal);
        case CommonTypes.Clauses.ClauseEntity.Extra: return(Extra);
        default: return(base[key]);
        }
      }
    }
  }
}
