/*
 * Abstract source of string cells addressed by row, column and page. Subclasses supply RowCount,
 * ColCount, GetData, paging and date access. The base class builds rows, page text and an
 * emptiness test purely from those calls, passing activePage through unchanged.
 */
using MelriNor.Data;
using System;
using System.Text;

namespace CommonTypes.Data
{
  public abstract class TableDataContainer
  {
    public abstract int RowCount(int activePage);

    public abstract int ColCount(int activePage);

    public abstract string GetData(int row, int col, int activePage);

    public virtual string[] GetRow(int row, int activePage)
    {
      string[] res = new string[ColCount(activePage)];
      for (int i = 0; i < ColCount(activePage); i++)
      {
        res[i] = GetData(row, i, activePage);
      }

      return res;
    }

    /// <summary>
    /// Cells are appended with no separator, and newLine follows every row including the last: a
    /// 2x2 page a,b / c,d with "\n" gives "ab\ncd\n".
    /// </summary>
    public string GetPage(int activePage, string newLine)
    {
      StringBuilder sBuilder = new StringBuilder();

      int rows = RowCount(activePage);
      int cols = ColCount(activePage);

      for (int j = 0; j < rows; j++)
      {
        for (int i = 0; i < cols; i++)
        {
          sBuilder.Append(GetData(j, i, activePage));
        }
        sBuilder.Append(newLine);
      }

      return sBuilder.ToString();
    }

    /// <summary>
    /// Reads Length on each cell, so GetData must not return null here. A page with zero columns
    /// makes every row count as empty.
    /// </summary>
    public bool IsEmptyRow(int row, int activePage)
    {
      int Cols = ColCount(activePage);

      for (int i = 0; i < Cols; i++)
      {
        if (GetData(row, i, activePage).Length > 0)
        {
          return false;
        }
      }

      return true;
    }

    public abstract bool HasPages { get; }

    public abstract int Pages { get; }

    public abstract bool IsDateColumn(int row, int col, int activePage);

    public abstract DateTime GetDateTime(int row, int col, int activePage);
  }
}
