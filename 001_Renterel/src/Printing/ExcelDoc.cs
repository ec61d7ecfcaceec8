using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using CommonTypes.Printing;

namespace Renterel.Printing
{
    using Jxl = CSharpJExcel.Jxl;

    /// <summary>
    /// Look of one spreadsheet cell as ReportViewExcel builds it from a report font.
    /// A null BGColor leaves the cell without background.
    /// </summary>
    public class XlsFormat
    {
        public string FontName = "Arial";
        public int FontSize = 10;
        public bool FontBold;
        public bool FontItalic;
        public Jxl.Format.Alignment alignment = Jxl.Format.Alignment.GENERAL;
        public Jxl.Format.Colour Color = Jxl.Format.Colour.BLACK;
        public Jxl.Format.Colour BGColor;
    }

    /// <summary>
    /// Writes report pages to an .xls workbook, one sheet per page; cells are addressed by the
    /// column and row the report gives. Create opens the file, Close writes it.
    /// </summary>
    public class ExcelDoc : IDisposable
    {
        protected Jxl.Write.WritableWorkbook Workbook;
        protected Jxl.Write.WritableSheet Sheet;
        Dictionary<string, Jxl.Write.WritableCellFormat> Formats = new Dictionary<string, Jxl.Write.WritableCellFormat>();

        public virtual string FileFilter { get { return "Excel bestanden|*.xls|Alle bestanden|*.*"; } }
        public virtual string Extension { get { return "xls"; } }

        public virtual void Create(string fileName)
        {
            Workbook = Jxl.Workbook.createWorkbook(new FileInfo(fileName));
            Formats.Clear();
        }

        public virtual void StartPage(Page p, int pageIdx)
        {
            Sheet = Workbook.createSheet("Pagina " + (pageIdx + 1).ToString(CultureInfo.InvariantCulture), pageIdx);
        }

        /// <summary>
        /// The palette colour nearest to c; def for a fully transparent colour.
        /// </summary>
        public Jxl.Format.Colour GetColourIndex(Color c, Jxl.Format.Colour def)
        {
            if (c.A == 0) return def;
            Jxl.Format.Colour best = def;
            int bestDist = int.MaxValue;
            foreach (Jxl.Format.Colour col in Jxl.Format.Colour.getAllColours())
            {
                Jxl.Format.RGB rgb = col.getDefaultRGB();
                int dr = rgb.getRed() - c.R, dg = rgb.getGreen() - c.G, db = rgb.getBlue() - c.B;
                int dist = dr * dr + dg * dg + db * db;
                if (dist < bestDist) { bestDist = dist; best = col; }
            }
            return best;
        }

        /// <summary>
        /// Text of a numeric data type that reads as a number becomes a number cell, anything else
        /// a text cell. The last '.' or ',' is taken as the decimal separator, so both "1.234,56"
        /// and "1,234.56" read as 1234.56. A width above 0 sets the column width in characters.
        /// </summary>
        public virtual void SetText(int col, int row, string text, XlsFormat fmt, string dataType, int width)
        {
            Jxl.Write.WritableCellFormat cf = GetFormat(fmt);
            string number = text.Trim();
            int sep = Math.Max(number.LastIndexOf('.'), number.LastIndexOf(','));
            if (sep >= 0) number = number.Substring(0, sep).Replace(".", "").Replace(",", "") + "." + number.Substring(sep + 1);
            double d;
            switch (dataType)
            {
                case "int":
                case "number":
                case "decimal":
                case "money":
                    if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    {
                        Sheet.addCell(new Jxl.Write.Number(col, row, d, cf));
                        break;
                    }
                    goto default;
                default:
                    Sheet.addCell(new Jxl.Write.Label(col, row, text, cf));
                    break;
            }
            if (width > 0) Sheet.setColumnView(col, width);
        }

        Jxl.Write.WritableCellFormat GetFormat(XlsFormat fmt)
        {
            string key = string.Join("|", fmt.FontName, fmt.FontSize, fmt.FontBold, fmt.FontItalic, fmt.alignment.GetHashCode(), fmt.Color.getValue(), fmt.BGColor == null ? -1 : fmt.BGColor.getValue());
            Jxl.Write.WritableCellFormat cf;
            if (Formats.TryGetValue(key, out cf)) return cf;
            Jxl.Write.WritableFont font = new Jxl.Write.WritableFont(Jxl.Write.WritableFont.createFont(fmt.FontName), fmt.FontSize, fmt.FontBold ? Jxl.Write.WritableFont.BOLD : Jxl.Write.WritableFont.NO_BOLD, fmt.FontItalic);
            font.setColour(fmt.Color);
            cf = new Jxl.Write.WritableCellFormat(font);
            cf.setAlignment(fmt.alignment);
            if (fmt.BGColor != null) cf.setBackground(fmt.BGColor);
            Formats[key] = cf;
            return cf;
        }

        public virtual void Close()
        {
            Workbook.write();
            Workbook.close();
            Workbook = null;
        }

        public void Dispose()
        {
            if (Workbook != null) Workbook.close();
            Workbook = null;
        }
    }
}
