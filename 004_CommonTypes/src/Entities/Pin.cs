/*
 * Holds pin entities and a typed collection of them; each pin has a VolgNr and a Pin string, and
 * the concrete Pin adds an AccountName. PinCollection wraps BaseEntityCollection and casts items
 * to Pin on indexing, Find and enumeration. It builds items from id lists, other collections or
 * XML. Serialization runs from the collection's ToXml, which writes each item as a "pin" element,
 * down through Pin.FieldsToXml to PinBase and BaseEntity. Reading back goes through FromXml at
 * each level, and PinBase.Clone round-trips one pin through this XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelriNor.Data;
using MelriNor.Xml;

namespace CommonTypes.Entities
{
  [System.Serializable]
  public class PinCollection : BaseEntityCollection, IEnumerable<Pin>
  {
    public PinCollection()
    {}
    
    /// <summary>
    /// Each id becomes a new Pin(id) added straight to the base list, so these items skip the null
    /// checks of the public Add.
    /// </summary>
    public PinCollection(IntCollection ids)
    {
      foreach (int id in ids)
      {
        base.Add(new Pin(id));
      }
    }
    
    public PinCollection(Pin item) : this()
    {
      Add(item);
    }
    
    public new Pin this[int index]
    {
      get
      {
        return (Pin) base[index];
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
    /// A null array adds nothing and null entries are dropped, so Add(null, p) adds only p.
    /// </summary>
    public void Add(params Pin[] items)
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
    /// Each item is passed on singly to Add(params Pin[]). A null collection is ignored, and null
    /// items inside it are skipped.
    /// </summary>
    public void Add(PinCollection collection)
    {
      if (collection != null)
      {
        foreach (var i in collection)
        {
          Add(i);
        }
      }
    }
    
    public void Insert(int position, Pin item)
    {
      g.Insert(position, item);
    }
    
    public new Pin Find(int id)
    {
      return (Pin) base.Find(id);
    }
    
    public int IndexOf(Pin item)
    {
      return g.IndexOf(item);
    }
    
    public int IndexOf(Pin item, int index)
    {
      return g.IndexOf(item, index);
    }
    
    public int IndexOf(Pin item, int index, int count)
    {
      return g.IndexOf(item, index, count);
    }
    
    public override string ToXml()
    {
      return ToXml("pins");
    }
    
    /// <summary>
    /// With a root, one element named by tag is appended and each item writes itself under it as
    /// "pin"; the whole root's OuterXml is returned, not just the new element. Without a root the
    /// same shape is built as a string: tag "pins" with two items gives "&lt;pins&gt;", both item
    /// strings, then "&lt;/pins&gt;".
    /// </summary>
    public override string ToXml(string tag, Node root)
    {
      if (root != null)
      {
        Node rt = root.AppendChild(tag);
        foreach (BaseEntity i in this)
        {
          i.ToXml("pin", rt);
        }
        return root.OuterXml;
      }
      else
      {
        StringBuilder str = new StringBuilder();
        str.Append("<" + tag + ">");
        foreach (BaseEntity i in this)
        {
          str.Append(i.ToXml("pin"));
        }
        str.Append("</" + tag + ">");
        return str.ToString();
      }
    }
    
    /// <summary>
    /// Items found under "pins/pin" are appended after any already present, because the collection
    /// is not cleared first.
    /// </summary>
    public override void FromXml(Document d)
    {
      foreach (Node n in ((Node)d).SelectNodes("pins/pin"))
      {
        Pin item = new Pin();
        item.FromXml(n);
        base.Add(item);
      }
    }
    
    /// <summary>
    /// Unlike the Document overload, this looks only at "pin" children directly under the given
    /// node.
    /// </summary>
    public void FromXml(Node d)
    {
      foreach (Node n in ((Node)d).SelectNodes("pin"))
      {
        Pin item = new Pin();
        item.FromXml(n);
        base.Add(item);
      }
    }
    
    public override void FromXmlItem(Document d)
    {
      foreach (Node n in ((Node)d).SelectNodes("items/item"))
      {
        Pin item = new Pin();
        item.FromXml(n);
        base.Add(item);
      }
    }
    
    /// <summary>
    /// Wraps the base enumerator so foreach yields Pin. An item of another type throws
    /// InvalidCastException when Current is read.
    /// </summary>
    public new IEnumerator<Pin> GetEnumerator()
    {
      return new PinEnumerator(base.GetEnumerator());
    }
    
    /// <summary>
    /// Sends non-generic enumeration through the same typed wrapper.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    
    #region PinEnumerator
    class PinEnumerator : IEnumerator<Pin>
    {
      private IEnumerator<BaseEntity> enumerator;
      
      public PinEnumerator(IEnumerator<BaseEntity> enumerator)
      {
        this.enumerator = enumerator;
      }
      
      public Pin Current
      {
        get
        {
          return (Pin) enumerator.Current;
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
    
    public void Remove(int id)
    {
      // After a removal, ix is stepped back so the item that shifted into that slot is tested too.
      // For IDs [5, 5, 7] and id 5, both 5s go and [7] is left.
      for (int ix = 0; ix < this.Count; ix++)
      {
        if (this[ix] != null && this[ix].ID == id)
        {
          this.RemoveAt(ix);
          ix--;
        }
      }
    }
    
    public int LastID
    {
      get
      {
        // Sorting ascending puts the largest id last, so IDs [3, 9, 4] give 9. An empty collection
        // gives 0.
        IntCollection c = IDs;
        c.Sort();
        return (c.Count > 0 ? c[c.Count - 1] : 0);
      }
    }
  }
  [System.Serializable]
  public abstract class PinBase : BaseEntity
  {
    public string VolgNr;
    public string Pin;
    
    protected PinBase()
    {}
    
    protected PinBase(int id) : base(id)
    {}
    
    public override void FromKeyValueCollection(MelriNor.Data.CaseInsensitiveDictionary<object> data)
    {
      base.FromKeyValueCollection(data);
      // Each key is applied only when present: a null value clears the field, and an absent key
      // keeps the current one. Non-string values make the casts throw InvalidCastException.
      if (data.ContainsKey("volgnr"))
      {
        object v_volgnr = data["volgnr"];
        if (v_volgnr != null)
        {
          VolgNr = (string) v_volgnr;
        }
        else
        {
          VolgNr = null;
        }
      }
      if (data.ContainsKey("pin"))
      {
        object v_pin = data["pin"];
        if (v_pin != null)
        {
          Pin = (string) v_pin;
        }
        else
        {
          Pin = null;
        }
      }
    }
    
    public override string ToXml()
    {
      return ToXml("pin");
    }
    
    protected override string FieldsToXml(MelriNor.Xml.Node root)
    {
      // Inherited fields come first, then volgnr and pin, each left out when null. The root branch
      // appends nodes and returns InnerXml; the other branch builds the same elements as a string.
      if (root != null)
      {
        base.FieldsToXml(root);
        if (VolgNr != null)
        {
          root.AppendChild("volgnr", VolgNr);
        }
        if (Pin != null)
        {
          root.AppendChild("pin", Pin);
        }
        return root.InnerXml;
      }
      else
      {
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        str.Append(base.FieldsToXml(root));
        if (VolgNr != null)
        {
          str.Append(MelriNor.Xml.Utils.TaggedXmlValue("volgnr", VolgNr));
        }
        if (Pin != null)
        {
          str.Append(MelriNor.Xml.Utils.TaggedXmlValue("pin", Pin));
        }
        return str.ToString();
      }
    }
        
    public override void FromXml(MelriNor.Xml.Node n)
    {
      if (n != null)
      {
        base.FromXml(n);
        VolgNr = n.GetText("volgnr", VolgNr);
        Pin = n.GetText("pin", Pin);
      }
    }
        
    public Pin Clone()
    {
      // The copy is made by writing this entity to XML and reading it into a new Pin. Only what
      // FieldsToXml writes and FromXml reads carries over.
      MelriNor.Xml.Document doc = new MelriNor.Xml.Document(ToXml());
      Pin clone = new Pin();
      clone.FromXml(doc.Root);
      return clone;
    }

    public static new string TableDef
    {
      get
      {
        // Describes the entity's two string properties, volgnr and pin, both marked
        // intable="false".
        return @"<cte name=""pin"" classname=""Pin"" tablename=""templates"" systemstring=""source"" dlpointer=""Database"" nodl=""true"" nobl=""true"">
    <properties>
      <property name=""volgnr"" classname=""VolgNr"" type=""string"" intable=""false"" summary=""Volgnummer"" />
      <property name=""pin"" classname=""Pin"" type=""string"" intable=""false"" summary=""Pin"" />
    </properties>
  </cte>
";
      }
    }
        
    public override object this[string entityName]
    {
      get
      {
        switch(entityName)
        {
          case "volgnr": return VolgNr;
          case "pin": return Pin;
          default:
            return base[entityName];
        }
      }
    }
    
    public virtual CommonTypes.Clauses.ClauseEntity GetClauseEntity(string tag)
    {
      return CommonTypes.Clauses.ClauseEntity.Always;
    }

    public override object this[CommonTypes.Clauses.ClauseEntity key]
    {
      get
      {
        return base[key];
      }
    }
  }
  [System.Serializable]
  public class Pin : PinBase
  {
    /// <summary>
    /// Starts as an empty string, so FieldsToXml always has a value to write.
    /// </summary>
    public string AccountName = "";
    
    public Pin()
    {}
    
    public Pin(int id) : base(id)
    {}
    
    /// <summary>
    /// Unlike the nullable base fields, accountname is written on every call, even when it is
    /// empty.
    /// </summary>
    protected override string FieldsToXml(MelriNor.Xml.Node root)
    {
      if (root != null)
      {
        base.FieldsToXml(root);
        root.AppendChild("accountname", AccountName.ToString());
        return root.InnerXml;
      }
      else
      {
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        str.Append(base.FieldsToXml(root));
        str.Append(MelriNor.Xml.Utils.TaggedXmlValue("accountname", AccountName));
        return str.ToString();
      }
    }

    public override object this[string entityName]
    {
      get
      {
        switch(entityName)
        {
          case "accountname": return AccountName;
          default:
            return base[entityName];
        }
      }
    }
  }
}
