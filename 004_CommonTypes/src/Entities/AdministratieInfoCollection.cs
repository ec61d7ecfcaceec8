/*
 * A typed list of AdministratieInfo entries, stored in the inherited list g. It offers typed add,
 * insert, find and index operations, XML writing and reading, and a typed enumerator. ToXml()
 * writes an administratieinfos root with administratieinfo children, which is exactly the path
 * FromXml(Document) reads, so the two round-trip. Every FromXml variant appends to the current
 * contents rather than replacing them.
 */
using System;
using System.Collections.Generic;
using MelriNor.Xml;
using MelriNor.Data;
using CommonTypes.Entities;

namespace CommonTypes.Entities
{
  [Serializable]
  public class AdministratieInfoCollection : BaseEntityCollection, System.Collections.Generic.IEnumerable<AdministratieInfo>
  {
    public AdministratieInfoCollection() : base() { }

    /// <summary>
    /// Creates one entity per id holding only that id; its other fields stay at their defaults
    /// until loaded.
    /// </summary>
    public AdministratieInfoCollection(IntCollection ids)
    {
      foreach (int id in ids)
        g.Add(new AdministratieInfo(id));
    }

    public AdministratieInfoCollection(AdministratieInfo item) : this() { Add(item); }

    public AdministratieInfo this[Int32 index] { get { return (AdministratieInfo)g[index]; } set { g[index] = value; } }

    void Add(params BaseEntity[] items) { base.Add(items); }

    /// <summary>
    /// A null array and null elements are both skipped without error.
    /// </summary>
    public void Add(params AdministratieInfo[] items)
    {
      if (items != null)
      {
        foreach (AdministratieInfo entity in items)
          if (entity != null)
            g.Add(entity);
      }
    }

    void Add(BaseEntityCollection collection) { base.Add(collection); }

    /// <summary>
    /// Each entry goes through the params overload above, so null entries are dropped here too.
    /// </summary>
    public void Add(AdministratieInfoCollection collection)
    {
      if (collection != null)
      {
        foreach (AdministratieInfo entity in collection)
          Add(entity);
      }
    }

    public void Insert(int position, AdministratieInfo item) { g.Insert(position, item); }

    public AdministratieInfo Find(int id) { return (AdministratieInfo)base.Find(id); }

    public int IndexOf(AdministratieInfo item) { return g.IndexOf(item); }
    public int IndexOf(AdministratieInfo item, int index) { return g.IndexOf(item, index); }
    public int IndexOf(AdministratieInfo item, int index, int count) { return g.IndexOf(item, index, count); }

    public override string ToXml()
    {
      return ToXml("administratieinfos");
    }

    /// <summary>
    /// With a root node, a child named by tag is appended and each entity writes itself under it.
    /// The return value is the whole root's outer XML, not just the new element. Without a root,
    /// the elements are concatenated as text and tag is inserted unescaped.
    /// </summary>
    public override string ToXml(string tag, Node root)
    {
      if (root != null)
      {
        Node node = root.AppendChild(tag);
        foreach (AdministratieInfo entity in g)
          entity.ToXml("administratieinfo", node);
        return root.OuterXml;
      }
      System.Text.StringBuilder sXml = new System.Text.StringBuilder();
      sXml.Append("<" + tag + ">");
      foreach (AdministratieInfo entity in g)
        sXml.Append(entity.ToXml("administratieinfo"));
      sXml.Append("</" + tag + ">");
      return sXml.ToString();
    }

    public override void FromXml(Document doc)
    {
      // Only elements under an administratieinfos root are read, so XML written with another tag
      // adds nothing.
      foreach (Node node in doc.SelectNodes("administratieinfos/administratieinfo"))
      {
        AdministratieInfo entity = new AdministratieInfo();
        entity.FromXml(node);
        g.Add(entity);
      }
    }

    /// <summary>
    /// Relative lookup, for a node that already is the list element.
    /// </summary>
    public void FromXml(Node n)
    {
      foreach (Node node in n.SelectNodes("administratieinfo"))
      {
        AdministratieInfo entity = new AdministratieInfo();
        entity.FromXml(node);
        g.Add(entity);
      }
    }

    /// <summary>
    /// Reads the generic items/item layout, creating an AdministratieInfo for each item.
    /// </summary>
    public override void FromXmlItem(Document doc)
    {
      foreach (Node node in doc.SelectNodes("items/item"))
      {
        AdministratieInfo entity = new AdministratieInfo();
        entity.FromXml(node);
        g.Add(entity);
      }
    }

    public new IEnumerator<AdministratieInfo> GetEnumerator()
    {
      return new AdministratieInfoEnumerator(g.GetEnumerator());
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Adapter over the enumerator of g that casts each BaseEntity on Current. A stored element of
    /// another type would throw InvalidCastException there.
    /// </summary>
    private class AdministratieInfoEnumerator : IEnumerator<AdministratieInfo>
    {
        private IEnumerator<BaseEntity> enumerator;

        public AdministratieInfoEnumerator(IEnumerator<BaseEntity> enumerator)
        {
            this.enumerator = enumerator;
        }

        #region IEnumerator<AdministratieInfo> Members

        public AdministratieInfo Current
        {
            get { return (AdministratieInfo)enumerator.Current; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            enumerator.Dispose();
        }

        #endregion

        #region IEnumerator Members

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

        #endregion
    }
  }
}
