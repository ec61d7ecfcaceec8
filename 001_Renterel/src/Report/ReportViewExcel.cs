/*
 * Implements a print engine that exports a report to a spreadsheet file instead of drawing it.
 * During the run it records pages, fonts and drawing commands in the same prms layout as
 * PrintCmdListProcessor. On the last Done call it opens the target file, writes every recorded
 * page, closes the file and offers the result to the user. Only TextOut commands produce output:
 * their x and y are parsed as whole column and row numbers, and the current font, colours and
 * alignment become a cell format. The output writer is the ExcelDoc held in Excel, which
 * subclasses can replace.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Renterel.Printing;
using Renterel.Forms.UtilForms;
using CommonTypes;
using CommonTypes.Printing;

namespace Renterel.Report
{
    using Jxl = CSharpJExcel.Jxl;

    /// <summary>
    /// DrawPage reads parameters by index, so it depends on the order in which this class's own
    /// TextOut writes them.
    /// </summary>
    public class ReportViewExcel : IPrintEngine, IDisposable
    {
        /// <summary>
        /// Writer for the output file. It is created in the constructor, can be replaced by
        /// subclasses for other formats, and is disposed with this object.
        /// </summary>
        protected ExcelDoc Excel;
        /// <summary>
        /// Owner of the save dialog and of the export dialog shown after writing.
        /// </summary>
        protected Form OwnerForm;
        /// <summary>
        /// Target path. It stays empty until InitializeEngine sets it.
        /// </summary>
        public string _fileName = "";
        MelriNor.Data.UniqueStringCollection EmbeddedFonts = new MelriNor.Data.UniqueStringCollection();
        public Dictionary<int, Fnt> Fonts = new Dictionary<int, Fnt>();
        public List<Page> Pages = new List<Page>();
        public float dpiY = 72;
        public ReportViewExcel(Form owner)
        {
            Excel = new ExcelDoc();
            OwnerForm = owner;
        }
        ~ReportViewExcel() { Dispose(false); }
        public void Init(Rectangle pageBounds)
        {
            // pageBounds is not used, because the spreadsheet has no page geometry.
            Pages = new List<Page>();
            Fonts = new Dictionary<int, Fnt>();
        }
        public void Init(bool first, string title)
        {
            // Only the first part of a run clears state. Later parts append their pages to the
            // same list, so all of them end up in one file.
            if (first) Init(Rectangle.Empty);
        }
        /// <summary>
        /// The file to write: defaultFileName when given, else one the user chooses (false on
        /// cancel).
        /// </summary>
        public bool InitializeEngine(string key, int copies, PrintCmdList commands, Form formParent, bool useDefaults, string defaultFileName)
        {
            // copies, commands and useDefaults play no part in exporting. key is passed on as the
            // printer name, which the other overload does not use either.
            return InitializeEngine(key, formParent, defaultFileName);
        }
        public bool InitializeEngine(string printerName, Form formParent, string defaultFileName)
        {
            // A null default is treated like an empty one. Any non-empty name is accepted as it
            // is, without a dialog.
            _fileName = defaultFileName ?? "";
            if (_fileName.Length > 0) return true;
            SaveFileDialog dlgfile = new SaveFileDialog();
            dlgfile.AddExtension = true;
            // Extension and filter come from the current writer, so a subclass that replaces Excel
            // gets its own file type in the dialog.
            dlgfile.DefaultExt = Excel.Extension;
            dlgfile.Filter = Excel.FileFilter;
            // The dialog is owned by OwnerForm from the constructor, not by formParent.
            bool ok = dlgfile.ShowDialog(OwnerForm) == DialogResult.OK;
            // On cancel, _fileName keeps its empty value and false is returned.
            if (ok) _fileName = dlgfile.FileName;
            dlgfile.Dispose();
            return ok;
        }
        public bool CustomRG(string key, CommonTypes.Entities.BaseEntityCollection data, CommonTypes.Entities.Template t)
        {
            // Declines every request, returning false whatever key, data and template are given.
            return false;
        }
        public IPrintEngine GetEngine(string defaultFileName)
        {
            // The same instance serves every request, and defaultFileName is not used here.
            return this;
        }
        /// <summary>
        /// At the end of the run the recorded pages are written to _fileName, after which the
        /// user may have the file shown.
        /// </summary>
        public virtual bool Done(bool last)
        {
            // Earlier parts of a multi-part run write nothing; all output is held until the last
            // one.
            if (!last) return true;
            Excel.Create(_fileName);
            // Pages are written in recording order, and each page's index is passed to the writer.
            for (int i = 0; i < Pages.Count; i++) DrawPage(Pages[i], i);
            Excel.Close();
            // The progress feedback is closed before the export dialog opens.
            App.Current.CloseProgressFeedback();
            dlgOpenExport.ShowFor(OwnerForm, "Exporteren", _fileName);
            return true;
        }
        /// <summary>
        /// Nothing to finish per page, since pages are written only in Done.
        /// </summary>
        public void EndPage(string medium) { }
        public void SetPrinter(string name) { }
        public void StartPage(float PageCX, float PageCY, PageOrientation orientation, string title, string medium, Dictionary<string, string> attributes)
        {
            Page p = new Page();
            p.cx = PageCX;
            p.cy = PageCY;
            p.PageOrientation = orientation;
            p.Title = title;
            Pages.Add(p);
        }
        public void AddFont(int FontIndex, string Name, float Height, float Width, bool Bold, bool Italic, bool Underline, bool Strikethrough, string medium)
        {
            Fnt f = new Fnt();
            f.Name = Name;
            f.Height = Height;
            f.Italic = Italic;
            f.Underline = Underline;
            f.Strikethrough = Strikethrough;
            f.Bold = Bold;
            f.Width = Width;
            // A repeated index replaces the earlier font.
            Fonts[FontIndex] = f;
        }
        public void SetFont(int FontIndex, string medium)
        {
            Command c = new Command();
            c.cmd = "SetFont";
            c.prms.Add(FontIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(medium);
            // Appends to the last page, so StartPage must have been called. With no page,
            // Pages.Count - 1 is -1 and the indexer throws.
            Pages[Pages.Count - 1].cmds.Add(c);
        }
        public bool HasFont(int FontIndex) { return Fonts.ContainsKey(FontIndex); }
        /// <summary>
        /// Stores prms in the layout DrawPage reads back: 0-1 position, 4 align, 5 text, 6-9 colour
        /// R, G, B, A, 11 dataType, 12-15 background R, G, B, A, 16 colWidth.
        /// </summary>
        public void TextOut(float x, float y, float cx, float cy, string align, Color color, string text, CommonTypes.Printing.TextFormatFlags tff, string dataType, Color bgColor, int colWidth, string medium, float rotate)
        {
            Command c = new Command();
            c.cmd = "TextOut";
            c.prms.Add(MelriNor.Conversions.FloatToString(x));
            c.prms.Add(MelriNor.Conversions.FloatToString(y));
            c.prms.Add(MelriNor.Conversions.FloatToString(cx));
            c.prms.Add(MelriNor.Conversions.FloatToString(cy));
            c.prms.Add(align);
            c.prms.Add(text);
            c.prms.Add(color.R.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.G.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.B.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.A.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(((int)tff).ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(dataType);
            c.prms.Add(bgColor.R.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(bgColor.G.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(bgColor.B.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(bgColor.A.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(colWidth.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(medium);
            c.prms.Add(MelriNor.Conversions.FloatToString(rotate));
            Pages[Pages.Count - 1].cmds.Add(c);
        }
        /// <summary>
        /// Recorded like the other engines, although DrawPage produces no output for DrawLine,
        /// FillRectangle, DrawImage, DrawBarcode or DrawCircle.
        /// </summary>
        public void DrawLine(float sx, float sy, float ex, float ey, Color color, float linewidth, string medium, bool dashed)
        {
            Command c = new Command();
            c.cmd = "DrawLine";
            c.prms.Add(MelriNor.Conversions.FloatToString(sx));
            c.prms.Add(MelriNor.Conversions.FloatToString(sy));
            c.prms.Add(MelriNor.Conversions.FloatToString(ex));
            c.prms.Add(MelriNor.Conversions.FloatToString(ey));
            c.prms.Add(MelriNor.Conversions.FloatToString(linewidth));
            c.prms.Add(color.R.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.G.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.B.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.A.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(medium);
            c.prms.Add(dashed ? "true" : "false");
            Pages[Pages.Count - 1].cmds.Add(c);
        }
        public void FillRectangle(float x, float y, float cx, float cy, Color color, string medium)
        {
            Command c = new Command();
            c.cmd = "FillRectangle";
            c.prms.Add(MelriNor.Conversions.FloatToString(x));
            c.prms.Add(MelriNor.Conversions.FloatToString(y));
            c.prms.Add(MelriNor.Conversions.FloatToString(cx));
            c.prms.Add(MelriNor.Conversions.FloatToString(cy));
            c.prms.Add(color.R.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.G.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.B.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.A.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(medium);
            Pages[Pages.Count - 1].cmds.Add(c);
        }
        public void DrawImage(float x, float y, float cx, float cy, string fileName, float sx, float sy, float scx, float scy, string medium, string align, bool keepAspectRatio)
        {
            Command c = new Command();
            c.cmd = "DrawImage";
            c.prms.Add(MelriNor.Conversions.FloatToString(x));
            c.prms.Add(MelriNor.Conversions.FloatToString(y));
            c.prms.Add(MelriNor.Conversions.FloatToString(cx));
            c.prms.Add(MelriNor.Conversions.FloatToString(cy));
            c.prms.Add(fileName);
            c.prms.Add(MelriNor.Conversions.FloatToString(sx));
            c.prms.Add(MelriNor.Conversions.FloatToString(sy));
            c.prms.Add(MelriNor.Conversions.FloatToString(scx));
            c.prms.Add(MelriNor.Conversions.FloatToString(scy));
            c.prms.Add(medium);
            c.prms.Add(align);
            c.prms.Add(keepAspectRatio ? "true" : "false");
            Pages[Pages.Count - 1].cmds.Add(c);
        }
        /// <summary>
        /// Kept only so the recorded page matches the command stream. DrawPage has no case for
        /// DrawCircle.
        /// </summary>
        public void DrawCircle(float x, float y, float cx, float cy, Color color, string medium, float lineWidth, bool fill)
        {
            Command c = new Command();
            c.cmd = "DrawCircle";
            c.prms.Add(MelriNor.Conversions.FloatToString(x));
            c.prms.Add(MelriNor.Conversions.FloatToString(y));
            c.prms.Add(MelriNor.Conversions.FloatToString(cx));
            c.prms.Add(MelriNor.Conversions.FloatToString(cy));
            c.prms.Add(color.R.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.G.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.B.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(color.A.ToString(System.Globalization.CultureInfo.InvariantCulture));
            c.prms.Add(medium);
            c.prms.Add(MelriNor.Conversions.FloatToString(lineWidth));
            c.prms.Add(fill ? "true" : "false");
            Pages[Pages.Count - 1].cmds.Add(c);
        }
        public void DrawBarcode(float x, float y, float cx, float cy, string text, float sx, float sy, float scx, float scy, string encoding, string medium)
        {
            Command c = new Command();
            c.cmd = "DrawBarcode";
            c.prms.Add(MelriNor.Conversions.FloatToString(x));
            c.prms.Add(MelriNor.Conversions.FloatToString(y));
            c.prms.Add(MelriNor.Conversions.FloatToString(cx));
            c.prms.Add(MelriNor.Conversions.FloatToString(cy));
            c.prms.Add(text);
            c.prms.Add(MelriNor.Conversions.FloatToString(sx));
            c.prms.Add(MelriNor.Conversions.FloatToString(sy));
            c.prms.Add(MelriNor.Conversions.FloatToString(scx));
            c.prms.Add(MelriNor.Conversions.FloatToString(scy));
            c.prms.Add(encoding);
            c.prms.Add(medium);
            Pages[Pages.Count - 1].cmds.Add(c);
        }
        /// <summary>
        /// Writes one recorded page. The writer starts a page for it, then the commands are walked
        /// in order, with the current font carried from one TextOut to the next.
        /// </summary>
        public void DrawPage(Page p, int pageIdx)
        {
            // This call is outside the try, so a failure when starting the page propagates to Done
            // instead of being logged.
            Excel.StartPage(p, pageIdx);
            try
            {
                // Each page starts with font 0 when it exists, not with the font left over from
                // the previous page.
                Fnt f = null;
                if (Fonts.ContainsKey(0)) f = Fonts[0];
                foreach (Command c in p.cmds)
                {
                    switch (c.cmd)
                    {
                        case "SetFont":
                            // An unknown index falls back to font 0, and to no font when 0 is
                            // missing too.
                            int fi = MelriNor.Conversions.StringToInt(c.prms[0]);
                            if (Fonts.ContainsKey(fi)) f = Fonts[fi];
                            else if (Fonts.ContainsKey(0)) f = Fonts[0];
                            else f = null;
                            break;
                        case "TextOut":
                            // Color.FromArgb takes alpha first, so slot 9 (A) comes before slots
                            // 6-8 (R, G, B). The background uses slot 15, then 12-14.
                            Color col = Color.FromArgb(MelriNor.Conversions.StringToInt(c.prms[9]), MelriNor.Conversions.StringToInt(c.prms[6]), MelriNor.Conversions.StringToInt(c.prms[7]), MelriNor.Conversions.StringToInt(c.prms[8]));
                            Color bgCol = Color.FromArgb(MelriNor.Conversions.StringToInt(c.prms[15]), MelriNor.Conversions.StringToInt(c.prms[12]), MelriNor.Conversions.StringToInt(c.prms[13]), MelriNor.Conversions.StringToInt(c.prms[14]));
                            // x and y are parsed as integers and used directly as the cell's
                            // column and row.
                            int col2 = MelriNor.Conversions.StringToInt(c.prms[0]);
                            int row = MelriNor.Conversions.StringToInt(c.prms[1]);
                            XlsFormat fnt;
                            // With no font, a format with only the Arial face set is built.
                            if (f == null)
                            {
                                fnt = new XlsFormat();
                                fnt.FontName = "Arial";
                            }
                            else fnt = ToExcelFont(f);
                            // GENERAL replaces the LEFT alignment from ToExcelFont. Only align
                            // values of exactly center or right change it below.
                            fnt.alignment = Jxl.Format.Alignment.GENERAL;
                            // Black is passed as the second argument of the colour lookup, and
                            // white for the background lookup.
                            fnt.Color = Excel.GetColourIndex(col, Jxl.Format.Colour.BLACK);
                            // The background is set only when its alpha is above 0, so a fully
                            // transparent background leaves BGColor unset.
                            if (bgCol.A > 0) fnt.BGColor = Excel.GetColourIndex(bgCol, Jxl.Format.Colour.WHITE);
                            if (c.prms[4] == "center") fnt.alignment = Jxl.Format.Alignment.CENTRE;
                            if (c.prms[4] == "right") fnt.alignment = Jxl.Format.Alignment.RIGHT;

                            string tempstr = c.prms[5];
                            // prms[11] (dataType) and prms[16] (colWidth) are passed along with
                            // the column, row, text and format.
                            Excel.SetText(col2, row, tempstr, fnt, c.prms[11], MelriNor.Conversions.StringToInt(c.prms[16]));
                            break;
                        // These commands are accepted without output. DrawBarcode and DrawCircle
                        // have no case and are skipped the same way.
                        case "DrawLine":
                        case "FillRectangle":
                        case "DrawImage":
                            break;
                    }
                }
            }
            catch (Exception ex) { App.Current.WriteErrorLog(ex); }
        }
        /// <summary>
        /// Height is rounded to a whole size under Math.Round's default round-half-to-even, so 10.5
        /// becomes 10 and 11.5 becomes 12. Underline and strikethrough are not carried over.
        /// </summary>
        protected static XlsFormat ToExcelFont(Fnt f)
        {
            return new XlsFormat()
            {
                FontName = f.Name,
                FontSize = (int)Math.Round(f.Height),
                FontBold = f.Bold,
                FontItalic = f.Italic,
                alignment = Jxl.Format.Alignment.LEFT
            };
        }
        protected static float ToExcelY(float y)
        {
            return y;
        }
        protected static float ToExcelX(float x)
        {
            return x;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Only the writer is released, and only on an explicit Dispose. The finalizer does
            // nothing here.
            if (disposing && Excel != null) Excel.Dispose();
        }

        #region properties

        /// <summary>
        /// A fixed value, which ReportViewCsv inherits unchanged.
        /// </summary>
        public string Medium { get { return "xls"; } }

        #endregion
    }
}
