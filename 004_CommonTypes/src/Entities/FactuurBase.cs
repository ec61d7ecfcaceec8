/*
 * Holds a numbered record with a nested DebCred, a date, a lock flag, several integer status
 * fields, a Valuta and a FactuurRegelCollection of lines. Data comes in from a key/value
 * dictionary or an XML node and goes out through FieldsToXml, in each case after the base class
 * has handled its own part. Nested objects serialize themselves under their own tags. Valuta
 * appears in neither XML direction, and TableDef marks it skipxml to match. Clone relies on that
 * XML round trip, so only serialized fields reach the copy. Two indexers and GetClauseEntity give
 * name- or key-based read access to the fields.
 */
namespace CommonTypes.Entities {
  using System;

  using MelriNor;
  using MelriNor.Data;
  using MelriNor.Xml;
  using System.Text;

  [Serializable]
  public abstract class FactuurBase : BaseEntity {
    #region Constructors

    protected FactuurBase() {}

    protected FactuurBase(int id) : base(id) {}

    #endregion

    #region Fields

    public int Nummer;
    /// <summary>
    /// Debiteur and Regels start as empty instances, so a new object can be used without null
    /// checks. FromKeyValueCollection or a null dictionary entry can still set them to null.
    /// </summary>
    public DebCred Debiteur = new DebCred();

    public Date Datum;
    public bool Lock;
    public int Deleted;
    public int Doorgeboekt;
    public int Boekjaar;
    /// <summary>
    /// Valuta is assigned only in FromKeyValueCollection and is neither written nor read as XML, so
    /// Clone does not carry it over.
    /// </summary>
    public Valuta Valuta;
    public int Type;
    public FactuurRegelCollection Regels = new FactuurRegelCollection();
    public int ExtNummer;
    public string DebXml;
    public int SubType;
    /// <summary>
    /// These hide the base members with new. The string indexer returns these fields, while base
    /// code sees its own members. Nothing in this file assigns them.
    /// </summary>
    public new DateTime Modified;
    public new DateTime Created;
    #endregion

    #region Serialization

    /// <summary>
    /// Only keys that are present are applied, and a null value resets the field to null, 0 or
    /// false. Debiteur, Valuta and Regels take the dictionary's object reference itself, so later
    /// changes to that object show up here. A value of the wrong runtime type throws
    /// InvalidCastException.
    /// </summary>
    public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data) {
      base.FromKeyValueCollection(data);

      if (data.ContainsKey("nummer")) {
        object val = data["nummer"];

        if (val != null) {
          Nummer = (int) val;
        } else {
          Nummer = 0;
        }
      }

      if (data.ContainsKey("debiteur")) {
        object val = data["debiteur"];

        if (val != null) {
          Debiteur = (DebCred) val;
        } else {
          Debiteur = null;
        }
      }

      if (data.ContainsKey("datum")) {
        object val = data["datum"];

        if (val != null) {
          Datum = (Date) val;
        } else {
          Datum = null;
        }
      }

      if (data.ContainsKey("lock")) {
        object val = data["lock"];

        if (val != null) {
          Lock = (bool) val;
        } else {
          Lock = false;
        }
      }

      if (data.ContainsKey("deleted")) {
        object val = data["deleted"];

        if (val != null) {
          Deleted = (int) val;
        } else {
          Deleted = 0;
        }
      }

      if (data.ContainsKey("doorgeboekt")) {
        object val = data["doorgeboekt"];

        if (val != null) {
          Doorgeboekt = (int) val;
        } else {
          Doorgeboekt = 0;
        }
      }


      if (data.ContainsKey("boekjaar")) {
        object val = data["boekjaar"];

        if (val != null) {
          Boekjaar = (int) val;
        } else {
          Boekjaar = 0;
        }
      }
      if (data.ContainsKey("valuta")) {
        object val = data["valuta"];

        if (val != null) {
          Valuta = (Valuta) val;
        } else {
          Valuta = null;
        }
      }

      if (data.ContainsKey("type")) {
        object val = data["type"];

        if (val != null) {
          Type = (int) val;
        } else {
          Type = 0;
        }
      }

      if (data.ContainsKey("regels")) {
        object val = data["regels"];

        if (val != null) {
          Regels = (FactuurRegelCollection) val;
        } else {
          Regels = null;
        }
      }

      if (data.ContainsKey("extnummer")) {
        object val = data["extnummer"];

        if (val != null) {
          ExtNummer = (int) val;
        } else {
          ExtNummer = 0;
        }
      }

      if (data.ContainsKey("debxml")) {
        object val = data["debxml"];

        if (val != null) {
          DebXml = (string) val;
        } else {
          DebXml = null;
        }
      }

      if (data.ContainsKey("subtype")) {
        object val = data["subtype"];

        if (val != null) {
          SubType = (int) val;
        } else {
          SubType = 0;
        }
      }
    }
    #endregion

