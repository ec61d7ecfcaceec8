/*
 * Derives the money figures of one invoice line from the stored price, VAT rate, discount,
 * quantity and price unit. The figures are also exposed by lowercase name through the string
 * indexer. A line of type Begin_van_sectie returns zero for every figure. PrijsIncBTW decides
 * whether the stored price includes VAT, and the line totals multiply the unit figures by quantity
 * only for Artikel lines, rounding with Money.Round.
 */
using System;
using MelriNor.Xml;
using CommonTypes.Entities;

namespace CommonTypes.Entities
{
  [Serializable]
  public class FactuurRegel : FactuurRegelBase
  {
    /// <summary>
    /// Removes VAT from an inclusive price: 121 at 21 percent gives 121 / 1.21 = 100. An exclusive
    /// price is returned unchanged.
    /// </summary>
    public Money PrijsExclBtw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        if (Prijs == null)
          return new Money(0.0M);
        if (PrijsIncBTW)
          return (Prijs / (1 + (BTWPercentage / 100)));
        return Prijs;
      }
    }

    /// <summary>
    /// Adds VAT to an exclusive price: 100 at 21 percent gives 121.
    /// </summary>
    public Money PrijsInclBtw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        if (Prijs == null)
          return new Money(0.0M);
        if (PrijsIncBTW)
          return Prijs;
        return Prijs * (1 + (BTWPercentage / 100));
      }
    }

    public Money Btw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        if (PrijsExclBtw == null)
          return new Money(0.0M);
        return (PrijsInclBtw - PrijsExclBtw);
      }
    }

    /// <summary>
    /// KortingBedrag takes priority over KortingPercentage. A percentage discount equals
    /// PrijsExclBtw times the percentage, so 100 at 10 percent gives 100 - 90 = 10. A fixed amount
    /// is returned as is.
    /// </summary>
    public Money KortingExclBtw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        Money korting = KortingBedrag;
        if (korting == null && KortingPercentage != null)
          korting = PrijsExclBtw - (PrijsExclBtw * (1 - (KortingPercentage / 100)));
        if (korting != null)
          return korting;
        return new Money(0.0M);
      }
    }

    /// <summary>
    /// Same rule on the inclusive price: 121 at 10 percent gives 12.10, so KortingBtw becomes 2.10.
    /// With a fixed KortingBedrag, both discount properties return the same amount, so KortingBtw
    /// is zero.
    /// </summary>
    public Money KortingInclBtw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        Money korting = KortingBedrag;
        if (korting == null && KortingPercentage != null)
          return PrijsInclBtw - (PrijsInclBtw * (1 - (KortingPercentage / 100)));
        if (korting != null)
          return korting;
        return new Money(0.0M);
      }
    }

    public Money KortingBtw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        return (KortingInclBtw - KortingExclBtw);
      }
    }

    public Money PrijsInclKortingInclBtw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        return PrijsInclBtw - KortingInclBtw;
      }
    }

    public Money PrijsInclKortingExclBtw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        if (PrijsExclBtw == null)
          return new Money(0.0M);
        return PrijsExclBtw - KortingExclBtw;
      }
    }

    /// <summary>
    /// Unit price times quantity, divided by PrijsPer when PrijsPer is above 1. For example, a
    /// price of 5 per 100 with quantity 250 gives 5 * 250 / 100 = 12.50. Non-Artikel lines, or a
    /// null quantity, keep the unit price as the total.
    /// </summary>
    public Money RegelTotaalExclKortingExclBtw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        Money val = PrijsExclBtw;
        if (Type == (int)FactuurRegelType.Artikel && Aantal != null)
        {
          val = val * Aantal;
          if (PrijsPer != null && PrijsPer > 1.0M)
            val /= PrijsPer;
        }
        return val.Round();
      }
    }

    public Money RegelTotaalInclKortingExclBtw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        Money val = PrijsInclKortingExclBtw;
        if (Type == (int)FactuurRegelType.Artikel && Aantal != null)
        {
          val = val * Aantal;
          if (PrijsPer != null && PrijsPer > 1.0M)
            val /= PrijsPer;
        }
        return val.Round();
      }
    }

    /// <summary>
    /// For exclusive prices, the total is the rounded exclusive total plus RegelBtw, so VAT is
    /// computed on the line total. For inclusive prices, the inclusive unit price is multiplied out
    /// directly. This property and RegelBtw call each other only in opposite PrijsIncBTW branches,
    /// which stops them recursing endlessly; keep that split when changing either one.
    /// </summary>
    public Money RegelTotaalInclKortingInclBtw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        if (!PrijsIncBTW)
          return RegelTotaalInclKortingExclBtw + RegelBtw;
        Money val = PrijsInclKortingInclBtw;
        if (Type == (int)FactuurRegelType.Artikel && Aantal != null)
        {
          val = val * Aantal;
          if (PrijsPer != null && PrijsPer > 1.0M)
            val /= PrijsPer;
        }
        return val.Round();
      }
    }

    /// <summary>
    /// Exclusive case: a 200 total at 21 percent gives 42. Inclusive case: VAT is the difference
    /// between the two rounded totals, so excl plus VAT equals the inclusive total exactly.
    /// </summary>
    public Money RegelBtw
    {
      get
      {
        if (Type == (int)FactuurRegelType.Begin_van_sectie)
          return new Money(0.0M);
        if(!PrijsIncBTW)
          return (new Money((RegelTotaalInclKortingExclBtw.Value * (BTWPercentage / 100))).Round());
        return RegelTotaalInclKortingInclBtw - RegelTotaalInclKortingExclBtw;
      }
    }

    public override object this[string entityName]
    {
      get
      {
        switch (entityName)
        {
          case "prijsexclbtw":
            return PrijsExclBtw;
          case "prijsinclbtw":
            return PrijsInclBtw;
          case "btw":
            return Btw;
          case "kortingexclbtw":
            return KortingExclBtw;
          case "kortinginclbtw":
            return KortingInclBtw;
          case "kortingbtw":
            return KortingBtw;
          case "prijsinclkortinginclbtw":
            return PrijsInclKortingInclBtw;
          case "prijsinclkortingexclbtw":
            return PrijsInclKortingExclBtw;
          case "regeltotaalexclkortingexclbtw":
            return RegelTotaalExclKortingExclBtw;
          case "regeltotaalinclkortingexclbtw":
            return RegelTotaalInclKortingExclBtw;
          case "regeltotaalinclkortinginclbtw":
            return RegelTotaalInclKortingInclBtw;
          case "regelbtw":
            return RegelBtw;
          // Returns the stored PrijsIncBTW flag, not a money figure.
          case "btwinclusief":
            return PrijsIncBTW;
        }
        // A key of the form a/b splits at the first slash, reads this[a] as a Document and returns
        // the text of element b under its root. It returns null when that document is null, and a
        // value of another type throws InvalidCastException.
        if (entityName.Contains("/"))
        {
          int pos = entityName.IndexOf("/", StringComparison.OrdinalIgnoreCase);
          string attType = entityName.Substring(0, pos);
          string attName = entityName.Substring(pos + 1);
          Document doc = (Document)this[attType];
          if (doc != null)
            return doc.Root.GetText(attName);
          return null;
        }
        return base[entityName];
      }
    }

    public FactuurRegel() : base() { }
    public FactuurRegel(int id) : base(id) { }
  }
}
