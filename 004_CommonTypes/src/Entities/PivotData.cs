/*
 * Holds a list of BaseEntityCollection objects and presents them through the BaseEntityCollection
 * surface. Most base members are hidden with new so that they act on the inner list. Code that
 * holds a PivotData through a BaseEntityCollection reference therefore reaches the base versions
 * of those members. Only the overrides, such as the string indexer, ToString and the XML methods,
 * apply either way. Paths such as "1.naam" select an inner collection by position and pass the
 * rest of the key on to it.
 */
using System;
using System.Collections.Generic;

namespace CommonTypes.Entities
{
  public class PivotData : BaseEntityCollection
  {
    public List<BaseEntityCollection> List = new List<BaseEntityCollection>();

    /// <summary>
    /// Index of the last inner collection reached through the string indexer; an out-of-range
    /// lookup leaves it unchanged.
    /// </summary>
    public int Current;

    public new bool Loaded
    {
      get
      {
        return true;
      }
    }

    public new BaseEntityCollection this[int index]
    {
      get
      {
        return List[index];
      }
      set
      {
        List[index] = value;
      }
    }

    /// <summary>
    /// Answers "count" or "aantal" with the number of inner collections. Otherwise a leading
    /// numeric segment picks the collection and the remainder goes to that collection's own string
    /// indexer; without a numeric prefix the whole key goes to List[0]. Example: "2.naam" returns
    /// List[2]["naam"], "2" returns List[2] itself, and an index outside the list gives null.
    /// </summary>
    public override object this[string entityName]
    {
      get
      {
        if ((entityName == "count") || (entityName == "aantal"))
          return List.Count;
        string entity = entityName;
        string[] entityNames = entityName.Split(".".ToCharArray());
        int index = 0;
        if (MelriNor.Conversions.IsNumeric(entityNames[0]))
        {
          index = MelriNor.Conversions.StringToInt(entityNames[0]);
          // For a bare "2" the key is only one character long, so the check sets entity to empty
          // instead of calling Substring(2) past the end, which would throw.
          int l = entityNames[0].Length + 1;
          if (entity.Length >= l)
            entity = entity.Substring(entityNames[0].Length + 1);
          else
            entity = "";
        }
        if ((index >= 0) && (index < List.Count))
        {
          Current = index;
          if (entity.Length > 0)
            return List[index][entity];
          else
            return List[index];
        }
        return null;
      }
    }

    public new int Count
    {
      get
      {
        return List.Count;
      }
    }

    /// <summary>
    /// Skips a null array and null entries; a call with exactly one argument binds to the
    /// non-params Add below, which does not check for null.
    /// </summary>
    public void Add(params BaseEntityCollection[] items)
    {
      if (items != null)
      {
        foreach (BaseEntityCollection r in items)
          if (r != null)
            List.Add(r);
      }
    }

    public new void RemoveAt(int index)
    {
      List.RemoveAt(index);
    }
    public new void Add(BaseEntityCollection collection)
    {
      List.Add(collection);
    }
    public new void Clear()
    {
      List.Clear();
    }
    public new BaseEntity Find(int id)
    {
      return null;
    }
    public new BaseEntity Find(Predicate<BaseEntity> match)
    {
      return null;
    }
    public new MelriNor.Data.IntCollection IDs
    {
      get
      {
        MelriNor.Data.UniqueIntCollection uic = new MelriNor.Data.UniqueIntCollection();
        foreach (BaseEntityCollection bec in List)
          uic.Add(bec.IDs);
        return uic;
      }
    }
    /// <summary>
    /// Uses the default comparer, so List.Sort throws InvalidOperationException unless
    /// BaseEntityCollection is comparable; the Comparison overload avoids that requirement.
    /// </summary>
    public new void Sort()
    {
      List.Sort();
    }
    public new void Sort(Comparison<BaseEntityCollection> comparison)
    {
      List.Sort(comparison);
    }
    public new System.Collections.Generic.IEnumerator<BaseEntityCollection> GetEnumerator()
    {
      return List.GetEnumerator();
    }
    public new void MoveItem(int srcIndex, int destIndex)
    {
      throw new System.NotImplementedException("Not supported!");
    }

    public override string ToXml()
    {
      return "";
    }

    public override string ToXml(string tag)
    {
      return "";
    }

    public override string ToXml(string tag, MelriNor.Xml.Node root)
    {
      return "";
    }

    public override void FromXml(MelriNor.Xml.Document d)
    {
      throw new System.NotImplementedException("Not supported!");
    }

    public override void FromXmlItem(MelriNor.Xml.Document d)
    {
      throw new System.NotImplementedException("Not supported!");
    }

    public new int FindIndex(Predicate<BaseEntity> match)
    {
      return -1;
    }

    public new int FindIndex(int startIndex, Predicate<BaseEntity> match)
    {
      return -1;
    }

    public new int FindIndex(int startIndex, int count, Predicate<BaseEntity> match)
    {
      return -1;
    }

    /// <summary>
    /// Example: with three inner collections the result is the type name followed by "; 3 items".
    /// </summary>
    public override string ToString()
    {
      return GetType().ToString() + "; " + Count.ToString(System.Globalization.CultureInfo.InvariantCulture) + " items";
    }

    public new int Capacity
    {
      get
      {
        return List.Capacity;
      }
      set
      {
        List.Capacity = value;
      }
    }

    public override Index BuildIndex()
    {
      return null;
    }
    public new BaseEntity BinaryFind(int ID)
    {
      return null;
    }

    public new BaseEntity BinaryFind(BinaryFindDelegate bfd, object value)
    {
      return null;
    }

    private int BFD_ID(BaseEntity item, object value)
    {
      return item.ID.CompareTo((int)value);
    }
  }
}
