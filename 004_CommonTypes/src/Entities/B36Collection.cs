/*
 * Keeps B36 values in a list that can be added to singly or from another collection, enumerated,
 * sorted and searched. Contains scans every item and compares Value, while BinaryFind halves the
 * range by CompareTo and so needs Sort to have run first. UniqueB36Collection overrides the
 * single-item Add to skip items the list already contains, and the collection-merging Add goes
 * through that override too.
 */
using System;
using System.Collections.Generic;
using MelriNor.Data;

namespace CommonTypes.Entities
{
  public class B36Collection : IEnumerable<B36>
  {
    /// <summary>
    /// Protected so that UniqueB36Collection can check membership directly before adding.
    /// </summary>
    protected List<B36> List = new List<B36>();

    public B36Collection()
    { }

    public B36Collection(B36 item)
    {
      Add(item);
    }

    public virtual void Add(B36 item)
    {
      List.Add(item);
    }

    public void Add(B36Collection items)
    {
      foreach (B36 b in items)
        Add(b);
    }

    public void Clear()
    {
      List.Clear();
    }

    public int Count
    {
      get
      {
        return List.Count;
      }
    }

    /// <summary>
    /// Builds a new LongCollection on every read, so adding to the result does not change this
    /// collection.
    /// </summary>
    public LongCollection Values
    {
      get
      {
        LongCollection lc = new LongCollection();
        foreach (B36 b in List)
          lc.Add(b.Value);
        return lc;
      }
    }

    public bool Contains(B36 value)
    {
      foreach (B36 b in List)
        if (b.Value == value.Value)
          return true;
      return false;
    }

    public override string ToString()
    {
      StringCollection sc = new StringCollection();
      foreach (B36 b in List)
        sc.Add(b.ToString());
      return sc.ToString();
    }

    #region IEnumerable<B36> Members

    public IEnumerator<B36> GetEnumerator()
    {
      return List.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return List.GetEnumerator();
    }

    #endregion

    public void Sort()
    {
      List.Sort();
    }

    /// <summary>
    /// Narrows the half-open range [indexLower, indexUpper) while at least five items remain, then
    /// scans what is left; gives null when nothing compares equal, including on an empty list.
    /// Example with 10 items: mid is 5; if item 5 is greater, the upper bound becomes 5 and mid 2;
    /// if item 2 is smaller, the lower bound becomes 2 and indices 2 to 4 are scanned.
    /// </summary>
    public B36 BinaryFind(B36 value)
    {
      int indexLower = 0;
      int indexUpper = List.Count;

      while ((indexUpper - indexLower) >= 5)
      {
        int indexMid = (indexLower + indexUpper) / 2;
        int compareResult = List[indexMid].CompareTo(value);
        if (compareResult == 0)
          return List[indexMid];
        else
          if (compareResult > 0)
            indexUpper = indexMid;
          else
            indexLower = indexMid;
      }
      for (int indexMid = indexLower; indexMid < indexUpper; ++indexMid)
        if (List[indexMid].CompareTo(value) == 0)
          return List[indexMid];
      return null;
    }
  }

  public class UniqueB36Collection : B36Collection
  {
    public override void Add(B36 item)
    {
      if (!List.Contains(item))
        base.Add(item);
    }
  }
}
