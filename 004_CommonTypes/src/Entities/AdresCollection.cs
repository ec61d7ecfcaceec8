/*
 * A typed list of Adres entries kept in the inherited list g, with typed adding, lookup, XML
 * conversion and enumeration. ToXml() writes an adress root containing adres elements, matching
 * the path FromXml(Document) reads. Every read appends to whatever is already in the list.
 */
using System;
using System.Collections.Generic;
using MelriNor.Xml;
using MelriNor.Data;
using CommonTypes.Entities;

namespace CommonTypes.Entities
{
  [Serializable]
  public class AdresCollection : BaseEntityCollection, System.Collections.Generic.IEnumerable<Adres>
  {
    public AdresCollection() : base() { }

    /// <summary>
    /// Each id becomes an Adres carrying only that id; the remaining fields are not loaded here.
    /// </summary>
    public AdresCollection(IntCollection ids)
    {
      foreach (int id in ids)
        g.Add(new Adres(id));
    }

    public AdresCollection(Adres item) : this() { Add(item); }

    public Adres this[Int32 index] { get { return (Adres)g[index]; } set { g[index] = value; } }

    void Add(params BaseEntity[] items) { base.Add(items); }

    /// <summary>
    /// Silently ignores a null array and any null element.
    /// </summary>
    public void Add(params Adres[] items)
    {
      if (items != null)
      {
        foreach (Adres entity in items)
          if (entity != null)
            g.Add(entity);
      }
    }

    void Add(BaseEntityCollection collection) { base.Add(collection); }

    /// <summary>
    /// Forwards each entry to the params overload, which drops nulls.
    /// </summary>
    public void Add(AdresCollection collection)
    {
      if (collection != null)
      {
        foreach (Adres entity in collection)
          Add(entity);
      }
    }

    public void Insert(int position, Adres item) { g.Insert(position, item); }

    public Adres Find(int id) { return (Adres)base.Find(id); }

    public int IndexOf(Adres item) { return g.IndexOf(item); }
    public int IndexOf(Adres item, int index) { return g.IndexOf(item, index); }
    public int IndexOf(Adres item, int index, int count) { return g.IndexOf(item, index, count); }

    public override string ToXml()
    {
      return ToXml("adress");
    }

    /// <summary>
    /// When a root is given, the list element is appended under it and the whole root's outer XML
    /// is returned. Otherwise the XML is built as a string, with tag used verbatim in the opening
    /// and closing elements.
    /// </summary>
    public override string ToXml(string tag, Node root)
    {
      if (root != null)
      {
        Node node = root.AppendChild(tag);
        foreach (Adres entity in g)
          entity.ToXml("adres", node);
        return root.OuterXml;
      }
      System.Text.StringBuilder sXml = new System.Text.StringBuilder();
      sXml.Append("<" + tag + ">");
      foreach (Adres entity in g)
        sXml.Append(entity.ToXml("adres"));
      sXml.Append("</" + tag + ">");
      return sXml.ToString();
    }

    public override void FromXml(Document doc)
    {
      // Expects the adress root written by ToXml(); a document using any other root tag yields no
      // entries.
      foreach (Node node in doc.SelectNodes("adress/adres"))
      {
        Adres entity = new Adres();
        entity.FromXml(node);
        g.Add(entity);
      }
    }

    public void FromXml(Node n)
    {
      // For a node that is itself the list element, so the path is relative.
      foreach (Node node in n.SelectNodes("adres"))
      {
        Adres entity = new Adres();
        entity.FromXml(node);
        g.Add(entity);
      }
    }

    public override void FromXmlItem(Document doc)
    {
      // Alternate layout with items/item elements, each read as an Adres.
      foreach (Node node in doc.SelectNodes("items/item"))
      {
        Adres entity = new Adres();
        entity.FromXml(node);
        g.Add(entity);
      }
    }

    public new IEnumerator<Adres> GetEnumerator()
    {
      return new AdresEnumerator(g.GetEnumerator());
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Wraps the enumerator of g and casts each element to Adres when Current is read.
    /// </summary>
    private class AdresEnumerator : IEnumerator<Adres>
    {
        private IEnumerator<BaseEntity> enumerator;

        public AdresEnumerator(IEnumerator<BaseEntity> enumerator)
        {
            this.enumerator = enumerator;
        }

        #region IEnumerator<Adres> Members

        public Adres Current
        {
            get { return (Adres)enumerator.Current; }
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
