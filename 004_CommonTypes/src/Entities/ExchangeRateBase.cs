/*
 * Holds a conversion rate between a "from" and a "to" value with a delete status, and moves it
 * between a key/value dictionary, XML text and lookups by name or by clause key.
 * FromKeyValueCollection and FromXml each run the base version first and then change only the
 * fields whose key or element is present. FieldsToXml either appends children to a supplied node
 * or, with no node, builds tagged strings. Clone is a full round trip: ToXml, then FromXml into a
 * new ExchangeRate. TableDef lists the same four properties for the entity factory.
 */
namespace CommonTypes.Entities {
  using System;

  using MelriNor.Data;
  using MelriNor.Xml;
  using System.Text;

  [Serializable]
  public abstract class ExchangeRateBase : BaseEntity {
    #region Fields

    /// <summary>
    /// Both strings are left out of the XML output when null, so a null value and a missing element
    /// look the same to a reader.
    /// </summary>
    public string From;
    public string To;
    public Decimal Xchg;
    /// <summary>
    /// Unlike the strings, the delete status is always written to XML, so a 0 still shows up as an
    /// element.
    /// </summary>
    public int Deleted;
    #endregion

    #region Constructors
    protected ExchangeRateBase() {}
    protected ExchangeRateBase(int id) : base(id) {}

    #endregion

    #region Serialization

    /// <summary>
    /// A key that is present but holds null resets the field (null for strings, 0 for Deleted). An
    /// absent key leaves the field unchanged. Each cast is an exact unboxing, so a boxed long
    /// stored under "deleted" throws InvalidCastException instead of converting.
    /// </summary>
    public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data) {
      base.FromKeyValueCollection(data);

      if (data.ContainsKey("from")) {
        object val = data["from"];

        if (val != null) {
          From = (string) val;
        } else {
          From = null;
        }
      }

      if (data.ContainsKey("to")) {
        object val = data["to"];

        if (val != null) {
          To = (string) val;
        } else {
          To = null;
        }
      }

      if (data.ContainsKey("xchg")) {
        object val = data["xchg"];

        if (val != null) {
          Xchg = (Decimal) val;
        } else {
          Xchg = null;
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
    }

    #endregion

    #region XML SERIALIZATION

    public override string ToXml() {
      return ToXml("exchangerate");
    }

    /// <summary>
    /// The two paths must emit the same fields in the same order. With a root node, children are
    /// appended after whatever base.FieldsToXml added, and the node's whole InnerXml is returned.
    /// With a null root, the base string and the tagged values are concatenated.
    /// </summary>
    protected override string FieldsToXml(Node root) {
      if (root != null) {
        base.FieldsToXml(root);

        if (From != null) {
          root.AppendChild("from", From);
        }

        if (To != null) {
          root.AppendChild("to", To);
        }

        if (Xchg != null) {
          root.AppendChild("xchg", Xchg.Value.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(',', '.'));
        }

        // This is written with no null check, because an int always has a value.
        root.AppendChild("deleted", Deleted.ToString(System.Globalization.CultureInfo.InvariantCulture));

        return root.InnerXml;
      }
      else {
        StringBuilder retval = new StringBuilder();

        retval.Append(base.FieldsToXml(root));

        if (From != null) {
          retval.Append(Utils.TaggedXmlValue("from", From));
        }

        if (To != null) {
          retval.Append(Utils.TaggedXmlValue("to", To));
        }

        if (Xchg != null) {
          retval.Append(Utils.TaggedXmlValue("xchg", Xchg.Value));
        }

        retval.Append(Utils.TaggedXmlValue("deleted", Deleted));

        return retval.ToString();
      }
    }

    /// <summary>
    /// Each getter receives the current value as its default, so missing elements keep what the
    /// object already holds. A null node changes nothing, not even base fields.
    /// </summary>
    public override void FromXml(Node n) {
      if (n != null) {
        base.FromXml(n);

        From = n.GetText("from", From);
        To = n.GetText("to", To);

        if (n.SelectSingleNode("xchg") != null) {
          Xchg = new Decimal(n.GetDecimal("xchg"));
        }

        Deleted = n.GetInt("deleted", Deleted);
      }
    }

    /// <summary>
    /// The copy holds only what ToXml writes, so anything skipped in serialization keeps the
    /// defaults of a new ExchangeRate.
    /// </summary>
    public ExchangeRate Clone() {
      Document doc = new Document(ToXml());
      ExchangeRate retval = new ExchangeRate();

      retval.FromXml(doc.Root);

      return retval;
    }
    #endregion

    #region Factory Table def

    /// <summary>
    /// Maps each XML property name to its class member, its type and whether it is a table column.
    /// </summary>
    public static string TableDef {
      get {
        return @"<cte name=""exchangerate"" classname=""ExchangeRate"" systemstring=""ID"" tablename=""ExchangeRate"">
    <properties>
      <property name=""from"" type=""string"" classname=""From"" intable=""true"" summary=""Van"" />
      <property name=""to"" type=""string"" classname=""To"" intable=""true"" summary=""Naar"" />
      <property name=""xchg"" type=""Decimal"" classname=""Xchg"" intable=""true"" summary=""Conversie berekening"" />
      <property name=""deleted"" classname=""Deleted"" type=""int"" intable=""true"" summary=""Delete status"" />
    </properties>e
  </cte>
";
      }
    }
    #endregion

    #region This

    #region this[string]

    /// <summary>
    /// The prefix test ignores case, but the switch below matches exact lowercase names. A name
    /// such as "From" therefore falls through to the base indexer.
    /// </summary>
    public override object this[string entityName] {
      get {
        if (entityName.StartsWith("xchg.", StringComparison.OrdinalIgnoreCase) && Xchg != null) {
          return Xchg[entityName.Substring(5)];
        }

        switch (entityName) {
        case "from":
          return From;

        case "to":
          return To;

        case "xchg":
          return Xchg;
        case "deleted":
          return Deleted;
        default:
          return base[entityName];
        }
      }
    }
    #endregion

    #region this[ClauseEntity]

    /// <summary>
    /// Unknown tags, including differently cased ones, map to ClauseEntity.Always instead of
    /// failing.
    /// </summary>
    public virtual CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag) {
      switch (tag) {
      case "from":
        return CommonTypes.Clauses.ClauseEntity.From;
      case "to":
        return CommonTypes.Clauses.ClauseEntity.To;
      case "xchg":
        return CommonTypes.Clauses.ClauseEntity.Xchg;
      case "deleted":
        return CommonTypes.Clauses.ClauseEntity.Deleted;
      default:
        return CommonTypes.Clauses.ClauseEntity.Always;
      }
    }

    /// <summary>
    /// This is the reverse of GetClauseEntity for the four own fields. Every other key is handled
    /// by the base indexer.
    /// </summary>
    public override object this[CommonTypes.Clauses.ClauseEntity key] {
      get {
        switch (key) {
        case CommonTypes.Clauses.ClauseEntity.From:
          return From;

        case CommonTypes.Clauses.ClauseEntity.To:
          return To;

        case CommonTypes.Clauses.ClauseEntity.Xchg:
          return Xchg;

        case CommonTypes.Clauses.ClauseEntity.Deleted:
          return Deleted;

        default:
          return base[key];
        }
      }
    }
    #endregion

    #endregion
  }


}
