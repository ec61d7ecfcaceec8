/*
 * Moves a Boekjaar entity's fields between a key/value dictionary, XML nodes or text, and lookups
 * by name or clause key. Loaders change fields in place. FieldsToXml writes the fields under fixed
 * element names that FromXml reads back, and Clone round-trips through that XML text. Ints and
 * bools are always written, while Description, StartDatum and EindDatum appear only when non-null.
 * Modified and Created can be read through the string indexer, but no load or save method in this
 * class touches them.
 */
namespace CommonTypes.Entities
{
  using System;
  using System.Text;
  using System.Xml;

  using MelriNor.Data;
  using MelriNor.Xml;

  using CommonTypes.Clauses;
  using System.Globalization;

  [Serializable()]
  public abstract class BoekjaarBase : BaseEntity
  {
    /// <summary>
    /// Only keys present change a field. A null value resets ints to 0, bools to false, and strings
    /// and dates to null. The casts unbox exactly, so a boxed long under "jaar" or the string
    /// "true" under "actief" throws InvalidCastException.
    /// </summary>
    public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
    {
      base.FromKeyValueCollection(data);

      if (data.ContainsKey("jaar"))
      {
        object o = data["jaar"];
        if (o != null)
        {
          Jaar = (int)o;
        }
        else
        {
          Jaar = 0;
        }
      }
      
      if (data.ContainsKey("description"))
      {
        object o = data["description"];
        if (o != null)
        {
          Description = (string)o;
        }
        else
        {
          Description = null;
        }
      }
      
      if (data.ContainsKey("actief"))
      {
        object o = data["actief"];
        if (o != null)
        {
          Actief = (bool)o;
        }
        else
        {
          Actief = false;
        }
      }
      
      if (data.ContainsKey("deleted"))
      {
        object o = data["deleted"];
        if (o != null)
        {
          Deleted = (int)o;
        }
        else
        {
          Deleted = 0;
        }
      }
      
      if (data.ContainsKey("startdatum"))
      {
        object o = data["startdatum"];
        if (o != null)
        {
          // The value must already be a Date, because a cast from object performs no conversion
          // from DateTime or from strings.
          StartDatum = (Date)o;
        }
        else
        {
          StartDatum = null;
        }
      }
      
      if (data.ContainsKey("einddatum"))
      {
        object o = data["einddatum"];
        if (o != null)
        {
          EindDatum = (Date)o;
        }
        else
        {
          EindDatum = null;
        }
      }
      
      if (data.ContainsKey("factuurnummer"))
      {
        object o = data["factuurnummer"];
        if (o != null)
        {
          FactuurNummer = (int)o;
        }
        else
        {
          FactuurNummer = 0;
        }
      }
      
      if (data.ContainsKey("bonnummer"))
      {
        object o = data["bonnummer"];
        if (o != null)
        {
          BonNummer = (int)o;
        }
        else
        {
          BonNummer = 0;
        }
      }
      
      if (data.ContainsKey("ordernummer"))
      {
        object o = data["ordernummer"];
        if (o != null)
        {
          OrderNummer = (int)o;
        }
        else
        {
          OrderNummer = 0;
        }
      }
      
      if (data.ContainsKey("lock"))
      {
        object o = data["lock"];
        if (o != null)
        {
          Lock = (bool)o;
        }
        else
        {
          Lock = false;
        }
      }
    }
    
    public override string ToXml()
    {
      return this.ToXml("boekjaar");
    }

