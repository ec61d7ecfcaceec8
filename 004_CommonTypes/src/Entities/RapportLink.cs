/*
 * Serializable link holding a RapportId, Type, Rank and B36 Code; the two-argument constructor
 * sets only Type and Code.
 */
using System;

namespace CommonTypes.Entities
{
  [Serializable]
  public class RapportLink
  {
    public int RapportId;
    public int Type;
    public int Rank;
    public B36 Code;

    public RapportLink()
    { }

    public RapportLink(int type, B36 code)
    {
      Type = type;
      Code = code;
    }
  }
}
