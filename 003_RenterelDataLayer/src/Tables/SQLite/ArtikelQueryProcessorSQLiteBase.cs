/*
 * Maps article-level query items onto SQLite column text for the [artikel] table. Each of the
 * three overrides switches on the item's ClauseEntity. Filters become a WHERE fragment string that
 * is returned to the caller, while sort and group items are appended to the command's OrderFields
 * or GroupFields lists. Any entity without a case here is handed to the QueryProcessor base, so
 * these switches only add article columns on top of the base mappings. The three switches are kept
 * by hand and do not cover the same set of entities.
 */
using MelriNor.Data;
using MelriNor.Xml;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQLite
{
  /// <summary>
  /// Abstract, so it is used only through a derived processor; it has no fields, and every method
  /// works solely on its arguments.
  /// </summary>
  abstract internal class ArtikelQueryProcessorSQLiteBase : QueryProcessor
  {
    /// <summary>
    /// Returns the WHERE text for one filter by pairing the mapped column with the clause's
    /// MatchType and Value through WhereClause. The last WhereClause argument is true for nummer,
    /// sortnumeriek, omschrijving, eenheid, leverancier, zoekcode, memo and extra1 to extra10. It
    /// is false for id, verkoopprijs, inkoopprijs, korting, omzetkaart, btwinclusief, voorraad,
    /// minvoorraad, bestelaantal and deleted. When adding a column, copy the flag of the existing
    /// column it most resembles. batchCmd is only passed on to the base.
    /// </summary>
    public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
    {
      switch (clause.Entity)
      {
        case ClauseEntity.ID:
          // The id column is referenced without brackets, here and in the two methods below, while
          // every other column is bracketed.
          return new WhereClause("[artikel].id", clause.MatchType, clause.Value, false).ToString();
        case ClauseEntity.ArtikelNummer:
          // Entity and column names differ in places: ArtikelNummer maps to nummer, and
          // OmzetKaartNr maps to omzetkaart.
          return new WhereClause("[artikel].[nummer]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.SortNumeriek:
          return new WhereClause("[artikel].[sortnumeriek]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Omschrijving:
          return new WhereClause("[artikel].[omschrijving]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.VerkoopPrijs:
          return new WhereClause("[artikel].[verkoopprijs]", clause.MatchType, clause.Value, false).ToString();
        case ClauseEntity.Korting:
          return new WhereClause("[artikel].[korting]", clause.MatchType, clause.Value, false).ToString();
        case ClauseEntity.Eenheid:
          return new WhereClause("[artikel].[eenheid]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.OmzetKaartNr:
          return new WhereClause("[artikel].[omzetkaart]", clause.MatchType, clause.Value, false).ToString();
        case ClauseEntity.BTWInclusief:
          return new WhereClause("[artikel].[btwinclusief]", clause.MatchType, clause.Value, false).ToString();
        case ClauseEntity.Voorraad:
          return new WhereClause("[artikel].[voorraad]", clause.MatchType, clause.Value, false).ToString();
        case ClauseEntity.InkoopPrijs:
          return new WhereClause("[artikel].[inkoopprijs]", clause.MatchType, clause.Value, false).ToString();
        case ClauseEntity.MinVoorraad:
          return new WhereClause("[artikel].[minvoorraad]", clause.MatchType, clause.Value, false).ToString();
        case ClauseEntity.BestelAantal:
          return new WhereClause("[artikel].[bestelaantal]", clause.MatchType, clause.Value, false).ToString();
        case ClauseEntity.Leverancier:
          return new WhereClause("[artikel].[leverancier]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.ZoekCode:
          return new WhereClause("[artikel].[zoekcode]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Deleted:
          return new WhereClause("[artikel].[deleted]", clause.MatchType, clause.Value, false).ToString();
        case ClauseEntity.Memo:
          return new WhereClause("[artikel].[memo]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Extra1:
          return new WhereClause("[artikel].[extra1]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Extra2:
          return new WhereClause("[artikel].[extra2]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Extra3:
          return new WhereClause("[artikel].[extra3]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Extra4:
          return new WhereClause("[artikel].[extra4]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Extra5:
          return new WhereClause("[artikel].[extra5]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Extra6:
          return new WhereClause("[artikel].[extra6]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Extra7:
          return new WhereClause("[artikel].[extra7]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Extra8:
          return new WhereClause("[artikel].[extra8]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Extra9:
          return new WhereClause("[artikel].[extra9]", clause.MatchType, clause.Value, true).ToString();
        case ClauseEntity.Extra10:
          return new WhereClause("[artikel].[extra10]", clause.MatchType, clause.Value, true).ToString();
        // Created and Modified have sort cases below but none here, so filtering on them, like any
        // other unmatched entity, is resolved by the base processor.
        default:
          return base.ProcessClauseEntity(clause, batchCmd);
      }
    }

    /// <summary>
    /// Adds one ORDER BY term per call to batchCmd.OrderFields. Example: ArtikelNummer with
    /// Direction.Descending appends "[artikel].[nummer] COLLATE NOCASE desc", while Voorraad
    /// ascending appends just "[artikel].[voorraad]".
    /// </summary>
    protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
    {
      // Stays empty for ascending or any other Direction value, which leaves SQLite's default
      // ascending order. The leading space keeps " desc" apart from the column text it is appended
      // to.
      string suffix = "";
      if (item.SortingOrder == Direction.Descending)
        suffix = " desc";
      switch (item.Entity)
      {
        case ClauseEntity.ID:
          batchCmd.OrderFields.Add("[artikel].id" + suffix);
          break;
        case ClauseEntity.ArtikelNummer:
          // COLLATE NOCASE makes SQLite compare ASCII letters case-insensitively, so "abc" and
          // "ABC" sort together. It must come before the direction keyword, which is why the
          // suffix is appended after it. The text columns, verkoopprijs and inkoopprijs get it;
          // the other columns are listed without a collation.
          batchCmd.OrderFields.Add("[artikel].[nummer] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.SortNumeriek:
          batchCmd.OrderFields.Add("[artikel].[sortnumeriek] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Omschrijving:
          batchCmd.OrderFields.Add("[artikel].[omschrijving] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.VerkoopPrijs:
          batchCmd.OrderFields.Add("[artikel].[verkoopprijs] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Korting:
          batchCmd.OrderFields.Add("[artikel].[korting]" + suffix);
          break;
        case ClauseEntity.Eenheid:
          batchCmd.OrderFields.Add("[artikel].[eenheid] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.OmzetKaartNr:
          batchCmd.OrderFields.Add("[artikel].[omzetkaart]" + suffix);
          break;
        case ClauseEntity.BTWInclusief:
          batchCmd.OrderFields.Add("[artikel].[btwinclusief]" + suffix);
          break;
        case ClauseEntity.Voorraad:
          batchCmd.OrderFields.Add("[artikel].[voorraad]" + suffix);
          break;
        case ClauseEntity.InkoopPrijs:
          batchCmd.OrderFields.Add("[artikel].[inkoopprijs] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.MinVoorraad:
          batchCmd.OrderFields.Add("[artikel].[minvoorraad]" + suffix);
          break;
        case ClauseEntity.BestelAantal:
          batchCmd.OrderFields.Add("[artikel].[bestelaantal]" + suffix);
          break;
        case ClauseEntity.Leverancier:
          batchCmd.OrderFields.Add("[artikel].[leverancier] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.ZoekCode:
          batchCmd.OrderFields.Add("[artikel].[zoekcode] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Deleted:
          batchCmd.OrderFields.Add("[artikel].[deleted]" + suffix);
          break;
        case ClauseEntity.Memo:
          batchCmd.OrderFields.Add("[artikel].[memo] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Extra1:
          batchCmd.OrderFields.Add("[artikel].[extra1] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Extra2:
          batchCmd.OrderFields.Add("[artikel].[extra2] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Extra3:
          batchCmd.OrderFields.Add("[artikel].[extra3] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Extra4:
          batchCmd.OrderFields.Add("[artikel].[extra4] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Extra5:
          batchCmd.OrderFields.Add("[artikel].[extra5] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Extra6:
          batchCmd.OrderFields.Add("[artikel].[extra6] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Extra7:
          batchCmd.OrderFields.Add("[artikel].[extra7] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Extra8:
          batchCmd.OrderFields.Add("[artikel].[extra8] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Extra9:
          batchCmd.OrderFields.Add("[artikel].[extra9] COLLATE NOCASE" + suffix);
          break;
        case ClauseEntity.Extra10:
          batchCmd.OrderFields.Add("[artikel].[extra10] COLLATE NOCASE" + suffix);
          break;
        // Created and Modified can only be sorted on in this class; the filter and group-by
        // switches send them to the base.
        case ClauseEntity.Created:
          batchCmd.OrderFields.Add("[artikel].[created]" + suffix);
          break;
        case ClauseEntity.Modified:
          batchCmd.OrderFields.Add("[artikel].[modified]" + suffix);
          break;
        default:
          base.ProcessOrderEntity(item, batchCmd);
          break;
      }
    }

    /// <summary>
    /// Appends bare column names to batchCmd.GroupFields. No COLLATE NOCASE is added, so grouping
    /// compares values with the column's own collation rather than the case-insensitive one used
    /// for sorting. As a result, text that differs only in case can land in separate groups.
    /// </summary>
    protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
    {
      switch (item.Entity)
      {
        case ClauseEntity.ID:
          batchCmd.GroupFields.Add("[artikel].id");
          break;
        case ClauseEntity.ArtikelNummer:
          batchCmd.GroupFields.Add("[artikel].[nummer]");
          break;
        case ClauseEntity.SortNumeriek:
          batchCmd.GroupFields.Add("[artikel].[sortnumeriek]");
          break;
        case ClauseEntity.Omschrijving:
          batchCmd.GroupFields.Add("[artikel].[omschrijving]");
          break;
        case ClauseEntity.VerkoopPrijs:
          batchCmd.GroupFields.Add("[artikel].[verkoopprijs]");
          break;
        case ClauseEntity.Korting:
          batchCmd.GroupFields.Add("[artikel].[korting]");
          break;
        case ClauseEntity.Eenheid:
          batchCmd.GroupFields.Add("[artikel].[eenheid]");
          break;
        case ClauseEntity.OmzetKaartNr:
          batchCmd.GroupFields.Add("[artikel].[omzetkaart]");
          break;
        case ClauseEntity.BTWInclusief:
          batchCmd.GroupFields.Add("[artikel].[btwinclusief]");
          break;
        case ClauseEntity.Voorraad:
          batchCmd.GroupFields.Add("[artikel].[voorraad]");
          break;
        case ClauseEntity.InkoopPrijs:
          batchCmd.GroupFields.Add("[artikel].[inkoopprijs]");
          break;
        case ClauseEntity.MinVoorraad:
          batchCmd.GroupFields.Add("[artikel].[minvoorraad]");
          break;
        case ClauseEntity.BestelAantal:
          batchCmd.GroupFields.Add("[artikel].[bestelaantal]");
          break;
        case ClauseEntity.Leverancier:
          batchCmd.GroupFields.Add("[artikel].[leverancier]");
          break;
        case ClauseEntity.ZoekCode:
          batchCmd.GroupFields.Add("[artikel].[zoekcode]");
          break;
        case ClauseEntity.Deleted:
          batchCmd.GroupFields.Add("[artikel].[deleted]");
          break;
        case ClauseEntity.Memo:
          batchCmd.GroupFields.Add("[artikel].[memo]");
          break;
        case ClauseEntity.Extra1:
          batchCmd.GroupFields.Add("[artikel].[extra1]");
          break;
        case ClauseEntity.Extra2:
          batchCmd.GroupFields.Add("[artikel].[extra2]");
          break;
        case ClauseEntity.Extra3:
          batchCmd.GroupFields.Add("[artikel].[extra3]");
          break;
        case ClauseEntity.Extra4:
          batchCmd.GroupFields.Add("[artikel].[extra4]");
          break;
        case ClauseEntity.Extra5:
          batchCmd.GroupFields.Add("[artikel].[extra5]");
          break;
        case ClauseEntity.Extra6:
          batchCmd.GroupFields.Add("[artikel].[extra6]");
          break;
        case ClauseEntity.Extra7:
          batchCmd.GroupFields.Add("[artikel].[extra7]");
          break;
        case ClauseEntity.Extra8:
          batchCmd.GroupFields.Add("[artikel].[extra8]");
          break;
        case ClauseEntity.Extra9:
          batchCmd.GroupFields.Add("[artikel].[extra9]");
          break;
        case ClauseEntity.Extra10:
          batchCmd.GroupFields.Add("[artikel].[extra10]");
          break;
        // Created, Modified and any other entity without a case are grouped by whatever the base
        // processor maps them to.
        default:
          base.ProcessGroupByEntity(item, batchCmd);
          break;
      }
    }
  }
}