    /// <summary>
    /// In node mode the children are appended to root and root.InnerXml is returned. With root
    /// null, the fields are concatenated as tagged text. In node mode bools are written literally:
    /// Actief true and Lock false yield actief with text true and lock with text false.
    /// </summary>
    protected override string FieldsToXml(MelriNor.Xml.Node root)
    {
      if (root != null)
      {
        base.FieldsToXml(root);
        root.AppendChild("jaar", Jaar.ToString(System.Globalization.CultureInfo.InvariantCulture));
        if (this.Description != null) root.AppendChild("description", this.Description);
        root.AppendChild("actief", this.Actief?"true":"false");
        root.AppendChild("deleted", Deleted.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // A null date emits no element, and FromXml treats a missing element as leaving the date
        // unchanged.
        if (this.StartDatum != null)
        {
          root.AppendChild("startdatum", MelriNor.Xml.Utils.DateTimeToXmlDate(this.StartDatum.Value));
        }
        if (this.EindDatum != null)
        {
          root.AppendChild("einddatum", MelriNor.Xml.Utils.DateTimeToXmlDate(this.EindDatum.Value));
        }
        root.AppendChild("factuurnummer", FactuurNummer.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.AppendChild("bonnummer", BonNummer.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.AppendChild("ordernummer", OrderNummer.ToString(System.Globalization.CultureInfo.InvariantCulture));
        root.AppendChild("lock", this.Lock?"true":"false");
        return root.InnerXml;
      }
      else
      {
        StringBuilder sb = new StringBuilder();
        sb.Append((string) base.FieldsToXml(root));
        sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("jaar", Jaar));
        if (this.Description != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("description", this.Description));
        // In text mode TaggedXmlValue receives the bool itself, not the literal strings used in
        // node mode.
        sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("actief", this.Actief));
        sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("deleted", Deleted));
        if (this.StartDatum != null)
        {
          sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("startdatum", MelriNor.Xml.Utils.DateTimeToXmlDate(this.StartDatum.Value)));
        }
        if (this.EindDatum != null)
        {
          sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("einddatum", MelriNor.Xml.Utils.DateTimeToXmlDate(this.EindDatum.Value)));
        }
        sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("factuurnummer", FactuurNummer));
        sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("bonnummer", BonNummer));
        sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("ordernummer", OrderNummer));
        sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("lock", this.Lock));
        return sb.ToString();
      }
    }

    /// <summary>
    /// A null node is ignored. Ints, bools and Description are read with the current value passed
    /// as the fallback argument.
    /// </summary>
    public override void FromXml(MelriNor.Xml.Node n)
    {
      if (n != null)
      {
        base.FromXml(n);
        this.Jaar = n.GetInt("jaar", this.Jaar);
        this.Description = n.GetText("description", this.Description);
        this.Actief = n.GetBool("actief", this.Actief);
        this.Deleted = n.GetInt("deleted", this.Deleted);
        // A date is only replaced when its element exists; the element's text is converted with
        // FromXmlDate and wrapped in a new Date. As a result, no XML input can set a date back to
        // null.
        if (n.SelectSingleNode("startdatum") != null)
        {
          this.StartDatum = new Date(MelriNor.Conversions.FromXmlDate(n.GetText("startdatum")));
        }
        if (n.SelectSingleNode("einddatum") != null)
        {
          this.EindDatum = new Date(MelriNor.Conversions.FromXmlDate(n.GetText("einddatum")));
        }
        this.FactuurNummer = n.GetInt("factuurnummer", this.FactuurNummer);
        this.BonNummer = n.GetInt("bonnummer", this.BonNummer);
        this.OrderNummer = n.GetInt("ordernummer", this.OrderNummer);
        this.Lock = n.GetBool("lock", this.Lock);
      }
    }

    /// <summary>
    /// Copies by serialising to text and reading the text into a new Boekjaar. Modified and Created
    /// are not written by this class's FieldsToXml, so the copy does not get them from this class.
    /// </summary>
    public Boekjaar Clone()
    {
      MelriNor.Xml.Document xdoc = new MelriNor.Xml.Document(this.ToXml());
      Boekjaar c = new Boekjaar();
      c.FromXml(xdoc.Root);
      return c;
    }

    /// <summary>
    /// The property names match the dictionary keys, element names and indexer cases used in this
    /// class. Modified and Created have no property entry.
    /// </summary>
    public static string TableDef
    {
      get
      {
        return 
@"<cte name=""boekjaar"" classname=""Boekjaar"" tablename=""boekjaar"" systemstring=""ID"" timestamp=""true"" dlpointer=""Administratie"">
    <properties>
      <property name=""jaar"" classname=""Jaar"" type=""int"" intable=""true"" summary=""Jaar code"" />
      <property name=""description"" classname=""Description"" type=""string"" intable=""true"" summary=""Boekjaar beschrijving"" />
      <property name=""actief"" classname=""Actief"" type=""bool"" intable=""true"" summary=""Activatie status"" />
      <property name=""deleted"" classname=""Deleted"" type=""int"" intable=""true"" summary=""Delete status"" />
      <property name=""startdatum"" classname=""StartDatum"" type=""Date"" intable=""true"" summary=""Start datum boekjaar"" />
      <property name=""einddatum"" classname=""EindDatum"" type=""Date"" intable=""true"" summary=""Eind datum boekjaar"" />
      <property name=""factuurnummer"" classname=""FactuurNummer"" type=""int"" intable=""true"" summary=""Laaste gebruikte factuurnummer"" />
      <property name=""bonnummer"" classname=""BonNummer"" type=""int"" intable=""true"" summary=""Laaste gebruikte contantbon nummer"" />
      <property name=""ordernummer"" classname=""OrderNummer"" type=""int"" intable=""true"" summary=""Laaste gebruikte ordernummer"" />
      <property name=""lock"" classname=""Lock"" type=""bool"" intable=""true"" summary=""Geblokkeerd voor schrijven"" />
    </properties>
  </cte>
";
      }
    }



    /// <summary>
    /// Description and both dates start as null, so a fresh entity writes no description,
    /// startdatum or einddatum element.
    /// </summary>
    public int Jaar = 0;
    public string Description = null;
    public bool Actief = false;
    public int Deleted = 0;
    public Date StartDatum = null;
    public Date EindDatum = null;
    public int FactuurNummer = 0;
    public int BonNummer = 0;
    public int OrderNummer = 0;
    public bool Lock = false;
    /// <summary>
    /// Both default to DateTime.MinValue, and no method in this class assigns them.
    /// </summary>
    public DateTime Modified = DateTime.MinValue;
    public DateTime Created = DateTime.MinValue;

    protected BoekjaarBase() : base()
    {
    }

    protected BoekjaarBase(int id)
    : base(id)
    {
    }

    /// <summary>
    /// A name starting with "startdatum." or "einddatum.", in any case, is forwarded to that Date's
    /// indexer with the prefix cut off. For example, "startdatum.x" passes "x", since 11 is the
    /// length of "startdatum." and 10 the length of "einddatum.". If that date is null, the name
    /// falls to the switch, matches nothing and reaches the base indexer. The switch is
    /// case-sensitive, so "Jaar" also goes to the base.
    /// </summary>
    public override object this[string entityName]
    {
      get
      {
        if (entityName.StartsWith("startdatum.", StringComparison.OrdinalIgnoreCase) && this.StartDatum != null)
        {
          return StartDatum[entityName.Substring(11)];
        }
        if (entityName.StartsWith("einddatum.", StringComparison.OrdinalIgnoreCase) && this.EindDatum != null)
        {
          return EindDatum[entityName.Substring(10)];
        }
        switch (entityName)
        {
          case "jaar": return this.Jaar;
          case "description": return this.Description;
          case "actief": return this.Actief;
          case "deleted": return this.Deleted;
          case "startdatum": return this.StartDatum;
          case "einddatum": return this.EindDatum;
          case "factuurnummer": return this.FactuurNummer;
          case "bonnummer": return this.BonNummer;
          case "ordernummer": return this.OrderNummer;
          case "lock": return this.Lock;
          case "modified": return this.Modified;
          case "created": return this.Created;
          default:
            return base[entityName];
        }
      }
    }

    /// <summary>
    /// Unknown tags yield ClauseEntity.Always without asking the base. modified and created have no
    /// mapping here.
    /// </summary>
    public virtual CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag)
    {
      switch (tag)
      {
        case("jaar"):
          return CommonTypes.Clauses.ClauseEntity.Jaar;
        case("description"):
          return CommonTypes.Clauses.ClauseEntity.Description;
        case("actief"):
          return CommonTypes.Clauses.ClauseEntity.Actief;
        case("deleted"):
          return CommonTypes.Clauses.ClauseEntity.Deleted;
        case("startdatum"):
          return CommonTypes.Clauses.ClauseEntity.StartDatum;
        case("einddatum"):
          return CommonTypes.Clauses.ClauseEntity.EindDatum;
        case("factuurnummer"):
          return CommonTypes.Clauses.ClauseEntity.FactuurNummer;
        case("bonnummer"):
          return CommonTypes.Clauses.ClauseEntity.BonNummer;
        case("ordernummer"):
          return CommonTypes.Clauses.ClauseEntity.OrderNummer;
        case("lock"):
          return CommonTypes.Clauses.ClauseEntity.Lock;
        default:
          break;
      }
      return CommonTypes.Clauses.ClauseEntity.Always;
    }

    /// <summary>
    /// Covers the same ten fields as GetClauseEntity, and every other key goes to the base indexer.
    /// </summary>
    public override object this[CommonTypes.Clauses.ClauseEntity key]
    {
      get
      {
        switch (key)
        {
          case CommonTypes.Clauses.ClauseEntity.Jaar: return this.Jaar;
          case CommonTypes.Clauses.ClauseEntity.Description: return this.Description;
          case CommonTypes.Clauses.ClauseEntity.Actief: return this.Actief;
          case CommonTypes.Clauses.ClauseEntity.Deleted: return this.Deleted;
          case CommonTypes.Clauses.ClauseEntity.StartDatum: return this.StartDatum;
          case CommonTypes.Clauses.ClauseEntity.EindDatum: return this.EindDatum;
          case CommonTypes.Clauses.ClauseEntity.FactuurNummer: return this.FactuurNummer;
          case CommonTypes.Clauses.ClauseEntity.BonNummer: return this.BonNummer;
          case CommonTypes.Clauses.ClauseEntity.OrderNummer: return this.OrderNummer;
          case CommonTypes.Clauses.ClauseEntity.Lock: return this.Lock;
          default:
            return base[key];
        }
      }
    }
  }
}