    #region XML SERIALIZATION

    public override string ToXml() {
      return ToXml("factuur");
    }

    /// <summary>
    ///   To Xml
    /// </summary>
    /// <param name="root"> Root node </param>
    /// <returns> The fields as XML </returns>
    protected override string FieldsToXml(Node root) {
      // Integer fields and lock are always written, even when zero. Debiteur, Datum, Regels and
      // DebXml are skipped when null. Nested objects append their own subtree under the tag they
      // are given.
      if (root != null) {
        base.FieldsToXml(root);

        root.AppendChild("nummer", Nummer.ToString(System.Globalization.CultureInfo.InvariantCulture));

        if (Debiteur != null) {
          Debiteur.ToXml("debiteur", root);
        }

        if (Datum != null) {
          root.AppendChild("datum", Utils.DateTimeToXmlDate(Datum.Value));
        }

        // This lowercase literal is the same under every culture.
        root.AppendChild("lock", Lock ? "true" : "false");
        root.AppendChild("deleted", Deleted.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.AppendChild("doorgeboekt", Doorgeboekt.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.AppendChild("boekjaar", Boekjaar.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.AppendChild("type", Type.ToString(System.Globalization.CultureInfo.InvariantCulture));

        if (Regels != null) {
          Regels.ToXml("regels", root);
        }

        root.AppendChild("extnummer", ExtNummer.ToString(System.Globalization.CultureInfo.InvariantCulture));

        if (DebXml != null) {
          root.AppendChild("debxml", DebXml);
        }

        root.AppendChild("subtype", SubType.ToString(System.Globalization.CultureInfo.InvariantCulture));

        return root.InnerXml;
      }
      else {
        // This string path mirrors the node path field for field. It passes the null root on to
        // Debiteur.ToXml and concatenates the results.
        StringBuilder retval = new StringBuilder();

        retval.Append(base.FieldsToXml(root));
        retval.Append(Utils.TaggedXmlValue("nummer", Nummer));

        if (Debiteur != null) {
          retval.Append(Debiteur.ToXml("debiteur", root));
        }

        if (Datum != null) {
          retval.Append(Utils.TaggedXmlValue("datum", Utils.DateTimeToXmlDate(Datum.Value)));
        }

        retval.Append(Utils.TaggedXmlValue("lock", Lock));
        retval.Append(Utils.TaggedXmlValue("deleted", Deleted));
        retval.Append(Utils.TaggedXmlValue("doorgeboekt", Doorgeboekt));
        retval.Append(Utils.TaggedXmlValue("boekjaar", Boekjaar));
        retval.Append(Utils.TaggedXmlValue("type", Type));

        if (Regels != null) {
          retval.Append(Regels.ToXml());
        }

        retval.Append(Utils.TaggedXmlValue("extnummer", ExtNummer));

        if (DebXml != null) {
          retval.Append(Utils.TaggedXmlValue("debxml", DebXml));
        }

        retval.Append(Utils.TaggedXmlValue("subtype", SubType));
        return retval.ToString();
      }
    }
    /// <summary>
    /// The base fields are read first. A nested element that is present replaces Debiteur or Regels
    /// with a fresh instance, discarding the old one. A missing element keeps the current object.
    /// Scalar getters fall back to the current value.
    /// </summary>
    public override void FromXml(Node n) {
      if (n != null) {
        base.FromXml(n);
        Nummer = n.GetInt("nummer", Nummer);

        Node current = n.SelectSingleNode("debiteur");

        if (current != null) {
          Debiteur = new DebCred();
          Debiteur.FromXml(current);
        }

        current = n.SelectSingleNode("datum");

        if (current != null) {
          // The text of the datum element found above is parsed from the XML date format and
          // wrapped in a new Date.
          Datum = new Date(Conversions.FromXmlDate(n.GetText("datum")));
        }

        Lock = n.GetBool("lock", Lock);
        Deleted = n.GetInt("deleted", Deleted);
        Doorgeboekt = n.GetInt("doorgeboekt", Doorgeboekt);
        Boekjaar = n.GetInt("boekjaar", Boekjaar);
        Type = n.GetInt("type", Type);

        current = n.SelectSingleNode("regels");
        if (current != null) {
          Regels = new FactuurRegelCollection();
          Regels.FromXml(current);
        }

        ExtNummer = n.GetInt("extnummer", ExtNummer);
        DebXml = n.GetText("debxml", DebXml);

        SubType = n.GetInt("subtype", SubType);
      }
    }

    /// <summary>
    /// The copy is built only from the XML, so Valuta and the hiding Modified/Created fields keep
    /// the defaults of a new Factuur. Nested objects are rebuilt rather than shared.
    /// </summary>
    public Factuur Clone() {
      Document doc = new Document(ToXml());
      Factuur retval = new Factuur();

      retval.FromXml(doc.Root);

      return retval;
    }
    #endregion

    #region Factory Table def

    /// <summary>
    /// debiteur, valuta and regels are marked intable false because they are objects rather than
    /// columns. valuta is also marked skipxml.
    /// </summary>
    public static string TableDef {
      get {
        return @"<cte name=""factuur"" classname=""Factuur"" tablename=""factuur"" systemstring=""ID"" timestamp=""true"" dlpointer=""Administratie"">
    <properties>
      <property name=""nummer"" classname=""Nummer"" type=""int"" intable=""true"" summary=""Factuurnummer"" />
      <property name=""debiteur"" classname=""Debiteur"" type=""DebCred"" intable=""false"" summary=""Debiteur"" init=""true"" />

      <property name=""datum"" classname=""Datum"" type=""Date"" intable=""true"" summary=""Factuur datum"" />
      <property name=""lock"" classname=""Lock"" type=""bool"" intable=""true"" summary=""Factuur locked"" />
      <property name=""deleted"" classname=""Deleted"" type=""int"" intable=""true"" summary=""Delete status"" />
      <property name=""doorgeboekt"" classname=""Doorgeboekt"" type=""int"" intable=""true"" summary=""Factuur boeking status"" />
      <property name=""boekjaar"" classname=""Boekjaar"" type=""int"" intable=""true"" summary=""Boekjaar"" />
      <property name=""valuta"" classname=""Valuta"" type=""Valuta"" intable=""false"" summary=""valuta"" skipxml=""true"" />
      <property name=""type"" classname=""Type"" type=""int"" intable=""true"" summary=""1=factuur,2=order,3=contantbon "" />
      <property name=""regels"" classname=""Regels"" type=""FactuurRegelCollection"" init=""true"" intable=""false"" summary=""Factuur regels"" />
      <property name=""extnummer"" classname=""ExtNummer"" type=""int"" intable=""true"" summary=""Verwijzing naar extern order/factuur nummer"" />
      <property name=""debxml"" classname=""DebXml"" type=""string"" intable=""true"" summary=""Debiteur Xml"" />
      <property name=""subtype"" classname=""SubType"" type=""int"" intable=""true"" summary=""Order status"" />
    </properties>
  </cte>
";
      }
    }
    #endregion

    #region This

    #region this[string]

    /// <summary>
    /// Prefixed names are forwarded to the nested object with the prefix removed. For example,
    /// "debiteur.x" drops 9 characters and asks Debiteur for "x", "datum." drops 6, and "valuta."
    /// and "regels." drop 7. The prefix is only used when that object is non-null; otherwise the
    /// full name falls through to the switch and then to base.
    /// </summary>
    public override object this[string entityName] {
      get {
        if (entityName.StartsWith("debiteur.", StringComparison.OrdinalIgnoreCase) && Debiteur != null) {
          return Debiteur[entityName.Substring(9)];
        }

        if (entityName.StartsWith("datum.", StringComparison.OrdinalIgnoreCase) && Datum != null) {
          return Datum[entityName.Substring(6)];
        }

        if (entityName.StartsWith("valuta.", StringComparison.OrdinalIgnoreCase) && Valuta != null) {
          return Valuta[entityName.Substring(7)];
        }

        if (entityName.StartsWith("regels.", StringComparison.OrdinalIgnoreCase) && Regels != null) {
          return Regels[entityName.Substring(7)];
        }

        switch (entityName) {
        case "nummer":
          return Nummer;
        case "debiteur":
          return Debiteur;
        case "datum":
          return Datum;
        case "lock":
          return Lock;
        case "deleted":
          return Deleted;
        case "doorgeboekt":
          return Doorgeboekt;
        case "boekjaar":
          return Boekjaar;
        case "valuta":
          return Valuta;
        case "type":
          return Type;
        case "regels":
          return Regels;
        case "extnummer":
          return ExtNummer;
        case "debxml":
          return DebXml;
        case "subtype":
          return SubType;
        // These return the hiding fields declared here, not the base members with the same name.
        case "modified":
          return Modified;
        case "created":
          return Created;
        default:
          return base[entityName];
        }
      }
    }
    #endregion

    #region this[ClauseEntity]

    /// <summary>
    /// debiteur, valuta, regels, modified and created have no clause key. Like unknown or
    /// differently cased tags, they map to Always.
    /// </summary>
    public virtual CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag) {
      switch (tag) {
      case "nummer":
        return CommonTypes.Clauses.ClauseEntity.Nummer;
      case "datum":
        return CommonTypes.Clauses.ClauseEntity.Datum;
      case "lock":
        return CommonTypes.Clauses.ClauseEntity.Lock;
      case "deleted":
        return CommonTypes.Clauses.ClauseEntity.Deleted;
      case "doorgeboekt":
        return CommonTypes.Clauses.ClauseEntity.Doorgeboekt;
      case "boekjaar":
        return CommonTypes.Clauses.ClauseEntity.Boekjaar;
      case "type":
        return CommonTypes.Clauses.ClauseEntity.Type;
      case "extnummer":
        return CommonTypes.Clauses.ClauseEntity.ExtNummer;
      case "debxml":
        return CommonTypes.Clauses.ClauseEntity.DebXml;
      case "subtype":
        return CommonTypes.Clauses.ClauseEntity.SubType;
      default:
        return CommonTypes.Clauses.ClauseEntity.Always;
      }
    }

    /// <summary>
    /// This covers the ten scalar fields that GetClauseEntity maps. All other keys go to the base
    /// indexer.
    /// </summary>
    public override object this[CommonTypes.Clauses.ClauseEntity key] {
      get {
        switch (key) {
        case CommonTypes.Clauses.ClauseEntity.Nummer:
          return Nummer;

        case CommonTypes.Clauses.ClauseEntity.Datum:
          return Datum;

        case CommonTypes.Clauses.ClauseEntity.Lock:
          return Lock;

        case CommonTypes.Clauses.ClauseEntity.Deleted:
          return Deleted;

        case CommonTypes.Clauses.ClauseEntity.Doorgeboekt:
          return Doorgeboekt;

        case CommonTypes.Clauses.ClauseEntity.Boekjaar:
          return Boekjaar;

        case CommonTypes.Clauses.ClauseEntity.Type:
          return Type;

        case CommonTypes.Clauses.ClauseEntity.ExtNummer:
          return ExtNummer;

        case CommonTypes.Clauses.ClauseEntity.DebXml:
          return DebXml;

        case CommonTypes.Clauses.ClauseEntity.SubType:
          return SubType;
        default:
          return base[key];
        }
      }
    }
    #endregion

    #endregion
  }
}
