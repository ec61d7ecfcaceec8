/*
 * Holds Mutatie entities on top of HierarchicalBaseEntityCollection, with storage reached through
 * the inherited g. Typed Add, Insert, Find, IndexOf and an enumerator cast the base's BaseEntity
 * items to Mutatie. XML is written and read as a "mutaties" element with "mutatie" children.
 * Computed properties give totals (Debet, Credit, Saldo) and value sets per field. The string
 * indexer takes dotted names with an optional leading numeric index: it handles "subtotaal" and
 * "multirek" itself and passes every other name to the base indexer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommonTypes;
using MelriNor.Xml;
using MelriNor;
using MelriNor.Data;

namespace CommonTypes.Entities
{
  [Serializable]
  public class MutatieCollection : HierarchicalBaseEntityCollection, IEnumerable<Mutatie>
  {
  // Constructors
    public MutatieCollection()
    {
    }

    /// <summary>
    /// One new Mutatie(id) is appended per id, in the order of the collection; repeated ids give
    /// repeated entries.
    /// </summary>
    public MutatieCollection(IntCollection ids)
    {
      foreach (int id in ids)
      {
        Mutatie entity = new Mutatie(id);
        g.Add(entity);
      }
    }

    /// <summary>
    /// Goes through the public params Add, so a null item leaves the collection empty.
    /// </summary>
    public MutatieCollection(Mutatie item)
      : this()
    {
      this.Add(item);
    }

    #region IEnumerable<Mutatie> Members

    public IEnumerator<Mutatie> GetEnumerator()
    {
      // Wraps the base enumerator; an element that is not a Mutatie throws InvalidCastException
      // only when its Current is read.
      return new MutatieEnumerator(g.GetEnumerator());
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    #endregion

    /// <summary>
    /// Adapter that forwards MoveNext, Reset and Dispose unchanged and adds only the cast on
    /// Current.
    /// </summary>
    private class MutatieEnumerator : IEnumerator<Mutatie>
    {
      private IEnumerator<BaseEntity> enumerator;

      public MutatieEnumerator(IEnumerator<BaseEntity> enumerator)
      {
        this.enumerator = enumerator;
      }

      #region IEnumerator<Mutatie> Members

      public Mutatie Current
      {
        get { return (Mutatie)enumerator.Current; }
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

  // Properties
  // Methods
    public new Mutatie this[int index]
    {
      get { return (Mutatie)g[index]; }
      // Unlike Add, this stores the value without a null check.
      set { g[index] = value; }
    }

    #region Add
    private void Add(params HierarchicalBaseEntity[] items)
    {
      base.Add(items);
    }

    /// <summary>
    /// A null array is ignored, and so is each null element; the others are appended in array
    /// order.
    /// </summary>
    public void Add(params Mutatie[] items)
    {
      if (items != null)
      {
        foreach (Mutatie entity in items)
        {
          if (entity != null)
            g.Add(entity);
        }
      }
    }

    private void Add(HierarchicalBaseEntityCollection collection)
    {
      base.Add(collection);
    }

    /// <summary>
    /// Each element goes through Add(params Mutatie[]), so the same null skipping applies; a null
    /// collection is ignored.
    /// </summary>
    public void Add(MutatieCollection collection)
    {
      if (collection != null)
      {
        foreach (Mutatie entity in collection)
          Add(entity);
      }
    }
    #endregion

    #region Insert
    public void Insert(int position, Mutatie item)
    {
      g.Insert(position, item);
    }
    #endregion

    #region Find
    public new Mutatie Find(int id)
    {
      // A null result from the base stays null after the cast.
      return (Mutatie)base.Find(id);
    }
    #endregion

    #region IndexOf
    public int IndexOf(Mutatie item)
    {
      return g.IndexOf(item);
    }

    public int IndexOf(Mutatie item, int index)
    {
      return g.IndexOf(item, index);
    }

    public int IndexOf(Mutatie item, int index, int count)
    {
      return g.IndexOf(item, index, count);
    }
    #endregion

    #region ToXml
    public override string ToXml()
    {
      return ToXml("mutaties");
    }

    /// <summary>
    /// With a root, a tag element is appended under root and each entity writes itself as "mutatie"
    /// inside it; the return is the OuterXml of the whole root, not only the new element. Without a
    /// root, the text is built by concatenating the tag markup around each entity's own XML.
    /// </summary>
    public override string ToXml(string tag, Node root)
    {
      if (root != null)
      {
        Node subRoot = root.AppendChild(tag);
        foreach (BaseEntity entity in g)
          entity.ToXml("mutatie", subRoot);
        return root.OuterXml;
      }
      else
      {
        StringBuilder sb = new StringBuilder();
        sb.Append("<" + tag + ">");
        foreach (BaseEntity entity in g)
          sb.Append(entity.ToXml("mutatie"));
        sb.Append("</" + tag + ">");
        return sb.ToString();
      }
    }
    #endregion

    #region FromXml
    /// <summary>
    /// Appends to whatever the collection already holds; nothing is cleared first.
    /// </summary>
    public override void FromXml(Document d)
    {
      foreach (Node n in d.SelectNodes("mutaties/mutatie"))
      {
        Mutatie entity = new Mutatie();
        entity.FromXml(n);
        g.Add(entity);
      }
    }

    /// <summary>
    /// The path is relative to node, so only its direct "mutatie" children are read.
    /// </summary>
    public void FromXml(Node node)
    {
      foreach (Node n in node.SelectNodes("mutatie"))
      {
        Mutatie entity = new Mutatie();
        entity.FromXml(n);
        g.Add(entity);
      }
    }
    #endregion

    #region FromXmlItem
    /// <summary>
    /// Same as FromXml but reads "items/item" nodes.
    /// </summary>
    public override void FromXmlItem(Document d)
    {
      foreach (Node n in d.SelectNodes("items/item"))
      {
        Mutatie entity = new Mutatie();
        entity.FromXml(n);
        g.Add(entity);
      }
    }
    #endregion

    #region
    /// <summary>
    /// Null Debet values are skipped; an empty collection gives Money(0).
    /// </summary>
    public Money Debet
    {
      get
      {
        Money total = new Money(0);
        foreach (Mutatie entity in g)
        {
          if(entity.Debet != null)
            total += entity.Debet;
        }
        return total;
      }
    }

    public Money Credit
    {
      get
      {
        Money total = new Money(0);
        foreach (Mutatie entity in g)
        {
          if (entity.Credit != null)
            total += entity.Credit;
        }
        return total;
      }
    }

    public override BaseEntity CreateSingle()
    {
      return new Mutatie();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Values are gathered in a UniqueIntCollection and returned as IntCollection.
    /// </summary>
    public IntCollection Prios
    {
      get
      {
        UniqueIntCollection prios = new UniqueIntCollection();
        foreach (Mutatie m in g)
          prios.Add(m.Prio);
        return prios;
      }
    }

    public void SetValutas(string valuta)
    {
      foreach (Mutatie m in g)
        m.SetValutas(valuta);
    }

    public IntCollection Boekjaren
    {
      get
      {
        UniqueIntCollection boekjaren = new UniqueIntCollection();
        foreach (Mutatie m in g)
          boekjaren.Add(m.Boekjaar);
        return boekjaren;
      }
    }

    public StringCollection Guids
    {
      get
      {
        UniqueStringCollection guids = new UniqueStringCollection();
        foreach (Mutatie m in g)
          guids.Add(m.Guid);
        return guids;
      }
    }

    /// <summary>
    /// Each code joins RekNr and TgrNr with " - ", for example RekNr 1000 and TgrNr 5 give "1000 -
    /// 5".
    /// </summary>
    public StringCollection Codes
    {
      get
      {
        UniqueStringCollection codes = new UniqueStringCollection();
        foreach (Mutatie m in g)
          codes.Add(m.RekNr + " - " + m.TgrNr);
        return codes;
      }
    }



    /// <summary>
    /// The account code is Rek.Code when Rek is set, otherwise RekNr. The first entity sets the
    /// reference code. The result is true as soon as a later code differs by !=. Empty or one-item
    /// collections give false. If the first code is null, the next entity's code becomes the
    /// reference instead.
    /// </summary>
    public bool MultiRek
    {
      get
      {
        B36 rekNr = null;
        foreach (Mutatie m in g)
        {
          if (rekNr == null)
          {
            if(m.Rek != null)
              rekNr = m.Rek.Code;
            else
              rekNr = m.RekNr;
          }
          else
          {
            B36 code;
            if (m.Rek != null)
              code = m.Rek.Code;
            else
              code = m.RekNr;

            if (code != rekNr)
              return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Unlike Debet and Credit, Bedrag is added without a null check.
    /// </summary>
    public Money Saldo
    {
      get
      {
        Money saldo = new Money(0);
        foreach (Mutatie m in g)
          saldo += m.Bedrag;
        return saldo;
      }
    }

    /// <summary>
    /// Only BoekNr values greater than zero are collected.
    /// </summary>
    public IntCollection Boeknummers
    {
      get
      {
        UniqueIntCollection boeknummers = new UniqueIntCollection();
        foreach (Mutatie m in g)
          if (m.BoekNr > 0)
            boeknummers.Add(m.BoekNr);
        return boeknummers;
      }
    }

    #endregion

    public override object this[string entityName]
    {
      get
      {
        string entityNameLocal = entityName;
        string[] splitted = entityName.Split(".".ToCharArray());

        // Eerste element aan de index bijplakken
        int index = 0;
        // For "3.subtotaal.Bedrag", index becomes 3, entityNameLocal becomes "subtotaal.Bedrag"
        // and splitted[0] becomes "subtotaal". Without a numeric prefix, index stays 0.
        if (Conversions.IsNumeric(splitted[0]))
        {
          index = Conversions.StringToInt(splitted[0]);
          int startIndex = splitted[0].Length + 1;
          // For the name "3", startIndex is 2 but the length is 1, so the remainder becomes an
          // empty string.
          if (entityNameLocal.Length >= startIndex)
            entityNameLocal = entityNameLocal.Substring(splitted[0].Length + 1);
          else
            entityNameLocal = "";
          splitted = entityNameLocal.Split(".".ToCharArray());
        }

        // Speciale constructen
        switch (splitted[0])
        {
          case "subtotaal":
            {
              object result = null;
              // Subtotalen moeten opgeteld worden
              for (int i = index; i >= 0 && i < g.Count; i--)
              {
                // Substring(10) drops "subtotaal." and leaves the field name, for example
                // "Bedrag". Only Money results are added; if none are Money, the result stays
                // null.
                object lResult = g[i][entityNameLocal.Substring(10)];
                if (lResult is Money)
                {
                  if (result == null)
                    result = new Money(0);
                  ((Money)result).Value += ((Money)lResult).Value;
                }
              }
              return result;
            }
          case "multirek":
            return MultiRek;
          default:
            // The original entityName, including any numeric prefix, is passed on.
            return base[entityName];
        }
      }
    }
  }
}
