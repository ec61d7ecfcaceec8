/*
 * Records the drawing calls of a report run and prints them once its last part is done.
 * InitializeEngine picks the printer definition, its settings and its textmode through
 * SelectPrinter. For the PDF printer it builds a PDF engine, which GetEngine then returns instead
 * of this object. The report calls go to the text recorder or the graphic recorder, as IsText
 * decides. Done(true) calls Print, which either sends the text as raw bytes or drives a
 * PrintDocument page by page. InitializeEngine has to run before the report calls, because
 * Settings and TextMode are set there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Printing;
using Renterel.Report;

namespace Renterel.Printing
{
    /// <summary>
    /// Prints a report on a Renterel printer definition. The run is recorded and printed at its
    /// end: graphically through System.Drawing.Printing, or for a text-mode printer as text,
    /// sent unchanged to the printer (textmode "true", RAW) or printed in a fixed-pitch font
    /// (textmode "generic"). For the Renterel PDF Printer GetEngine hands out a PDF engine.
    /// </summary>
    public class RenterelPrinting2 : IPrintEngine, IDisposable
    {
        protected Form OwnerForm;
        protected RenterelPrinter Printer;
        protected PrinterSettings Settings;
        /// <summary>
        /// An empty TextMode means graphic printing, "true" means raw text and "generic" means text
        /// drawn in a monospaced font. SelectPrinter reads it from the printer definition's
        /// settings, and IsText and Print branch on it.
        /// </summary>
        protected string TextMode = "";
        protected string Title = "";
        /// <summary>
        /// Only one recorder is fed during a run, chosen by IsText, and Print replays that one;
        /// Dispose releases both.
        /// </summary>
        protected ReportViewGDI Gdi = new ReportViewGDI();
        protected RenterelMemory Text = new RenterelMemory(null);
        /// <summary>
        /// Set only by InitializePdf; while it is not null, GetEngine hands it out in place of this
        /// engine.
        /// </summary>
        protected RenterelPdf3 Pdf;

        public RenterelPrinting2(Form owner)
        {
            OwnerForm = owner;
        }

        protected bool IsText
        {
            get { return TextMode == "true" || TextMode == "generic"; }
        }

        /// <summary>
        /// Takes the printer set for key (or the default printer) and, unless useDefaults, lets the
        /// user confirm or change it in the print dialog. Copies are made by the caller, which
        /// repeats the commands. False when the user cancels.
        /// </summary>
        public bool InitializeEngine(string key, int copies, PrintCmdList commands, Form formParent, bool useDefaults, string defaultFileName)
        {
            SelectPrinter(App.Current.GetDefaultPrinter(key));
            // A WindowsName of "renterel:pdf" marks the PDF printer: no print dialog is shown, and
            // the PDF engine's own initialisation decides the result.
            if (Printer != null && Printer.WindowsName == "renterel:pdf")
                return InitializePdf(defaultFileName);
            if (!useDefaults)
            {
                PrintDialog dlg = new PrintDialog();
                dlg.PrinterSettings = Settings;
                dlg.UseEXDialog = true;
                DialogResult res = dlg.ShowDialog(formParent ?? OwnerForm);
                dlg.Dispose();
                if (res != DialogResult.OK) return false;
                // SelectPrinter looks up a definition by the chosen Windows name, falling back to
                // the default definition, and replaces Settings. The dialog's settings are kept
                // and put back so the user's choices survive while Printer and TextMode follow the
                // new printer.
                if (Printer == null || Printer.WindowsName != Settings.PrinterName)
                {
                    PrinterSettings chosen = Settings;
                    SelectPrinter(Settings.PrinterName);
                    Settings = chosen;
                }
            }
            return true;
        }

        public bool InitializeEngine(string printerName, Form formParent, string defaultFileName)
        {
            SelectPrinter(printerName);
            if (Printer != null && Printer.WindowsName == "renterel:pdf")
                return InitializePdf(defaultFileName);
            return true;
        }

        protected bool InitializePdf(string defaultFileName)
        {
            Pdf = new RenterelPdf3(OwnerForm);
            return Pdf.InitializeEngine(Printer.Naam, OwnerForm, defaultFileName);
        }

        /// <summary>
        /// A Renterel printer by name, else the default printer definition; without either the
        /// system's default printer with its own settings.
        /// </summary>
        protected void SelectPrinter(string name)
        {
            // Cleared first, so that a name with no definition ends on the default definition, or
            // on null when there is none.
            Printer = null;
            if (name != null && name.Length > 0)
                Printer = App.Current.BusinessLayer.Master.Printers.Select(name, true);
            if (Printer == null)
                Printer = App.Current.BusinessLayer.Master.Printers.SelectDefault();
            Settings = null;
            TextMode = "";
            if (Printer != null)
            {
                // Stored settings come from the definition; when that gives null, a fresh
                // PrinterSettings is made, which names the system default printer unless a
                // WindowsName is assigned below.
                Settings = App.Current.GetPrinterSettings(Printer.Settings);
                if (Printer.RenterelSettings != null)
                    TextMode = Printer.RenterelSettings.Root.GetText("textmode");
            }
            if (Settings == null)
            {
                Settings = new PrinterSettings();
                // The PDF printer's name is no Windows printer, so it keeps the default printer
                // name.
                if (Printer != null && Printer.WindowsName != "renterel:pdf")
                    Settings.PrinterName = Printer.WindowsName;
            }
        }

        public bool CustomRG(string key, BaseEntityCollection data, Template t)
        {
            return false;
        }

        public IPrintEngine GetEngine(string defaultFileName)
        {
            if (Pdf != null) return Pdf;
            return this;
        }

        #region IReportView: recorded, printed at Done

        public void Init(bool first, string title)
        {
            // The title becomes the PrintDocument name or the spooler document name in Print.
            Title = title;
            // The graphic recorder is reset only for the first part, so the pages of every part
            // are kept for Print; the text recorder gets the first flag itself.
            if (IsText) Text.Init(first, title);
            else if (first) Gdi.Init(Rectangle.Empty);
        }

        public bool Done(bool last)
        {
            // Printing waits for the last part, so a run of several parts becomes one print job.
            if (last) Print();
            return true;
        }

        public void StartPage(float PageCX, float PageCY, PageOrientation orientation, string title, string medium, Dictionary<string, string> attributes)
        {
            if (IsText) Text.StartPage(PageCX, PageCY, orientation, title, medium, attributes);
            else Gdi.StartPage(PageCX, PageCY, orientation, title, medium, attributes);
        }

        public void EndPage(string medium)
        {
            if (IsText) Text.EndPage(medium);
        }

        /// <summary>
        /// Fonts, lines, shapes, images and barcodes are recorded only in graphic mode; a text-mode
        /// printer gets the text alone.
        /// </summary>
        public void AddFont(int FontIndex, string Name, float Height, float Width, bool Bold, bool Italic, bool Underline, bool Strikethrough, string medium)
        {
            if (!IsText) Gdi.AddFont(FontIndex, Name, Height, Width, Bold, Italic, Underline, Strikethrough, medium);
        }

        public void SetFont(int FontIndex, string medium)
        {
            if (!IsText) Gdi.SetFont(FontIndex, medium);
        }

        public void TextOut(float x, float y, float cx, float cy, string align, Color color, string text, CommonTypes.Printing.TextFormatFlags tff, string dataType, Color bgColor, int colWidth, string medium, float rotate)
        {
            if (IsText) Text.TextOut(x, y, cx, cy, align, color, text, tff, dataType, bgColor, colWidth, medium, rotate);
            else Gdi.TextOut(x, y, cx, cy, align, color, text, tff, dataType, bgColor, colWidth, medium, rotate);
        }

        public void DrawLine(float sx, float sy, float ex, float ey, Color color, float linewidth, string medium, bool dashed)
        {
            if (!IsText) Gdi.DrawLine(sx, sy, ex, ey, color, linewidth, medium, dashed);
        }

        public void FillRectangle(float x, float y, float cx, float cy, Color color, string medium)
        {
            if (!IsText) Gdi.FillRectangle(x, y, cx, cy, color, medium);
        }

        public void DrawCircle(float x, float y, float cx, float cy, Color color, string medium, float lineWidth, bool fill)
        {
            if (!IsText) Gdi.DrawCircle(x, y, cx, cy, color, medium, lineWidth, fill);
        }

        public void DrawImage(float x, float y, float cx, float cy, string fileName, float sx, float sy, float scx, float scy, string medium, string align, bool keepAspectRatio)
        {
            if (!IsText) Gdi.DrawImage(x, y, cx, cy, fileName, sx, sy, scx, scy, medium, align, keepAspectRatio);
        }

        public void DrawBarcode(float x, float y, float cx, float cy, string text, float sx, float sy, float scx, float scy, string encoding, string medium)
        {
            if (!IsText) Gdi.DrawBarcode(x, y, cx, cy, text, sx, sy, scx, scy, encoding, medium);
        }

        /// <summary>
        /// The printer comes from InitializeEngine; this call changes nothing.
        /// </summary>
        public void SetPrinter(string name)
        {
        }

        public string Medium
        {
            get { return "printer"; }
        }

        #endregion

        #region printing

        protected void Print()
        {
            // Raw mode sends the whole recorded text as one block of code page 850 bytes.
            // PrintDocument is not used, so page orientation and the dialog's page settings play
            // no part.
            if (TextMode == "true")
            {
                PrintRaw(Settings.PrinterName, Title, Encoding.GetEncoding(850).GetBytes(Text.sb.ToString()));
                return;
            }
            // page is shared by both handlers. QueryPageSettings reads it for the page about to
            // print, before PrintPage draws that page and moves it on.
            List<Page> pages = IsText ? Text.Pages : Gdi.Pages;
            int page = 0;
            PrintDocument doc = new PrintDocument();
            doc.DocumentName = Title;
            doc.PrinterSettings = Settings;
            doc.DefaultPageSettings = Settings.DefaultPageSettings;
            doc.QueryPageSettings += delegate(object sender, QueryPageSettingsEventArgs e)
            {
                // A page with Undefined orientation keeps the orientation of the printer settings.
                if (page < pages.Count && pages[page].PageOrientation != PageOrientation.Undefined)
                    e.PageSettings.Landscape = pages[page].PageOrientation == PageOrientation.Landscape;
            };
            doc.PrintPage += delegate(object sender, PrintPageEventArgs e)
            {
                // points from the paper's top left corner: Mono lays out text right only in
                // points
                Graphics g = e.Graphics;
                g.PageUnit = GraphicsUnit.Point;
                // Hard margins are in hundredths of an inch, and 0.72 turns them into points: a
                // margin of 25 becomes 18 points. Shifting back by it puts the origin on the paper
                // corner instead of the printable area.
                g.TranslateTransform(-e.PageSettings.HardMarginX * 0.72F, -e.PageSettings.HardMarginY * 0.72F);
                // Millimetres become points by 72/25.4: the 2.3 mm font is about 6.52 points and
                // the 6.9 mm left offset is about 19.56 points.
                if (IsText)
                {
                    // the page text in a fixed pitch of 2.3 mm, 3 columns and lines in, as the
                    // preview shows it
                    using (Font f = new Font(FontFamily.GenericMonospace, 2.3F * 72F / 25.4F, GraphicsUnit.Point))
                        g.DrawString(Text.GeneratePage(page), f, Brushes.Black, 6.9F * 72F / 25.4F, 10.5F * 72F / 25.4F);
                }
                else
                {
                    // PageBounds is in hundredths of an inch, turned into points to match the
                    // Graphics unit. An A4 page of 827 by 1169 becomes 595 by 842, so the
                    // recorder's millimetre scaling lands in points.
                    Gdi.PageBounds = new Rectangle(0, 0, (int)Math.Round(e.PageBounds.Width * 0.72F), (int)Math.Round(e.PageBounds.Height * 0.72F));
                    Gdi.Paint(g, page);
                }
                page++;
                // PrintDocument keeps raising PrintPage while this is true, so printing stops
                // after the last recorded page.
                e.HasMorePages = page < pages.Count;
            };
            doc.Print();
            // Print returns once the document has been handed over, so disposing here is after the
            // pages were drawn.
            doc.Dispose();
        }

        /// <summary>
        /// Sends the bytes to the printer as they are: through the spooler on Windows, through
        /// lp -o raw elsewhere.
        /// </summary>
        protected static void PrintRaw(string printerName, string title, byte[] data)
        {
            // lp reads a file, so the bytes go to a temporary file first. Waiting for lp to exit
            // comes before deleting the file, so it is not removed while lp still needs it.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                string file = Path.GetTempFileName();
                System.IO.File.WriteAllBytes(file, data);
                Process lp = Process.Start(new ProcessStartInfo("lp", "-d \"" + printerName + "\" -o raw \"" + file + "\"") { UseShellExecute = false });
                lp.WaitForExit();
                System.IO.File.Delete(file);
                return;
            }
            IntPtr h;
            // When the printer cannot be opened, nothing is printed and no error is raised.
            if (!OpenPrinter(printerName, out h, IntPtr.Zero)) return;
            DOCINFO di = new DOCINFO();
            di.pDocName = title;
            // The "RAW" data type has the spooler pass the bytes to the printer without converting
            // them.
            di.pDataType = "RAW";
            int written;
            // Level 1 means the DOCINFO is read as DOC_INFO_1. The page is written only when the
            // document was started, and the handle is closed either way.
            if (StartDocPrinter(h, 1, di))
            {
                StartPagePrinter(h);
                WritePrinter(h, data, data.Length, out written);
                EndPagePrinter(h);
                EndDocPrinter(h);
            }
            ClosePrinter(h);
        }

        /// <summary>
        /// The field order must match DOC_INFO_1, and the strings are Unicode because these imports
        /// bind the Unicode entry points.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        class DOCINFO
        {
            public string pDocName;
            public string pOutputFile;
            public string pDataType;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFO di);
        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool StartPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);
        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool EndPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool EndDocPrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool ClosePrinter(IntPtr hPrinter);

        #endregion

        public void Dispose()
        {
            Gdi.Dispose();
            Text.Dispose();
        }
    }
}
