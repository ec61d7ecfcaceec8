/*
 * Holds the connection details of one administration: display name, database type, database or
 * file name, server, credentials, delete flag and last full location. It moves them between a
 * key/value dictionary, XML, and lookup by tag or by ClauseEntity. Every path uses the same
 * lowercase tag per field, so FromKeyValueCollection, FieldsToXml, FromXml, the string indexer,
 * GetClauseEntity and TableDef must change together when a field is added or renamed. Clone relies
 * on that round trip. Each override calls the base first, so the inherited fields are handled as
 * well.
 */
using System;
using MelriNor.Xml;
using Keys = System.Windows.Forms.Keys;
using System.Text;
using System.Globalization;
using MelriNor;
using MelriNor.Data;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;

namespace CommonTypes.Entities
{
  [Serializable]
  public abstract class AdministratieInfoBase : BaseEntity
  {
    #region Properties
    public string Naam;
    public DatabaseType Type;
    public string DBNaam;
    public string DBServer;
    public string UserName;
    public string Password;
    public int Deleted;
    public string LastFQPath;
    #endregion

    protected AdministratieInfoBase() : base() { }

    protected AdministratieInfoBase(Int32 id) : base(id) { }

    public override void FromKeyValueCollection(CaseInsensitiveDictionary<object> data)
    {
      // Base fields are filled first. Each field below is set only when its key is present, so a
      // missing key leaves the current value as it was.
      base.FromKeyValueCollection(data);
      if (data.ContainsKey("naam"))
      {
        object value = data["naam"];
        if (value != null)
        {
          Naam = (string)value;
        }
        else
        {
          Naam = null;
        }
      }
      if (data.ContainsKey("type"))
      {
        object value = data["type"];
        if (value != null)
        {
          // This is an unboxing cast, so the value must already be boxed as DatabaseType; other
          // boxed types can throw InvalidCastException. A null maps to DatabaseType.Anders instead
          // of failing.
          Type = (DatabaseType)value;
        }
        else
        {
          Type = DatabaseType.Anders;
        }
      }
      if (data.ContainsKey("dbnaam"))
      {
        object value = data["dbnaam"];
        if (value != null)
        {
          DBNaam = (string)value;
        }
        else
        {
          DBNaam = null;
        }
      }
      if (data.ContainsKey("dbserver"))
      {
        object value = data["dbserver"];
        if (value != null)
        {
          DBServer = (string)value;
        }
        else
        {
          DBServer = null;
        }
      }
      if (data.ContainsKey("username"))
      {
        object value = data["username"];
        if (value != null)
        {
          UserName = (string)value;
        }
        else
        {
          UserName = null;
        }
      }
      if (data.ContainsKey("password"))
      {
        object value = data["password"];
        if (value != null)
        {
          Password = (string)value;
        }
        else
        {
          Password = null;
        }
      }
      if (data.ContainsKey("deleted"))
      {
        object value = data["deleted"];
        if (value != null)
        {
          // Unboxing to int means a boxed long or decimal here throws InvalidCastException, while
          // a null becomes 0.
          Deleted = (int)value;
        }
        else
        {
          Deleted = 0;
        }
      }
      if (data.ContainsKey("lastfqpath"))
      {
        object value = data["lastfqpath"];
        if (value != null)
        {
          LastFQPath = (string)value;
        }
        else
        {
          LastFQPath = null;
        }
      }
    }

    public override string ToXml()
    {
      return ToXml("administratieinfo");
    }

    /// <summary>
    /// There are two output modes. With a root node, the fields are appended as child elements and
    /// the root's inner XML is returned. With a null root, the same fields are joined as tagged
    /// strings. Null string fields are left out in both modes, but type and deleted are always
    /// written, so reading the XML back leaves an omitted field at the reader's prior value.
    /// </summary>
    protected override string FieldsToXml(Node root)
    {
      if (root != null)
      {
        base.FieldsToXml(root);
        if (Naam != null)
        {
          root.AppendChild("naam", Naam);
        }
        // The enum is written as its integer value in invariant culture, which FromXml reads back
        // with GetInt.
        root.AppendChild("type", ((int)Type).ToString(CultureInfo.InvariantCulture));
        if (DBNaam != null)
        {
          root.AppendChild("dbnaam", DBNaam);
        }
        if (DBServer != null)
        {
          root.AppendChild("dbserver", DBServer);
        }
        if (UserName != null)
        {
          root.AppendChild("username", UserName);
        }
        if (Password != null)
        {
          root.AppendChild("password", Password);
        }
        root.AppendChild("deleted", Deleted.ToString(CultureInfo.InvariantCulture));
        if (LastFQPath != null)
        {
          root.AppendChild("lastfqpath", LastFQPath);
        }
        return root.InnerXml;
      }
      // base.FieldsToXml is called with the same null root, so the base also takes its string
      // path.
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append(base.FieldsToXml(root));
      if (Naam != null)
      {
        sb.Append(Utils.TaggedXmlValue("naam", Naam));
      }
      sb.Append(Utils.TaggedXmlValue("type", (int)Type));
      if (DBNaam != null)
      {
        sb.Append(Utils.TaggedXmlValue("dbnaam", DBNaam));
      }
      if (DBServer != null)
      {
        sb.Append(Utils.TaggedXmlValue("dbserver", DBServer));
      }
      if (UserName != null)
      {
        sb.Append(Utils.TaggedXmlValue("username", UserName));
      }
      if (Password != null)
      {
        sb.Append(Utils.TaggedXmlValue("password", Password));
      }
      sb.Append(Utils.TaggedXmlValue("deleted", Deleted));
      if (LastFQPath != null)
      {
        sb.Append(Utils.TaggedXmlValue("lastfqpath", LastFQPath));
      }
      return sb.ToString();
    }

