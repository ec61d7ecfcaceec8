/*
 * Turns report drawing calls into one PDF file through PDFDoc. InitializeEngine fixes the file
 * name before any output, either as given or as chosen in a save dialog. The first StartPage
 * creates the document and later calls add pages. AddFont fills a font table that TextOut turns
 * into iText fonts on first use, cached per index, and SetFont picks the index used next. Drawing
 * goes to the page's direct content in converted coordinates, and Done with last set writes the
 * file and offers to open it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Printing;
using Renterel.Forms.UtilForms;
using Renterel.Printing.PDF;

namespace Renterel.Printing
{
    /// <summary>
    /// Print engine that writes one PDF file. Callers pass positions and sizes in millimetres with
    /// y measured from the top; these become points with y measured from the bottom.
    /// </summary>
    public class RenterelPdf3 : IPrintEngine, IDisposable
    {
        /// <summary>
        /// Null until the first StartPage; Done writes nothing while it is still null.
        /// </summary>
        protected PDFDoc Pdf;
        protected Form OwnerForm;
        protected int CurrentFont;
        protected string FileName = "";
        /// <summary>
        /// Font descriptions by index, as AddFont gave them, with the height in millimetres.
        /// </summary>
        public Dictionary<int, Fnt> Fonts = new Dictionary<int, Fnt>();
        /// <summary>
        /// iText fonts built from Fonts when first used; AddFont removes an index so a redefined
        /// font is rebuilt.
        /// </summary>
        protected Dictionary<int, iTextSharp.text.Font> PdfFonts = new Dictionary<int, iTextSharp.text.Font>();

        public RenterelPdf3(Form owner)
        {
            OwnerForm = owner;
        }

        public bool InitializeEngine(string key, int copies, PrintCmdList commands, Form formParent, bool useDefaults, string defaultFileName)
        {
            // Both overloads only settle the file name; the other arguments play no part here.
            return AskFileName(defaultFileName);
        }

        public bool InitializeEngine(string printerName, Form formParent, string defaultFileName)
        {
            return AskFileName(defaultFileName);
        }

        /// <summary>
        /// A given file name is used as it is. Otherwise the user chooses one, starting in the
        /// folder used last, else the administration's folder, else the data directory; false on
        /// cancel.
        /// </summary>
        protected bool AskFileName(string defaultFileName)
        {
            if (defaultFileName != null && defaultFileName.Length > 0)
            {
                FileName = defaultFileName;
                return true;
            }
            SaveFileDialog dlgfile = new SaveFileDialog();
            dlgfile.AddExtension = true;
            dlgfile.DefaultExt = "pdf";
            dlgfile.Filter = "PDF bestanden|*.pdf|Alle bestanden|*.*";
            // This setting holds the folder of the last saved PDF, stored after a successful
            // choice below.
            string lastfolder = App.Current.BusinessLayer.Master.Settings.GetSetting("pdfoutputfolder");
            if (lastfolder == null || lastfolder.Length == 0)
                lastfolder = App.Current.Administratie.AdministratieInfo.FullPath;
            if (lastfolder == null || lastfolder.Length == 0)
                lastfolder = App.Current.Administratie.AdministratieInfo.SpecialPath.DataDirectory;
            DirectoryInfo folder = new DirectoryInfo(lastfolder);
            // A path that is not an existing folder, such as a file path, gives way to its parent
            // folder.
            dlgfile.InitialDirectory = folder.Exists ? folder.FullName : new FileInfo(lastfolder).Directory.FullName;
            bool ok = dlgfile.ShowDialog(OwnerForm) == DialogResult.OK;
            if (ok)
            {
                FileName = dlgfile.FileName;
                // The chosen file's folder is stored so the next dialog starts there.
                App.Current.BusinessLayer.Master.Settings.SetSetting("pdfoutputfolder", new FileInfo(FileName).Directory.ToString());
            }
            dlgfile.Dispose();
            return ok;
        }

        public bool CustomRG(string key, BaseEntityCollection data, Template t)
        {
            return false;
        }

        public IPrintEngine GetEngine(string defaultFileName)
        {
            return this;
        }

        public void Init(bool first, string title)
        {
            // Registers the system font folders so fonts can be found by name.
            if (first) iTextSharp.text.FontFactory.RegisterDirectories();
        }

        /// <summary>
        /// Writes the file; afterwards the user may have it shown.
        /// </summary>
        public bool Done(bool last)
        {
            // Every page goes into one file, so only the last call writes it; with no page started
            // there is nothing to write and true is returned.
            if (!last || Pdf == null) return true;
            bool result = Pdf.FinishDocument(FileName);
            App.Current.CloseProgressFeedback();
            // The open dialog is offered only when the file was written.
            if (result) dlgOpenExport.ShowFor(OwnerForm, "PDF genereren", FileName);
            return result;
        }

        public void StartPage(float PageCX, float PageCY, PageOrientation orientation, string title, string medium, Dictionary<string, string> attributes)
        {
            // The first page creates the document in its own size; each later page may have a
            // different size.
            if (Pdf == null)
            {
                Pdf = new PDFDoc();
                Pdf.StartDocument(title, MM(PageCX), MM(PageCY));
            }
            else Pdf.NewPage(MM(PageCX), MM(PageCY));
        }

        public void EndPage(string medium)
        {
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
            Fonts[FontIndex] = f;
            // Drops the cached iText font so TextOut rebuilds it from the new description.
            PdfFonts.Remove(FontIndex);
        }

        public void SetFont(int FontIndex, string medium)
        {
            CurrentFont = FontIndex;
        }

        /// <summary>
        /// y is the baseline of the first line. Without a width the text is aligned on x; with one
        /// it is aligned in the box (2 points in from both sides) and, with the wrap flag, wrapped
        /// within cy. rotate turns it counter-clockwise (degrees) around x, y.
        /// </summary>
        public void TextOut(float x, float y, float cx, float cy, string align, Color color, string text, CommonTypes.Printing.TextFormatFlags tff, string dataType, Color bgColor, int colWidth, string medium, float rotate)
        {
            // An index without a description falls back to font 0, so Fonts must hold entry 0 or
            // the lookup throws.
            int fi = Fonts.ContainsKey(CurrentFont) ? CurrentFont : 0;
            iTextSharp.text.Font pf;
            if (!PdfFonts.TryGetValue(fi, out pf))
            {
                pf = ToPdfFont(Fonts[fi]);
                PdfFonts[fi] = pf;
            }
            // A copy, so the colour set here does not change the cached font.
            pf = new iTextSharp.text.Font(pf);
            pf.Color = new iTextSharp.text.BaseColor(color);
            text = text.Replace("\t", "").Replace("\r", "");
            // A height of 0 takes the font's height for the wrap box.
            if (cy == 0) cy = Fonts[fi].Height;
            int halign = align == "center" ? iTextSharp.text.Element.ALIGN_CENTER : (align == "right" ? iTextSharp.text.Element.ALIGN_RIGHT : iTextSharp.text.Element.ALIGN_LEFT);
            float leading = pf.GetCalculatedLeading(1.0F);
            float w = MM(cx);

            Pdf.TextLayer.SaveState();
            double a = rotate * Math.PI / 180;
            // Moves the origin to (x, y) in points, flipped to PDF space, and rotates around it;
            // for rotate 90 the matrix is (0, 1, -1, 0), so the text runs upward. Later positions
            // are relative to this origin, with y still upward.
            Pdf.TextLayer.ConcatCtm((float)Math.Cos(a), (float)Math.Sin(a), -(float)Math.Sin(a), (float)Math.Cos(a), MM(x), ToPdfY(MM(y)));
            // The wrap box runs from one leading above the baseline down by cy, so the first
            // baseline falls near y; its sides are 2 points inside the width.
            if (w > 0 && (tff & CommonTypes.Printing.TextFormatFlags.Wrap) != 0)
                Pdf.ShowBoxedText(text, 2, leading, w - 4, -MM(cy), halign, leading, pf);
            else
            {
                // The anchor for the alignment: with a width of 100 points, left is 2, centre 50
                // and right 98; without a width it is x itself.
                float ax = w == 0 ? 0 : (halign == iTextSharp.text.Element.ALIGN_CENTER ? w / 2 : (halign == iTextSharp.text.Element.ALIGN_RIGHT ? w - 2 : 2));
                string[] lines = text.Split('\n');
                // Each following line goes one leading lower.
                for (int i = 0; i < lines.Length; i++)
                    Pdf.ShowText(lines[i], ax, -i * leading, halign, pf);
            }
            // Restores the transform and state saved above, so the next call draws in page
            // coordinates again.
            Pdf.TextLayer.RestoreState();
        }

        public void DrawLine(float sx, float sy, float ex, float ey, Color color, float linewidth, string medium, bool dashed)
        {
            iTextSharp.text.pdf.PdfContentByte cb = Pdf.TextLayer;
            cb.SaveState();
            cb.SetLineWidth(MM(linewidth));
            cb.SetColorStroke(new iTextSharp.text.BaseColor(color));
            // Dashes of 3 points on and 3 points off, starting at phase 0.
            if (dashed) cb.SetLineDash(3, 3, 0);
            cb.MoveTo(MM(sx), ToPdfY(MM(sy)));
            cb.LineTo(MM(ex), ToPdfY(MM(ey)));
            cb.Stroke();
            cb.RestoreState();
        }

        public void FillRectangle(float x, float y, float cx, float cy, Color color, string medium)
        {
            iTextSharp.text.pdf.PdfContentByte cb = Pdf.TextLayer;
            cb.SaveState();
            cb.SetColorFill(new iTextSharp.text.BaseColor(color));
            // Rectangle takes the lower left corner, which in top-down millimetres is the bottom
            // edge at y + cy.
            cb.Rectangle(MM(x), ToPdfY(MM(y + cy)), MM(cx), MM(cy));
            cb.Fill();
            cb.RestoreState();
        }

        public void DrawCircle(float x, float y, float cx, float cy, Color color, string medium, float lineWidth, bool fill)
        {
            iTextSharp.text.pdf.PdfContentByte cb = Pdf.TextLayer;
            cb.SaveState();
            // The ellipse fits the box given by its lower left and upper right corners after
            // flipping.
            cb.Ellipse(MM(x), ToPdfY(MM(y + cy)), MM(x + cx), ToPdfY(MM(y)));
            if (fill)
            {
                cb.SetColorFill(new iTextSharp.text.BaseColor(color));
                cb.Fill();
            }
            else
            {
                cb.SetLineWidth(MM(lineWidth));
                cb.SetColorStroke(new iTextSharp.text.BaseColor(color));
                cb.Stroke();
            }
            cb.RestoreState();
        }

        public void DrawBarcode(float x, float y, float cx, float cy, string text, float sx, float sy, float scx, float scy, string encoding, string medium)
        {
            // A barcode always keeps the size it is given and is placed from the left.
            Image img = App.Current.BusinessLayer.GenerateBarcode(text, encoding);
            AddPicture(img, x, y, cx, cy, sx, sy, scx, scy, "left", false);
        }

        public void DrawImage(float x, float y, float cx, float cy, string fileName, float sx, float sy, float scx, float scy, string medium, string align, bool keepAspectRatio)
        {
            Image img = App.Current.Administratie.LoadFileAsImage(fileName);
            AddPicture(img, x, y, cx, cy, sx, sy, scx, scy, align, keepAspectRatio);
        }

        /// <summary>
        /// A zero width or height follows from the other and the aspect ratio; sx, sy, scx, scy
        /// crop the image in pixels when any is set. With keepAspectRatio the image is fitted into
        /// the box and placed by align.
        /// </summary>
        protected void AddPicture(Image img, float x, float y, float cx, float cy, float sx, float sy, float scx, float scy, string align, bool keepAspectRatio)
        {
            // An image that did not load draws nothing.
            if (img == null) return;
            if (sx != 0 || sy != 0 || scx != 0 || scy != 0)
            {
                Bitmap full = new Bitmap(img);
                img.Dispose();
                // Crops in pixels: sx, sy give the corner and scx, scy the size of the part kept.
                img = full.Clone(new RectangleF(sx, sy, scx, scy), full.PixelFormat);
                full.Dispose();
            }
            // With a width of 40 mm and an image of 200 by 100 pixels, a zero height becomes 20
            // mm.
            if (cy == 0) cy = cx * img.Height / img.Width;
            if (cx == 0) cx = cy * img.Width / img.Height;
            if (keepAspectRatio)
            {
                // w is the width the image would have at the box height. In a 40 by 20 mm box a
                // square image gives w = 20, so with align center x moves 10 mm and the width
                // becomes 20; a wider image keeps the width and gets a lower height instead.
                float w = cy * img.Width / img.Height;
                if (w < cx)
                {
                    if (align == "center") x += (cx - w) / 2;
                    else if (align == "right") x += cx - w;
                    cx = w;
                }
                else cy = cx * img.Height / img.Width;
            }
            // PDF images are placed by their lower left corner, at the bottom edge y + cy.
            Pdf.AddImage(img, MM(x), ToPdfY(MM(y + cy)), MM(cx), MM(cy));
            // The image is disposed here, including one loaded by DrawImage or made by the barcode
            // generator.
            img.Dispose();
        }

        public void SetPrinter(string name)
        {
        }

        public string Medium
        {
            get { return "pdf"; }
        }

        /// <summary>
        /// Style flags are combined and the height goes from millimetres to points. Name may be a
        /// comma-separated list: the first registered font wins, else a built-in font is chosen
        /// by name (Courier, Times, otherwise Helvetica).
        /// </summary>
        protected iTextSharp.text.Font ToPdfFont(Fnt f)
        {
            // The iText style bits combine, so bold italic is BOLD | ITALIC.
            int fs = iTextSharp.text.Font.NORMAL;
            if (f.Bold) fs |= iTextSharp.text.Font.BOLD;
            if (f.Italic) fs |= iTextSharp.text.Font.ITALIC;
            if (f.Underline) fs |= iTextSharp.text.Font.UNDERLINE;
            if (f.Strikethrough) fs |= iTextSharp.text.Font.STRIKETHRU;
            // 10 mm becomes about 28.35 points.
            float size = MM(f.Height);
            foreach (string font in f.Name.Split(','))
            {
                // Only fonts known to the factory count, such as those registered by Init; with
                // "Arial, Courier" Arial is used if known, else Courier, and each name is trimmed.
                if (iTextSharp.text.FontFactory.Contains(font.Trim()))
                {
                    try
                    {
                        // embedded first; a font that may not be embedded is used without
                        return iTextSharp.text.FontFactory.GetFont(font.Trim(), iTextSharp.text.FontFactory.DefaultEncoding, true, size, fs);
                    }
                    catch (iTextSharp.text.DocumentException)
                    {
                        return iTextSharp.text.FontFactory.GetFont(font.Trim(), iTextSharp.text.FontFactory.DefaultEncoding, false, size, fs);
                    }
                }
            }
            // None of the names is known, so a built-in font is picked by a part of the whole
            // name.
            string name = f.Name.ToLowerInvariant();
            if (name.Contains("courier")) return iTextSharp.text.FontFactory.GetFont("Courier", size, fs);
            if (name.Contains("times")) return iTextSharp.text.FontFactory.GetFont("Times", size, fs);
            return iTextSharp.text.FontFactory.GetFont("Helvetica", size, fs);
        }

        protected static float MM(float mm)
        {
            // One millimetre is 72/25.4 points, so 210 mm becomes about 595 points.
            return iTextSharp.text.Utilities.MillimetersToPoints(mm);
        }

        /// <summary>
        /// Flips top-down y into PDF space: with a page height of 842, y = 100 becomes 742.
        /// </summary>
        protected float ToPdfY(float y)
        {
            return Pdf.PrintableHeight - y;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Disposing the PDFDoc releases the memory stream the document was built in.
            if (disposing && Pdf != null) Pdf.Dispose();
        }
    }
}
