/*
 * Typed wrapper that hands BankSettings items to g and gives them back as BankSettings for adding,
 * inserting, searching, XML reading and writing, and enumeration. ToXml() writes a banksettingss
 * element holding one banksettings element per item. FromXml(Document) reads that same path back
 * and appends to whatever the collection already holds. Enumeration goes through a nested wrapper
 * that casts each element on the way out.
 */
namespace CommonTypes.Entities
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  [Serializable()]
  public class BankSettingsCollection : BaseEntityCollection, System.Collections.Generic.IEnumerable<BankSettings>
  {
    public BankSettingsCollection() : base()
    {
    }
    
    /// <summary>
    /// Creates one instance per id through the id constructor, in the order that ids yields them.
    /// </summary>
    public BankSettingsCollection(MelriNor.Data.IntCollection ids)
    : this()
    {
      foreach (int id in ids)
      {
        g.Add(new BankSettings(id));
      }
    }
    
    /// <summary>
    /// A null item is dropped by the typed Add, which leaves the collection empty.
    /// </summary>
    public BankSettingsCollection(BankSettings item)
    : this()
    {
      this.Add(new BankSettings[] {item});
    }
    
    public BankSettings this[int index]
    {
      get { return (BankSettings)g[index]; }
      set { g[index] = value; }
    }

    private void Add(params BaseEntity[] items)
    {
      base.Add(items);
    }

    /// <summary>
    /// A null array and null elements are skipped silently. Duplicates are not checked.
    /// </summary>
    public void Add(params BankSettings[] items)
    {
      if (items != null)
      {
        foreach (BankSettings item in items)
        {
          if (item != null)
          {
            g.Add(item);
          }
        }
      }
    }

    private void Add(BaseEntityCollection collection)
    {
      base.Add(collection);
    }

    /// <summary>
    /// Wrapping each item in a BankSettings[] makes overload resolution pick the public typed Add,
    /// so nulls are filtered here too.
    /// </summary>
    public void Add(BankSettingsCollection collection)
    {
      if (collection != null)
      {
        foreach (BankSettings item in collection)
        {
          this.Add(new BankSettings[] {item});
        }
      }
    }
    
    /// <summary>
    /// Unlike Add, Insert passes the item to g without a null check.
    /// </summary>
    public void Insert(int position, BankSettings item)
    {
      g.Insert(position, item);
    }

    /// <summary>
    /// The base result is cast, and a null result stays null.
    /// </summary>
    public BankSettings Find(int id)
    {
      return (BankSettings)base.Find(id);
    }
    
    public int IndexOf(BankSettings item)
    {
      return g.IndexOf(item);
    }
    
    public int IndexOf(BankSettings item, int index)
    {
      return g.IndexOf(item, index);
    }

    public int IndexOf(BankSettings item, int index, int count)
    {
      return g.IndexOf(item, index, count);
    }

    public override string ToXml()
    {
      return this.ToXml("banksettingss");
    }

    /// <summary>
    /// With a root, a tag element is appended to root and each item writes itself into it. The
    /// whole root's OuterXml is returned, not just the new list. Without a root, tag is
    /// concatenated as raw text around each item's own XML.
    /// </summary>
    public override string ToXml(string tag, MelriNor.Xml.Node root)
    {
      if (root != null)
      {
        MelriNor.Xml.Node list = root.AppendChild(tag);
        foreach (BaseEntity item in g)
        {
          item.ToXml("banksettings", list);
        }

        return root.OuterXml;
      }
      else
      {
        StringBuilder sb = new StringBuilder();

        sb.Append("<" + tag + ">");
        foreach (BaseEntity item in g)
        {
          sb.Append(item.ToXml("banksettings"));
        }
        sb.Append("</" + tag + ">");

        return sb.ToString();
      }
    }

    /// <summary>
    /// Items are appended after any existing ones. The path matches the banksettingss/banksettings
    /// layout that ToXml() produces.
    /// </summary>
    public override void FromXml(MelriNor.Xml.Document d)
    {
      foreach (MelriNor.Xml.Node node in d.SelectNodes("banksettingss/banksettings"))
      {
        BankSettings item = new BankSettings();
        item.FromXml(node);
        g.Add(item);
      }
    }
  
    /// <summary>
    /// Reads only the direct banksettings children of d.
    /// </summary>
    public void FromXml(MelriNor.Xml.Node d)
    {
      foreach (MelriNor.Xml.Node node in d.SelectNodes("banksettings"))
      {
        BankSettings item = new BankSettings();
        item.FromXml(node);
        g.Add(item);
      }
    }

    /// <summary>
    /// Reads the generic items/item layout and parses each item as a BankSettings.
    /// </summary>
    public override void FromXmlItem(MelriNor.Xml.Document d)
    {
      foreach (MelriNor.Xml.Node node in d.SelectNodes("items/item"))
      {
        BankSettings item = new BankSettings();
        item.FromXml(node);
        g.Add(item);
      }
    }

    /// <summary>
    /// The new modifier hides the base enumerator, so foreach over this type yields BankSettings.
    /// </summary>
    public new System.Collections.Generic.IEnumerator<BankSettings> GetEnumerator()
    {
      return new BankSettingsEnumerator(g.GetEnumerator());
    }

    // System.Collections.IEnumerable Members
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }


    // Enumerator class for BankSettingsCollection
    private class BankSettingsEnumerator : System.Collections.Generic.IEnumerator<BankSettings>
    {
      private System.Collections.Generic.IEnumerator<BaseEntity> enumerator;

      public BankSettingsEnumerator(System.Collections.Generic.IEnumerator<BaseEntity> enumerator)
      {
        this.enumerator = enumerator;
      }

      // System.Collections.Generic.IEnumerator<BankSettings> Members
      public BankSettings Current
      {
        get
        {
          // Throws InvalidCastException if an element is some other BaseEntity.
          return (BankSettings)enumerator.Current;
        }
      }

      // System.IDisposable Members
      public void Dispose() 
      {
        enumerator.Dispose();
      }

      // System.Collections.IEnumerator Members
      object System.Collections.IEnumerator.Current
      {
        get { return enumerator.Current; }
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
    // End of Enumerator class for BankSettingsCollection
  }
}
