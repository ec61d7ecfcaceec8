/*
 * Typed wrapper that hands Boekjaar items to g and returns them as Boekjaar for adding, inserting,
 * searching, XML reading and writing, and enumeration. ToXml() produces a boekjaars element with
 * one boekjaar element per item. FromXml(Document) reads that path back, appending rather than
 * replacing. A nested enumerator casts each element to Boekjaar as it is read.
 */
namespace CommonTypes.Entities
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  [Serializable()]
  public class BoekjaarCollection : BaseEntityCollection, System.Collections.Generic.IEnumerable<Boekjaar>
  {
    public BoekjaarCollection() : base()
    {
    }
    
    /// <summary>
    /// Creates one instance per id with the id constructor, keeping the order of ids.
    /// </summary>
    public BoekjaarCollection(MelriNor.Data.IntCollection ids)
    : this()
    {
      foreach (int id in ids)
      {
        g.Add(new Boekjaar(id));
      }
    }
    
    /// <summary>
    /// A null item is filtered out by the typed Add, giving an empty collection.
    /// </summary>
    public BoekjaarCollection(Boekjaar item)
    : this()
    {
      this.Add(new Boekjaar[] {item});
    }
    
    public Boekjaar this[int index]
    {
      get { return (Boekjaar)g[index]; }
      set { g[index] = value; }
    }

    private void Add(params BaseEntity[] items)
    {
      base.Add(items);
    }

    /// <summary>
    /// Skips a null array and null entries. The same item can be added more than once.
    /// </summary>
    public void Add(params Boekjaar[] items)
    {
      if (items != null)
      {
        foreach (Boekjaar item in items)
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

    public void Add(BoekjaarCollection collection)
    {
      if (collection != null)
      {
        foreach (Boekjaar item in collection)
        {
          // The one-element Boekjaar[] makes the public typed overload win over the private one,
          // so null filtering applies.
          this.Add(new Boekjaar[] {item});
        }
      }
    }
    
    /// <summary>
    /// No null check here, unlike Add.
    /// </summary>
    public void Insert(int position, Boekjaar item)
    {
      g.Insert(position, item);
    }

    /// <summary>
    /// Casts the base result; null passes through unchanged.
    /// </summary>
    public Boekjaar Find(int id)
    {
      return (Boekjaar)base.Find(id);
    }
    
    public int IndexOf(Boekjaar item)
    {
      return g.IndexOf(item);
    }
    
    public int IndexOf(Boekjaar item, int index)
    {
      return g.IndexOf(item, index);
    }

    public int IndexOf(Boekjaar item, int index, int count)
    {
      return g.IndexOf(item, index, count);
    }

    public override string ToXml()
    {
      return this.ToXml("boekjaars");
    }

    /// <summary>
    /// With a root, appends a tag element, writes every item into it, and returns the OuterXml of
    /// the whole root. Without a root, tag is placed unescaped around the concatenated item texts.
    /// </summary>
    public override string ToXml(string tag, MelriNor.Xml.Node root)
    {
      if (root != null)
      {
        MelriNor.Xml.Node list = root.AppendChild(tag);
        foreach (BaseEntity item in g)
        {
          item.ToXml("boekjaar", list);
        }

        return root.OuterXml;
      }
      else
      {
        StringBuilder sb = new StringBuilder();

        sb.Append("<" + tag + ">");
        foreach (BaseEntity item in g)
        {
          sb.Append(item.ToXml("boekjaar"));
        }
        sb.Append("</" + tag + ">");

        return sb.ToString();
      }
    }

    /// <summary>
    /// Appends after existing items. The boekjaars/boekjaar path matches ToXml().
    /// </summary>
    public override void FromXml(MelriNor.Xml.Document d)
    {
      foreach (MelriNor.Xml.Node node in d.SelectNodes("boekjaars/boekjaar"))
      {
        Boekjaar item = new Boekjaar();
        item.FromXml(node);
        g.Add(item);
      }
    }
  
    /// <summary>
    /// Reads only the direct boekjaar children of d.
    /// </summary>
    public void FromXml(MelriNor.Xml.Node d)
    {
      foreach (MelriNor.Xml.Node node in d.SelectNodes("boekjaar"))
      {
        Boekjaar item = new Boekjaar();
        item.FromXml(node);
        g.Add(item);
      }
    }

    /// <summary>
    /// Parses each item under items as a Boekjaar.
    /// </summary>
    public override void FromXmlItem(MelriNor.Xml.Document d)
    {
      foreach (MelriNor.Xml.Node node in d.SelectNodes("items/item"))
      {
        Boekjaar item = new Boekjaar();
        item.FromXml(node);
        g.Add(item);
      }
    }

    /// <summary>
    /// The new modifier hides the base enumerator so foreach yields Boekjaar.
    /// </summary>
    public new System.Collections.Generic.IEnumerator<Boekjaar> GetEnumerator()
    {
      return new BoekjaarEnumerator(g.GetEnumerator());
    }

    // System.Collections.IEnumerable Members
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }


    // Enumerator class for BoekjaarCollection
    private class BoekjaarEnumerator : System.Collections.Generic.IEnumerator<Boekjaar>
    {
      private System.Collections.Generic.IEnumerator<BaseEntity> enumerator;

      public BoekjaarEnumerator(System.Collections.Generic.IEnumerator<BaseEntity> enumerator)
      {
        this.enumerator = enumerator;
      }

      // System.Collections.Generic.IEnumerator<Boekjaar> Members
      public Boekjaar Current
      {
        get
        {
          // A non-Boekjaar element makes this cast throw InvalidCastException.
          return (Boekjaar)enumerator.Current;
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
    // End of Enumerator class for BoekjaarCollection
  }
}
