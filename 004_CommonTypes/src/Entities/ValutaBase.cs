/*
 * Defines a currency entity with Code3, Code1, Description and Deleted and moves those fields
 * between key-value data, XML and two lookup indexers. FromKeyValueCollection and FromXml let the
 * base class load its fields first and then fill these. FieldsToXml likewise writes these fields
 * after the base ones. Clone produces a Valuta by writing this object to XML and parsing that text
 * back. Valuta is the concrete type, and it adds a constructor that sets only Code3.
 */
using System;
using System.Text;
using CommonTypes.Clauses;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
  [Serializable]
  public abstract class ValutaBase : BaseEntity
  {
    public string Code3;
    public string Code1;
    public string Description;
    public int Deleted;

    protected ValutaBase()
    { }

    protected ValutaBase(int id)
      : base(id)
    { }

    /// <summary>
    /// Only keys present in data are assigned, so an absent key keeps the current value, while a
    /// present null clears a string to null and Deleted to 0. Values are cast directly, so a
    /// non-string code or a Deleted value boxed as another numeric type, such as long, throws
    /// InvalidCastException.
    /// </summary>
    public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
    {
      base.FromKeyValueCollection(data);
      if (data.ContainsKey("code3"))
      {
        object val = data["code3"];
        if (val != null)
          Code3 = (string)val;
        else
          Code3 = null;
      }
      if (data.ContainsKey("code1"))
      {
        object val = data["code1"];
        if (val != null)
          Code1 = (string)val;
        else
          Code1 = null;
      }
      if (data.ContainsKey("description"))
      {
        object val = data["description"];
        if (val != null)
          Description = (string)val;
        else
          Description = null;
      }
      if (data.ContainsKey("deleted"))
      {
        object val = data["deleted"];
        if (val != null)
          Deleted = (int)val;
        else
          Deleted = 0;
      }

    }

    public override string ToXml()
    {
      return ToXml("valuta");
    }

    /// <summary>
    /// With a root node the fields are appended as children and the node's inner XML is returned;
    /// without one, the same tags are built as a string. Both paths leave out null strings but
    /// always write deleted.
    /// </summary>
    protected override string FieldsToXml(Node root)
    {
      if (root != null)
      {
        base.FieldsToXml(root);
        if (Code3 != null)
          root.AppendChild("code3", Code3);
        if (Code1 != null)
          root.AppendChild("code1", Code1);
        if (Description != null)
          root.AppendChild("description", Description);
        // Invariant culture keeps the number in the same format whatever the current locale is.
        root.AppendChild("deleted", Deleted.ToString(System.Globalization.CultureInfo.InvariantCulture));
        return root.InnerXml;
      }
      else
      {
        StringBuilder sb = new StringBuilder();
        sb.Append(base.FieldsToXml(root));
        if (Code3 != null)
          sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("code3", Code3));
        if (Code1 != null)
          sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("code1", Code1));
        if (Description != null)
          sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("description", Description));
        sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("deleted", Deleted));
        return sb.ToString();
      }
    }

    /// <summary>
    /// A null node leaves every field unchanged and skips the base load as well.
    /// </summary>
    public override void FromXml(Node n)
    {
      if (n != null)
      {
        base.FromXml(n);
        Code3 = n.GetText("code3", Code3);
        Code1 = n.GetText("code1", Code1);
        Description = n.GetText("description", Description);
        Deleted = n.GetInt("deleted", Deleted);
      }
    }

    /// <summary>
    /// Round-trips through ToXml, so only fields written to the XML carry over, and the result is a
    /// Valuta whatever subclass Clone is called on.
    /// </summary>
    public Valuta Clone()
    {
      MelriNor.Xml.Document d = new MelriNor.Xml.Document(ToXml());
      Valuta v = new Valuta();
      v.FromXml(d.Root);
      return v;
    }

    /// <summary>
    /// Describes the valuta table and its properties with type and table membership; the property
    /// names match the keys used by the indexers and the XML tags.
    /// </summary>
    public static string TableDef
    {
      get
      {
        return @"<cte name=""valuta"" classname=""Valuta"" systemstring=""Code3"" tablename=""Valuta"">
    <properties>
      <property name=""code3"" type=""string"" classname=""Code3"" intable=""true"" summary=""3 letter code"" />
      <property name=""code1"" type=""string"" classname=""Code1"" intable=""true"" summary=""Symbol"" />
      <property name=""description"" type=""string"" classname=""Description"" intable=""true"" summary=""Omschrijving"" />
      <property name=""deleted"" classname=""Deleted"" type=""int"" intable=""true"" summary=""Delete status"" />
    </properties>
  </cte>
";
      }
    }

    /// <summary>
    /// Keys are matched case-sensitively in lower case, and anything else goes to the base indexer.
    /// </summary>
    public override object this[string entityName]
    {
      get
      {
        switch (entityName)
        {
          case "code3": return Code3;
          case "code1": return Code1;
          case "description": return Description;
          case "deleted": return Deleted;
          default:
            return base[entityName];
        }
      }
    }

    /// <summary>
    /// Unknown tags map to ClauseEntity.Always instead of being passed to a base method.
    /// </summary>
    public virtual ClauseEntity GetClauseEntity(string tag)
    {
      switch (tag)
      {
        case "code3": return ClauseEntity.Code3;
        case "code1": return ClauseEntity.Code1;
        case "description": return ClauseEntity.Description;
        case "deleted": return ClauseEntity.Deleted;
        default:
          return ClauseEntity.Always;
      }
    }

    public override object this[ClauseEntity key]
    {
      get
      {
        switch (key)
        {
          case ClauseEntity.Code3: return Code3;
          case ClauseEntity.Code1: return Code1;
          case ClauseEntity.Description: return Description;
          case ClauseEntity.Deleted: return Deleted;
          default:
            return base[key];
        }
      }
    }
  }

  [Serializable]
  public class Valuta : ValutaBase
  {
    public Valuta()
    { }

    public Valuta(int id)
      : base(id)
    { }

    public Valuta(string code3)
    {
      Code3 = code3;
    }
  }
}
