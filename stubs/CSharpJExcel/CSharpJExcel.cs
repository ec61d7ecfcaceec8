// Replacement for CSharpJExcel (the C# port of Java Excel API), an outside library that can't be
// had from any package registry. Written from its callers (Report/ReportViewExcel.cs and
// Printing/ExcelDoc.cs): only the members they use, with the work handed to NPOI's HSSF (.xls).
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace CSharpJExcel.Jxl
{
    public static class Workbook
    {
        public static Write.WritableWorkbook createWorkbook(FileInfo file) { return new Write.WritableWorkbook(file); }
    }
}

namespace CSharpJExcel.Jxl.Format
{
    /// <summary>
    /// Only four alignments exist in this stub: GENERAL, LEFT, CENTRE and RIGHT. The jxl Alignment
    /// class also has FILL and JUSTIFY.
    /// </summary>
    public class Alignment
    {
        public static readonly Alignment GENERAL = new Alignment(HorizontalAlignment.General);
        public static readonly Alignment LEFT = new Alignment(HorizontalAlignment.Left);
        public static readonly Alignment CENTRE = new Alignment(HorizontalAlignment.Center);
        public static readonly Alignment RIGHT = new Alignment(HorizontalAlignment.Right);
        internal readonly HorizontalAlignment value;
        Alignment(HorizontalAlignment value) { this.value = value; }
    }

    public class RGB
    {
        readonly int r, g, b;
        internal RGB(int r, int g, int b) { this.r = r; this.g = g; this.b = b; }
        public int getRed() { return r; }
        public int getGreen() { return g; }
        public int getBlue() { return b; }
    }

    /// <summary>
    /// The colours of the default .xls palette; the value is the palette index.
    /// </summary>
    public class Colour
    {
        static readonly List<Colour> all = new List<Colour>();
        public static readonly Colour BLACK = new Colour(8, 0, 0, 0);
        public static readonly Colour WHITE = new Colour(9, 255, 255, 255);
        public static readonly Colour RED = new Colour(10, 255, 0, 0);
        public static readonly Colour BRIGHT_GREEN = new Colour(11, 0, 255, 0);
        public static readonly Colour BLUE = new Colour(12, 0, 0, 255);
        public static readonly Colour YELLOW = new Colour(13, 255, 255, 0);
        public static readonly Colour PINK = new Colour(14, 255, 0, 255);
        public static readonly Colour TURQUOISE = new Colour(15, 0, 255, 255);
        public static readonly Colour DARK_RED = new Colour(16, 128, 0, 0);
        public static readonly Colour GREEN = new Colour(17, 0, 128, 0);
        public static readonly Colour DARK_BLUE = new Colour(18, 0, 0, 128);
        public static readonly Colour DARK_YELLOW = new Colour(19, 128, 128, 0);
        public static readonly Colour VIOLET = new Colour(20, 128, 0, 128);
        public static readonly Colour TEAL = new Colour(21, 0, 128, 128);
        public static readonly Colour GREY_25_PERCENT = new Colour(22, 192, 192, 192);
        public static readonly Colour GREY_50_PERCENT = new Colour(23, 128, 128, 128);
        readonly int value;
        readonly RGB rgb;
        Colour(int value, int r, int g, int b) { this.value = value; rgb = new RGB(r, g, b); all.Add(this); }
        public int getValue() { return value; }
        public RGB getDefaultRGB() { return rgb; }
        /// <summary>
        /// Gives only the 16 colours declared above, in declaration order. The jxl Colour class
        /// declares many more palette colours, and it returns those as well.
        /// </summary>
        public static Colour[] getAllColours() { return all.ToArray(); }
    }
}

namespace CSharpJExcel.Jxl.Write
{
    using CSharpJExcel.Jxl.Format;

    public class WritableWorkbook
    {
        readonly FileInfo file;
        internal readonly HSSFWorkbook book = new HSSFWorkbook();
        internal readonly Dictionary<WritableCellFormat, ICellStyle> styles = new Dictionary<WritableCellFormat, ICellStyle>();
        internal WritableWorkbook(FileInfo file) { this.file = file; }

