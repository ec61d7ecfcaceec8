/*
 * Defines RapportCollection, a typed list of Rapport built on BaseEntityCollection, and
 * RapportBase, which holds a rapport's stored fields and its Children. The collection adds items
 * from ids, single rapporten or other collections, and writes them as "rapport" elements. It reads
 * them back from three XML shapes and can gather mutations, codes, or find a rapport by code.
 * RapportBase maps its fields between key-value data, XML, clause entities and named lookups,
 * calling the base version first. Its Clone round-trips through that XML into a new Rapport.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
  [System.Serializable]
  public class RapportCollection : BaseEntityCollection, IEnumerable<Rapport>
  {
    public RapportCollection()
    {}
    
    /// <summary>
    /// Each id becomes a new Rapport(id) added directly to the base list.
    /// </summary>
    public RapportCollection(IntCollection ids)
    {
      foreach (int id in ids)
      {
        base.Add(new Rapport(id));
      }
    }
    
    public RapportCollection(Rapport item) : this()
    {
      Add(item);
    }
    
    public new Rapport this[int index]
    {
      get
      {
        return (Rapport) base[index];
      }
      set
      {
        base[index] = value;
      }
    }
    
    void Add(params BaseEntity[] items)
    {
      base.Add(items);
    }
    
    /// <summary>
    /// A null array adds nothing, and null entries are skipped.
    /// </summary>
    public void Add(params Rapport[] items)
    {
      if (items != null)
      {
        foreach (var i in items)
        {
          if (i != null)
            base.Add(i);
        }
      }
    }
    
    void Add(BaseEntityCollection collection)
    {
      base.Add(collection);
    }
    
    /// <summary>
    /// Items are passed one at a time to Add(params Rapport[]), so null items in the source are
    /// dropped.
    /// </summary>
    public void Add(RapportCollection collection)
    {
      if (collection != null)
      {
        foreach (var i in collection)
        {
          Add(i);
        }
      }
    }
    
    public void Insert(int position, Rapport item)
    {
      g.Insert(position, item);
    }
    
    public new Rapport Find(int id)
    {
      return (Rapport) base.Find(id);
    }
    
    public int IndexOf(Rapport item)
    {
      return g.IndexOf(item);
    }
    
    public int IndexOf(Rapport item, int index)
    {
      return g.IndexOf(item, index);
    }
    
    public int IndexOf(Rapport item, int index, int count)
    {
      return g.IndexOf(item, index, count);
    }
    
    public override string ToXml()
    {
      return ToXml("rapports");
    }
    
    /// <summary>
    /// With a root, one element named by tag is appended and filled with one "rapport" element per
    /// item, and the root's whole OuterXml is returned. Without a root, the same markup is built as
    /// a string between "&lt;tag&gt;" and "&lt;/tag&gt;".
    /// </summary>
    public override string ToXml(string tag, Node root)
    {
      if (root != null)
      {
        Node rt = root.AppendChild(tag);
        foreach (BaseEntity i in this)
        {
          i.ToXml("rapport", rt);
        }
        return root.OuterXml;
      }
      else
      {
        StringBuilder str = new StringBuilder();
        str.Append("<" + tag + ">");
        foreach (BaseEntity i in this)
        {
          str.Append(i.ToXml("rapport"));
        }
        str.Append("</" + tag + ">");
        return str.ToString();
      }
    }
    
    /// <summary>
    /// The three readers differ only in the path searched: "rapports/rapport" from a document,
    /// "rapport" under a node, and "items/item" from a document. Each appends new Rapport items
    /// after the existing ones.
    /// </summary>
    public override void FromXml(Document d)
    {
      foreach (Node n in ((Node)d).SelectNodes("rapports/rapport"))
      {
        Rapport item = new Rapport();
        item.FromXml(n);
        base.Add(item);
      }
    }
    
    public void FromXml(Node d)
    {
      foreach (Node n in ((Node)d).SelectNodes("rapport"))
      {
        Rapport item = new Rapport();
        item.FromXml(n);
        base.Add(item);
      }
    }
    
    public override void FromXmlItem(Document d)
    {
      foreach (Node n in ((Node)d).SelectNodes("items/item"))
      {
        Rapport item = new Rapport();
        item.FromXml(n);
        base.Add(item);
      }
    }
    
    /// <summary>
    /// Each base item is cast to Rapport when Current is read, so a non-Rapport item throws
    /// InvalidCastException there.
    /// </summary>
    public new IEnumerator<Rapport> GetEnumerator()
    {
      return new RapportEnumerator(base.GetEnumerator());
    }
    
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    
    #region RapportEnumerator
    class RapportEnumerator : IEnumerator<Rapport>
    {
      private IEnumerator<BaseEntity> enumerator;
      
      public RapportEnumerator(IEnumerator<BaseEntity> enumerator)
      {
        this.enumerator = enumerator;
      }
      
      public Rapport Current
      {
        get
        {
          return (Rapport) enumerator.Current;
        }
      }
      
      public void Dispose()
      {
        enumerator.Dispose();
      }
      
      object System.Collections.IEnumerator.Current
      {
        get
        {
          return enumerator.Current;
        }
      }
      
      public bool MoveNext()
      {
        return enumerator.MoveNext();
      }
      
      public void Reset()
      {
        enumerator.Reset();
      }
    }
    #endregion
    
    public MutatieCollection Mutaties
    {
      get
      {
        // Mutations of every rapport are appended in list order into a new collection built on
        // each read.
        MutatieCollection c = new MutatieCollection();
        foreach (var i in this)
        {
          c.Add(i.Mutaties);
        }
        return c;
      }
    }
    
    public StringCollection Codes
    {
      get
      {
        // Codes are added as strings to a UniqueStringCollection returned as a StringCollection.
        // Rapporten without a Code are skipped.
        StringCollection c = new UniqueStringCollection();
        foreach (var i in this)
        {
          if (i.Code != null)
            c.Add(i.Code.ToString());
        }
        return c;
      }
    }
    
    public Rapport FindCode(string code)
    {
      // A linear scan returns the first rapport whose code string equals code exactly, case
      // included. It returns null when none matches or when code is null.
      foreach (var i in this)
      {
        if (i.Code != null && i.Code.ToString() == code)
        {
          return i;
        }
      }
      return null;
    }

    public override object this[string entityName]
    {
      get
      {
        // Only "mutaties" is handled here; every other name goes to the base collection indexer.
        switch(entityName)
        {
          case "mutaties": return Mutaties;
          default:
            return base[entityName];
        }
      }
    }
  }
  [System.Serializable]
  public abstract class RapportBase : BaseEntity
  {
    public B36 Code;
    public string Description;
    public int Deleted;
    public bool System;
    public string Filters;
    public int NietTotaliseren;
    public DateTime Modified;
    public DateTime Created;
    /// <summary>
    /// Starts as an empty collection so a new rapport can take children at once.
    /// FromKeyValueCollection can replace it with another collection or with null.
    /// </summary>
    public HierarchicalBaseEntityCollection Children = new HierarchicalBaseEntityCollection();
    
    protected RapportBase()
    {}
    
    protected RapportBase(int id) : base(id)
    {}
    
    public override void FromKeyValueCollection(MelriNor.Data.CaseInsensitiveDictionary<object> data)
    {
      base.FromKeyValueCollection(data);
      // Each key is applied only when present. A null value resets reference fields to null, and
      // Deleted, System and NietTotaliseren to 0 or false. Values of the wrong type make the casts
      // throw InvalidCastException.
      if (data.ContainsKey("code"))
      {
        object v_code = data["code"];
        if (v_code != null)
        {
          Code = (B36) v_code;
        }
        else
        {
          Code = null;
        }
      }
      if (data.ContainsKey("description"))
      {
        object v_description = data["description"];
        if (v_description != null)
        {
          Description = (string) v_description;
        }
        else
        {
          Description = null;
        }
      }
      if (data.ContainsKey("deleted"))
      {
        object v_deleted = data["deleted"];
        if (v_deleted != null)
        {
          Deleted = (int) v_deleted;
        }
        else
        {
          Deleted = (int) 0;
        }
      }
      if (data.ContainsKey("system"))
      {
        object v_system = data["system"];
        if (v_system != null)
        {
          System = (bool) v_system;
        }
        else
        {
          System = (bool) false;
        }
      }
      if (data.ContainsKey("filters"))
      {
        object v_filters = data["filters"];
        if (v_filters != null)
        {
          Filters = (string) v_filters;
        }
        else
        {
          Filters = null;
        }
      }
      if (data.ContainsKey("niettotaliseren"))
      {
        object v_niettotaliseren = data["niettotaliseren"];
        if (v_niettotaliseren != null)
        {
          NietTotaliseren = (int) v_niettotaliseren;
        }
        else
        {
          NietTotaliseren = (int) 0;
        }
      }
      if (data.ContainsKey("children"))
      {
        object v_children = data["children"];
        if (v_children != null)
        {
          Children = (HierarchicalBaseEntityCollection) v_children;
        }
        else
        {
          Children = null;
        }
      }
    }
    
    public override string ToXml()
    {
      return ToXml("rapport");
    }
    
    protected override string FieldsToXml(MelriNor.Xml.Node root)
    {
      // Deleted, System and NietTotaliseren are value types and are always written, with
      // invariant-culture numbers and "true"/"false". Code, Description and Filters are skipped
      // when null. Children, Modified and Created are not written here.
      if (root != null)
      {
        base.FieldsToXml(root);
        if (Code != null)
        {
          root.AppendChild("code", Code.ToString());
        }
        if (Description != null)
        {
          root.AppendChild("description", Description);
        }
        root.AppendChild("deleted", Deleted.ToString(CultureInfo.InvariantCulture));
        root.AppendChild("system", System ? "true" : "false");
        if (Filters != null)
        {
          root.AppendChild("filters", Filters);
        }
        root.AppendChild("niettotaliseren", NietTotaliseren.ToString(CultureInfo.InvariantCulture));
        return root.InnerXml;
      }
      else
      {
        StringBuilder str = new StringBuilder();
        str.Append(base.FieldsToXml(root));
        if (Code != null)
        {
          str.Append(MelriNor.Xml.Utils.TaggedXmlValue("code", Code));
        }
        if (Description != null)
        {
          str.Append(MelriNor.Xml.Utils.TaggedXmlValue("description", Description));
        }
        str.Append(MelriNor.Xml.Utils.TaggedXmlValue("deleted", Deleted));
        str.Append(MelriNor.Xml.Utils.TaggedXmlValue("system", System));
        if (Filters != null)
        {
          str.Append(MelriNor.Xml.Utils.TaggedXmlValue("filters", Filters));
        }
        str.Append(MelriNor.Xml.Utils.TaggedXmlValue("niettotaliseren", NietTotaliseren));
        return str.ToString();
      }
    }
        
    public override void FromXml(MelriNor.Xml.Node n)
    {
      if (n != null)
      {
        base.FromXml(n);
        // Code is replaced only when a code element exists, built as a B36 from its text. The
        // other fields are read with their current values passed as the second argument.
        if (n.SelectSingleNode("code") != null)
        {
          Code = new B36(n.GetText("code"));
        }
        Description = n.GetText("description", Description);
        Deleted = n.GetInt("deleted", Deleted);
        System = n.GetBool("system", System);
        Filters = n.GetText("filters", Filters);
        NietTotaliseren = n.GetInt("niettotaliseren", NietTotaliseren);
      }
    }
        
    public Rapport Clone()
    {
      // Since FieldsToXml writes no children, the clone starts with the empty Children of a new
      // Rapport.
      MelriNor.Xml.Document doc = new MelriNor.Xml.Document(ToXml());
      Rapport clone = new Rapport();
      clone.FromXml(doc.Root);
      return clone;
    }

    public static new string TableDef
    {
      get
      {
        // Marks children as intable="false" and skipxml="true", which matches its absence from
        // FieldsToXml. The other six properties are intable="true".
        return @"<cte name=""rapport"" classname=""Rapport"" tablename=""rapport"" systemstring=""ID"" xbaseclass=""HierarchicalBaseEntity"" timestamp=""true"" dlpointer=""Administratie"">
    <properties>
      <property name=""code"" classname=""Code"" type=""B36"" intable=""true"" summary=""Code in Base36"" />
      <property name=""description"" classname=""Description"" type=""string"" intable=""true"" summary=""Rapport beschrijving"" />
      <property name=""deleted"" classname=""Deleted"" type=""int"" intable=""true"" summary=""Delete status"" />
      <property name=""system"" classname=""System"" type=""bool"" intable=""true"" summary=""Systeem rapport"" />
      <property name=""filters"" classname=""Filters"" type=""string"" intable=""true"" summary=""Document filters XML"" />
      <property name=""niettotaliseren"" classname=""NietTotaliseren"" type=""int"" intable=""true"" summary=""True om geen totalen te tonen"" />
      <property name=""children"" classname=""Children"" type=""HierarchicalBaseEntityCollection"" intable=""false"" init=""true"" summary=""Child items"" skipxml=""true"" />
    </properties>
  </cte>
";
      }
    }
        
    public override object this[string entityName]
    {
      get
      {
        // The case-insensitive prefix check and Substring(9) pass "children.x" on to Children as
        // "x". With Children null, such a path falls to the switch and then to the base indexer.
        if (entityName.StartsWith("children.", StringComparison.OrdinalIgnoreCase) && Children != null)
        {
          return Children[entityName.Substring(9)];
        }
        switch(entityName)
        {
          case "code": return Code;
          case "description": return Description;
          case "deleted": return Deleted;
          case "system": return System;
          case "filters": return Filters;
          case "niettotaliseren": return NietTotaliseren;
          case "children": return Children;
          case "modified": return Modified;
          case "created": return Created;
          default:
            return base[entityName];
        }
      }
    }
    
    public virtual CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag)
    {
      // Maps six tags to clause entities and any other tag to Always. Rapport overrides this
      // method and falls back here.
      switch (tag)
      {
        case "code": return CommonTypes.Clauses.ClauseEntity.Code;
        case "description": return CommonTypes.Clauses.ClauseEntity.Description;
        case "deleted": return CommonTypes.Clauses.ClauseEntity.Deleted;
        case "system": return CommonTypes.Clauses.ClauseEntity.System;
        case "filters": return CommonTypes.Clauses.ClauseEntity.Filters;
        case "niettotaliseren": return CommonTypes.Clauses.ClauseEntity.NietTotaliseren;
        default: return CommonTypes.Clauses.ClauseEntity.Always;
      }
    }

    public override object this[CommonTypes.Clauses.ClauseEntity key]
    {
      get
      {
        // The reverse of GetClauseEntity for the same six keys; other keys go to the base indexer.
        switch (key)
        {
          case CommonTypes.Clauses.ClauseEntity.Code: return Code;
          case CommonTypes.Clauses.ClauseEntity.Description: return Description;
          case CommonTypes.Clauses.ClauseEntity.Deleted: return Deleted;
          case CommonTypes.Clauses.ClauseEntity.System: return System;
          case CommonTypes.Clauses.ClauseEntity.Filters: return Filters;
          case CommonTypes.Clauses.ClauseEntity.NietTotaliseren: return NietTotaliseren;
          default:
            return base[key];
        }
      }
    }
  }
}
