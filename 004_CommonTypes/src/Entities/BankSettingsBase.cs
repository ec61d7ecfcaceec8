/*
 * Moves a bank-settings entity's fields between a key/value dictionary, XML and lookups by name or
 * clause key. FromKeyValueCollection and FromXml change fields in place. FieldsToXml writes the
 * fields under the same element names that FromXml reads back, either as nodes appended to a
 * caller's tree or as standalone text. Clone depends on that round trip: it serialises to text and
 * parses the result into a fresh BankSettings. Rek and Last hold whole XML documents, which travel
 * as embedded elements rather than as text values.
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
  public abstract class BankSettingsBase : BaseEntity
  {
    /// <summary>
    /// Only keys present in data change a field, so an absent key leaves the field as it was. A key
    /// mapped to null resets strings and documents to null and Volgnr to 0. The casts unbox or
    /// convert references exactly, so a boxed long under "volgnr" throws InvalidCastException.
    /// </summary>
    public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
    {
      base.FromKeyValueCollection(data);

      if (data.ContainsKey("name"))
      {
        object o = data["name"];
        if (o != null)
        {
          Name = (string)o;
        }
        else
        {
          Name = null;
        }
      }
      
      if (data.ContainsKey("filetype"))
      {
        object o = data["filetype"];
        if (o != null)
        {
          FileType = (string)o;
        }
        else
        {
          FileType = null;
        }
      }
      
      if (data.ContainsKey("rek"))
      {
        object o = data["rek"];
        if (o != null)
        {
          // The value must already be an MelriNor.Xml.Document; any other type throws
          // InvalidCastException.
          Rek = (MelriNor.Xml.Document)o;
        }
        else
        {
          Rek = null;
        }
      }
      
      if (data.ContainsKey("last"))
      {
        object o = data["last"];
        if (o != null)
        {
          Last = (MelriNor.Xml.Document)o;
        }
        else
        {
          Last = null;
        }
      }
      
      if (data.ContainsKey("filename"))
      {
        object o = data["filename"];
        if (o != null)
        {
          FileName = (string)o;
        }
        else
        {
          FileName = null;
        }
      }
      
      if (data.ContainsKey("volgnr"))
      {
        object o = data["volgnr"];
        if (o != null)
        {
          Volgnr = (int)o;
        }
        else
        {
          Volgnr = 0;
        }
      }
    }
    
    public override string ToXml()
    {
      return this.ToXml("banksettings");
    }

    /// <summary>
    /// In node mode the fields are appended as children of root and root.InnerXml is returned, so
    /// anything already under root is part of the result. With root null, the same fields are
    /// concatenated as tagged text. Null strings and documents produce no element, but volgnr is
    /// written even when it is 0.
    /// </summary>
    protected override string FieldsToXml(MelriNor.Xml.Node root)
    {
      if (root != null)
      {
        base.FieldsToXml(root);
        if (this.Name != null) root.AppendChild("name", this.Name);
        if (this.FileType != null) root.AppendChild("filetype", this.FileType);
        if (this.Rek != null)
        {
          // ImportNode deep-copies the document's root element into root's owner document. The
          // element keeps its own name, so FromXml only finds it again if that root is named rek,
          // as the default "<rek />" is.
          root.AppendChild(root.OwnerDocument.ImportNode(this.Rek.Root, true));
        }
        if (this.Last != null)
        {
          root.AppendChild(root.OwnerDocument.ImportNode(this.Last.Root, true));
        }
        if (this.FileName != null) root.AppendChild("filename", this.FileName);
        // InvariantCulture keeps the number's text independent of the current culture.
        root.AppendChild("volgnr", Volgnr.ToString(System.Globalization.CultureInfo.InvariantCulture));
        return root.InnerXml;
      }
      else
      {
        StringBuilder sb = new StringBuilder();
        sb.Append((string) base.FieldsToXml(root));
        if (this.Name != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("name", this.Name));
        if (this.FileType != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("filetype", this.FileType));
        if (this.Rek != null)
        {
          sb.Append(this.Rek.OuterXml);
        }
        if (this.Last != null)
        {
          sb.Append(this.Last.OuterXml);
        }
        if (this.FileName != null) sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("filename", this.FileName));
        sb.Append(MelriNor.Xml.Utils.TaggedXmlValue("volgnr", Volgnr));
        return sb.ToString();
      }
    }

    /// <summary>
    /// A null node is ignored. A missing rek or last element leaves that document unchanged, and
    /// the string and int reads are given the current value as their fallback argument.
    /// </summary>
    public override void FromXml(MelriNor.Xml.Node n)
    {
      if (n != null)
      {
        base.FromXml(n);
        this.Name = n.GetText("name", this.Name);
        this.FileType = n.GetText("filetype", this.FileType);
        MelriNor.Xml.Node node = n.SelectSingleNode("rek");
        if (node != null)
        {
          // Parsing OuterXml into a new Document gives Rek its own copy, separate from the tree
          // that n belongs to.
          this.Rek = new MelriNor.Xml.Document(node.OuterXml);
        }
        node = n.SelectSingleNode("last");
        if (node != null)
        {
          this.Last = new MelriNor.Xml.Document(node.OuterXml);
        }
        this.FileName = n.GetText("filename", this.FileName);
        this.Volgnr = n.GetInt("volgnr", this.Volgnr);
      }
    }

    /// <summary>
    /// Only what ToXml emits reaches the copy, because the copy is made by parsing that text into a
    /// new BankSettings.
    /// </summary>
    public BankSettings Clone()
    {
      MelriNor.Xml.Document xdoc = new MelriNor.Xml.Document(this.ToXml());
      BankSettings c = new BankSettings();
      c.FromXml(xdoc.Root);
      return c;
    }

    /// <summary>
    /// The name attribute of each property matches the key used in FromKeyValueCollection, the XML
    /// element name and the string indexer case. Renaming a field means changing all four.
    /// </summary>
    public static string TableDef
    {
      get
      {
        return 
@"<cte name=""banksettings"" classname=""BankSettings"" systemstring=""ID"" directdelete=""true"">
    <properties>
      <property name=""name"" type=""string"" classname=""Name"" intable=""true"" summary=""Settings name"" init=""true"" />
      <property name=""filetype"" type=""string"" classname=""FileType"" intable=""true"" summary=""File type"" init=""true"" />
      <property name=""rek"" type=""Document"" classname=""Rek"" intable=""true"" summary=""Rek data (alle rek - nummer links)"" init=""true"" />
      <property name=""last"" type=""Document"" classname=""Last"" intable=""true"" summary=""Laatste record info"" init=""true"" />
      <property name=""filename"" type=""string"" classname=""FileName"" intable=""true"" summary=""Laatste bestand naam"" init=""true"" />
      <property name=""volgnr"" classname=""Volgnr"" type=""int"" intable=""true"" summary=""Item volgnummer"" />
    </properties>
  </cte>
";
      }
    }

    /// <summary>
    /// These defaults hold until a load runs. A null from FromKeyValueCollection replaces the ""
    /// defaults with null rather than keeping them.
    /// </summary>
    public int Volgnr = 0;
    public string Name = "";
    public string FileType = "";
    /// <summary>
    /// Each instance starts with its own empty rek and last documents, so even a fresh entity emits
    /// both elements.
    /// </summary>
    public MelriNor.Xml.Document Rek = new MelriNor.Xml.Document("<rek />");
    public MelriNor.Xml.Document Last = new MelriNor.Xml.Document("<last />");
    public string FileName = "";

    protected BankSettingsBase() : base()
    {
    }

    protected BankSettingsBase(int id)
    : base(id)
    {
    }

    /// <summary>
    /// Lookup is by exact, case-sensitive name. Unlisted names go to the base indexer, and Volgnr
    /// comes back boxed as an int.
    /// </summary>
    public override object this[string entityName]
    {
      get
      {
        switch (entityName)
        {
          case "name": return this.Name;
          case "filetype": return this.FileType;
          case "rek": return this.Rek;
          case "last": return this.Last;
          case "filename": return this.FileName;
          case "volgnr": return this.Volgnr;
          default:
            return base[entityName];
        }
      }
    }

    /// <summary>
    /// Unlike the indexers, this does not consult the base: any tag not listed here yields
    /// ClauseEntity.Always.
    /// </summary>
    public virtual CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag)
    {
      switch (tag)
      {
        case("name"):
          return CommonTypes.Clauses.ClauseEntity.Name;
        case("filetype"):
          return CommonTypes.Clauses.ClauseEntity.FileType;
        case("rek"):
          return CommonTypes.Clauses.ClauseEntity.Rek;
        case("last"):
          return CommonTypes.Clauses.ClauseEntity.Last;
        case("filename"):
          return CommonTypes.Clauses.ClauseEntity.FileName;
        case("volgnr"):
          return CommonTypes.Clauses.ClauseEntity.Volgnr;
        default:
          break;
      }
      return CommonTypes.Clauses.ClauseEntity.Always;
    }

    /// <summary>
    /// Covers the same six fields as GetClauseEntity and hands every other key to the base indexer.
    /// </summary>
    public override object this[CommonTypes.Clauses.ClauseEntity key]
    {
      get
      {
        switch (key)
        {
          case CommonTypes.Clauses.ClauseEntity.Name: return this.Name;
          case CommonTypes.Clauses.ClauseEntity.FileType: return this.FileType;
          case CommonTypes.Clauses.ClauseEntity.Rek: return this.Rek;
          case CommonTypes.Clauses.ClauseEntity.Last: return this.Last;
          case CommonTypes.Clauses.ClauseEntity.FileName: return this.FileName;
          case CommonTypes.Clauses.ClauseEntity.Volgnr: return this.Volgnr;
          default:
            return base[key];
        }
      }
    }
  }
}