        public WritableSheet createSheet(string name, int index)
        {
            WritableSheet s = new WritableSheet(this, book.CreateSheet(name));
            book.SetSheetOrder(name, index);
            return s;
        }

        public void write()
        {
            using (FileStream fs = new FileStream(file.FullName, FileMode.Create, FileAccess.Write)) book.Write(fs);
        }

        public void close() { book.Close(); }
    }

    public class WritableSheet
    {
        readonly WritableWorkbook wb;
        readonly ISheet sheet;
        internal WritableSheet(WritableWorkbook wb, ISheet sheet) { this.wb = wb; this.sheet = sheet; }

        public void addCell(WritableCell c)
        {
            IRow row = sheet.GetRow(c.row) ?? sheet.CreateRow(c.row);
            ICell cell = row.GetCell(c.column) ?? row.CreateCell(c.column);
            if (c is Number) cell.SetCellValue(((Number)c).value);
            else cell.SetCellValue(((Label)c).contents);
            if (c.format != null) cell.CellStyle = c.format.ToStyle(wb);
        }

        /// <summary>
        /// Width in characters.
        /// </summary>
        public void setColumnView(int col, int width) { sheet.SetColumnWidth(col, width * 256); }
    }

    public abstract class WritableCell
    {
        internal readonly int column, row;
        internal readonly WritableCellFormat format;
        protected WritableCell(int c, int r, WritableCellFormat st) { column = c; row = r; format = st; }
    }

    public class Label : WritableCell
    {
        internal readonly string contents;
        public Label(int c, int r, string cont, WritableCellFormat st) : base(c, r, st) { contents = cont; }
    }

    public class Number : WritableCell
    {
        internal readonly double value;
        public Number(int c, int r, double val, WritableCellFormat st) : base(c, r, st) { value = val; }
    }

    public class WritableFont
    {
        public class FontName { internal readonly string name; internal FontName(string name) { this.name = name; } }
        public class BoldStyle { internal readonly bool bold; internal BoldStyle(bool bold) { this.bold = bold; } }
        public static readonly BoldStyle NO_BOLD = new BoldStyle(false);
        public static readonly BoldStyle BOLD = new BoldStyle(true);
        public static FontName createFont(string name) { return new FontName(name); }

        internal readonly FontName name;
        internal readonly int size;
        internal readonly BoldStyle bold;
        internal readonly bool italic;
        internal Colour colour = Colour.BLACK;
        public WritableFont(FontName fn, int ps, BoldStyle bs, bool it) { name = fn; size = ps; bold = bs; italic = it; }
        public void setColour(Colour c) { colour = c; }
    }

    public class WritableCellFormat
    {
        readonly WritableFont font;
        Alignment alignment = Alignment.GENERAL;
        Colour background;
        public WritableCellFormat(WritableFont font) { this.font = font; }
        public void setAlignment(Alignment a) { alignment = a; }
        public void setBackground(Colour c) { background = c; }

        /// <summary>
        /// One style per format object, made on first use: a .xls file holds at most 4000 styles.
        /// </summary>
        internal ICellStyle ToStyle(WritableWorkbook wb)
        {
            ICellStyle st;
            if (wb.styles.TryGetValue(this, out st)) return st;
            IFont f = wb.book.CreateFont();
            f.FontName = font.name.name;
            f.FontHeightInPoints = font.size;
            f.IsBold = font.bold.bold;
            f.IsItalic = font.italic;
            f.Color = (short)font.colour.getValue();
            st = wb.book.CreateCellStyle();
            st.SetFont(f);
            st.Alignment = alignment.value;
            if (background != null)
            {
                st.FillForegroundColor = (short)background.getValue();
                st.FillPattern = FillPattern.SolidForeground;
            }
            wb.styles[this] = st;
            return st;
        }
    }
}