    public override void FromXml(Node n)
    {
      // A null node does nothing at all; the base fields are not read either.
      if (n != null)
      {
        base.FromXml(n);
        // Each read passes the current field value as its second argument, serving as the default
        // when the element is absent.
        this.Naam = n.GetText("naam", this.Naam);
        this.Type = (DatabaseType)n.GetInt("type", (int)this.Type);
        this.DBNaam = n.GetText("dbnaam", this.DBNaam);
        this.DBServer = n.GetText("dbserver", this.DBServer);
        this.UserName = n.GetText("username", this.UserName);
        this.Password = n.GetText("password", this.Password);
        this.Deleted = n.GetInt("deleted", this.Deleted);
        this.LastFQPath = n.GetText("lastfqpath", this.LastFQPath);
      }
    }
    
    public AdministratieInfo Clone()
    {
      // Deep copy through XML: only what ToXml writes and FromXml reads carries over. The result
      // is always an AdministratieInfo, even when called on another subclass.
      Document doc = new Document(this.ToXml());
      AdministratieInfo clone = new AdministratieInfo();
      clone.FromXml(doc.Root);
      return clone;
    }
    
    /// <summary>
    /// The cte name matches the element tag ToXml uses. Each property name matches a key handled
    /// above, and classname gives the field it maps to.
    /// </summary>
    public static string TableDef
    {
      get
      {
        return
      @"<cte name=""administratieinfo"" classname=""AdministratieInfo"" systemstring=""ID"" dlpointer=""Master"">
    <properties>
      <property name=""naam"" classname=""Naam"" type=""string"" intable=""true"" summary=""Administratie naam"" />
      <property name=""type"" classname=""Type"" type=""DatabaseType"" intable=""true"" summary=""Administratie database type"" />
      <property name=""dbnaam"" classname=""DBNaam"" type=""string"" intable=""true"" summary=""Database / bestand naam"" />
      <property name=""dbserver"" classname=""DBServer"" type=""string"" intable=""true"" summary=""Database server"" />
      <property name=""username"" classname=""UserName"" type=""string"" intable=""true"" summary=""Database username"" />
      <property name=""password"" classname=""Password"" type=""string"" intable=""true"" summary=""Database password"" />
      <property name=""deleted"" classname=""Deleted"" type=""int"" intable=""true"" summary=""Delete status"" />
      <property name=""lastfqpath"" classname=""LastFQPath"" type=""string"" intable=""true"" summary=""Laatst gebruikter volledige DB locatie"" />
    </properties>
  </cte>
";
      }
    }
    
    /// <summary>
    /// Returns the field for a lowercase tag. Matching is case-sensitive because a plain switch is
    /// used, and unknown tags go to the base indexer. Type comes back as the enum, not the integer
    /// used in XML.
    /// </summary>
    public override object this[string entityName]
    {
      get
      {
        switch (entityName)
        {
          case "naam":
            return Naam;
          case "type":
            return Type;
          case "dbnaam":
            return DBNaam;
          case "dbserver":
            return DBServer;
          case "username":
            return UserName;
          case "password":
            return Password;
          case "deleted":
            return Deleted;
          case "lastfqpath":
            return LastFQPath;
          default:
            return base[entityName];
}
      }
    }

    #region IClauseEntity Members

    /// <summary>
    /// Unknown tags get ClauseEntity.Always rather than an error, and this includes tags only the
    /// base class knows.
    /// </summary>
    public virtual ClauseEntity GetClauseEntity(string tag)
    {
      switch (tag)
      {
        case "naam":
          return ClauseEntity.Naam;
        case "type":
          return ClauseEntity.Type;
        case "dbnaam":
          return ClauseEntity.DBNaam;
        case "dbserver":
          return ClauseEntity.DBServer;
        case "username":
          return ClauseEntity.UserName;
        case "password":
          return ClauseEntity.Password;
        case "deleted":
          return ClauseEntity.Deleted;
        case "lastfqpath":
          return ClauseEntity.LastFQPath;
        default:
          return ClauseEntity.Always;
      }
    }

    /// <summary>
    /// This is the reverse of the GetClauseEntity mapping; keys not listed are passed to the base
    /// indexer.
    /// </summary>
    public override object this[ClauseEntity key]
    {
      get
      {
        switch (key)
        {
          case ClauseEntity.Naam:
            return Naam;
          case ClauseEntity.Type:
            return Type;
          case ClauseEntity.DBNaam:
            return DBNaam;
          case ClauseEntity.DBServer:
            return DBServer;
          case ClauseEntity.UserName:
            return UserName;
          case ClauseEntity.Password:
            return Password;
          case ClauseEntity.Deleted:
            return Deleted;
          case ClauseEntity.LastFQPath:
            return LastFQPath;
          default:
            return base[key];
        }
      }
    }

    #endregion
  }
}
