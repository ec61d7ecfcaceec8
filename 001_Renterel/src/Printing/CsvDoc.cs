/*
 * Collects cells in memory as a grid of rows and writes them on Close as one UTF-8 file, values
 * split by ';' and rows ended by CRLF. Create must come first, since it sets the file name and
 * starts an empty grid. StartPage moves the row offset so each page's row 0 lands below all rows
 * already held, and SetText grows the grid with empty strings up to the cell it sets.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using CommonTypes.Printing;

namespace Renterel.Printing
{
    /// <summary>
    /// Same cells as ExcelDoc, written as one CSV file (separator ';'): each page continues below
    /// the rows of the previous one. Formats and widths are not kept.
    /// </summary>
    public class CsvDoc : ExcelDoc
    {
        string FileName;
        List<List<string>> Rows;
        int RowOffset;

        public override string FileFilter { get { return "CSV bestanden|*.csv|Alle bestanden|*.*"; } }
        public override string Extension { get { return "csv"; } }

        public override void Create(string fileName)
        {
            FileName = fileName;
            Rows = new List<List<string>>();
        }

        public override void StartPage(Page p, int pageIdx)
        {
            // With 3 rows held, the new page's row 0 becomes grid row 3.
            RowOffset = Rows.Count;
        }

        public override void SetText(int col, int row, string text, XlsFormat fmt, string dataType, int width)
        {
            row += RowOffset;
            while (Rows.Count <= row) Rows.Add(new List<string>());
            List<string> r = Rows[row];
            while (r.Count <= col) r.Add("");
            r[col] = text;
        }

        public override void Close()
        {
            StringBuilder sb = new StringBuilder();
            foreach (List<string> r in Rows)
            {
                for (int i = 0; i < r.Count; i++)
                {
                    if (i > 0) sb.Append(';');
                    string s = r[i];
                    // A value holding ';', a quote or a line break is quoted with inner quotes
                    // doubled: a"b is written as "a""b".
                    if (s.IndexOfAny(new char[] { ';', '"', '\r', '\n' }) >= 0) s = "\"" + s.Replace("\"", "\"\"") + "\"";
                    sb.Append(s);
                }
                sb.Append("\r\n");
            }
            File.WriteAllText(FileName, sb.ToString(), Encoding.UTF8);
        }
    }
}
