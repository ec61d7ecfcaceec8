/*
 * Serializable list of RapportLink entries that can be added to, cleared, counted and enumerated.
 */
using System;
using System.Collections.Generic;

namespace CommonTypes.Entities
{
  [Serializable]
  public class RapportLinkCollection : IEnumerable<RapportLink>
  {
    private List<RapportLink> List = new List<RapportLink>();

    /// <summary>
    /// Scans every entry and matches on Type and on Code by ==, so whether two distinct B36 objects
    /// with the same value match depends on how B36 defines that operator.
    /// </summary>
    public bool Contains(B36 code, int type)
    {
      foreach (RapportLink rl in List) { if (rl.Type == type && rl.Code == code) return true; }
      return false;
    }

    public void Add(RapportLink rl)
    {
      List.Add(rl);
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

    public IEnumerator<RapportLink> GetEnumerator()
    {
      return List.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return List.GetEnumerator();
    }
  }
}
