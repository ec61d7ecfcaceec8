/*
 * An ordered list of invoice lines in the inherited list g, with typed access, XML reading and
 * writing, and line renumbering. Its string indexer sums one line figure over a range of lines: a
 * key n.subtotaal.field totals field over lines n down to 0, using each line's own string indexer.
 * Other keys go to the base. LastRank and RecalcLineNrs compute rank and line numbers from the
 * current list contents.
 */
using System;
using System.Collections.Generic;
using MelriNor;
using MelriNor.Xml;
using MelriNor.Data;
using CommonTypes.Entities;

namespace CommonTypes.Entities
{
  [Serializable]
  public class FactuurRegelCollection : BaseEntityCollection, System.Collections.Generic.IEnumerable<FactuurRegel>
  {
    /// <summary>
    /// Highest Rank among the lines, or 0 when the list is empty; ranks that are all below zero
    /// also give 0.
    /// </summary>
    public int LastRank
    {
      get
      {
        if (g == null)
          return 0;
        if (g.Count == 0)
          return 0;
        int rank = 0;
        foreach (FactuurRegel entity in g)
          rank = Math.Max(rank, entity.Rank);
        return rank;
      }
    }

    public override object this[string entityName]
    {
      get
      {
        string key = entityName;
        string[] keys = entityName.Split(".".ToCharArray());
        int first = 0;
        if (Conversions.IsNumeric(keys[0]))
        {
          first = Conversions.StringToInt(keys[0]);
          int pos = keys[0].Length + 1;
          // A bare number with nothing after it leaves an empty key, which falls through to the
          // base indexer.
          if (key.Length >= pos)
            key = key.Substring(keys[0].Length + 1);
          else
            key = "";
          keys = key.Split(".".ToCharArray());
        }
        if (keys[0] == "subtotaal")
        {
          Money retMoney = null;
          for (int i = first; i >= 0 && i < g.Count; --i)
          {
            object value = this[i][key.Substring(10)];
            // Non-Money values are skipped. The result stays null until a Money value is found, so
            // null means no amounts rather than zero.
            if (value is Money)
            {
              if (retMoney == null)
                retMoney = new Money(0.0M);
              retMoney.Value += ((Money)value).Value;
            }
          }
          return retMoney;
        }
        return base[entityName];
      }
    }

    public void RecalcLineNrs()
    {
      int lineNr = 0;
      foreach (FactuurRegel regel in g)
        regel.LineNr = ++lineNr;
    }

    public FactuurRegelCollection() : base() { }

    /// <summary>
    /// Builds one FactuurRegel per id, holding only that id.
    /// </summary>
    public FactuurRegelCollection(IntCollection ids)
    {
      foreach (int id in ids)
        g.Add(new FactuurRegel(id));
    }

    public FactuurRegelCollection(FactuurRegel item) : this() { Add(item); }

    public FactuurRegel this[Int32 index] { get { return (FactuurRegel)g[index]; } set { g[index] = value; } }

    void Add(params BaseEntity[] items) { base.Add(items); }

    /// <summary>
    /// Null arrays and null lines are ignored.
    /// </summary>
    public void Add(params FactuurRegel[] items)
    {
      if (items != null)
      {
        foreach (FactuurRegel entity in items)
          if (entity != null)
            g.Add(entity);
      }
    }

    void Add(BaseEntityCollection collection) { base.Add(collection); }

    /// <summary>
    /// Each line is routed through the params overload, so nulls are dropped.
    /// </summary>
    public void Add(FactuurRegelCollection collection)
    {
      if (collection != null)
      {
        foreach (FactuurRegel entity in collection)
          Add(entity);
      }
    }

    public void Insert(int position, FactuurRegel item) { g.Insert(position, item); }

    public FactuurRegel Find(int id) { return (FactuurRegel)base.Find(id); }

    public int IndexOf(FactuurRegel item) { return g.IndexOf(item); }
    public int IndexOf(FactuurRegel item, int index) { return g.IndexOf(item, index); }
    public int IndexOf(FactuurRegel item, int index, int count) { return g.IndexOf(item, index, count); }

    public override string ToXml()
    {
      return ToXml("factuurregels");
    }

    /// <summary>
    /// With a root, the list node is appended to it and the full root's outer XML is returned.
    /// Without one, the elements are joined as text around the unescaped tag.
    /// </summary>
    public override string ToXml(string tag, Node root)
    {
      if (root != null)
      {
        Node node = root.AppendChild(tag);
        foreach (FactuurRegel entity in g)
          entity.ToXml("factuurregel", node);
        return root.OuterXml;
      }
      System.Text.StringBuilder sXml = new System.Text.StringBuilder();
      sXml.Append("<" + tag + ">");
      foreach (FactuurRegel entity in g)
        sXml.Append(entity.ToXml("factuurregel"));
      sXml.Append("</" + tag + ">");
      return sXml.ToString();
    }

    public override void FromXml(Document doc)
    {
      // Reads only the factuurregels root that ToXml() writes, and appends to any existing lines.
      foreach (Node node in doc.SelectNodes("factuurregels/factuurregel"))
      {
        FactuurRegel entity = new FactuurRegel();
        entity.FromXml(node);
        g.Add(entity);
      }
    }

    public void FromXml(Node n)
    {
      // Relative path, for a node that is the list element itself.
      foreach (Node node in n.SelectNodes("factuurregel"))
      {
        FactuurRegel entity = new FactuurRegel();
        entity.FromXml(node);
        g.Add(entity);
      }
    }

    public override void FromXmlItem(Document doc)
    {
      // Reads the generic items/item layout as invoice lines.
      foreach (Node node in doc.SelectNodes("items/item"))
      {
        FactuurRegel entity = new FactuurRegel();
        entity.FromXml(node);
        g.Add(entity);
      }
    }

    public new IEnumerator<FactuurRegel> GetEnumerator()
    {
      return new FactuurRegelEnumerator(g.GetEnumerator());
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Casts each entry of g to FactuurRegel as Current is read.
    /// </summary>
    private class FactuurRegelEnumerator : IEnumerator<FactuurRegel>
    {
        private IEnumerator<BaseEntity> enumerator;

        public FactuurRegelEnumerator(IEnumerator<BaseEntity> enumerator)
        {
            this.enumerator = enumerator;
        }

        #region IEnumerator<FactuurRegel> Members

        public FactuurRegel Current
        {
            get { return (FactuurRegel)enumerator.Current; }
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
