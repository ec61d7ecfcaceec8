using System;
using System.Drawing.Imaging;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Renterel.Printing.PDF
{
    /// <summary>
    /// One PDF document built in memory with iText and written to its file when finished.
    /// Positions are PDF points, y measured from the bottom of the page.
    /// </summary>
    public class PDFDoc : IDisposable
    {
        protected Document Doc;
        protected PdfWriter Writer;
        protected MemoryStream Stream = new MemoryStream();

        public PdfContentByte TextLayer
        {
            get { return Writer.DirectContent; }
        }

        public float PrintableHeight
        {
            get { return Doc.PageSize.Height; }
        }

        public void StartDocument(string title, float width, float height)
        {
            Doc = new Document(new Rectangle(width, height), 0, 0, 0, 0);
            Writer = PdfWriter.GetInstance(Doc, Stream);
            Writer.CloseStream = false;
            Doc.AddTitle(title);
            Doc.Open();
        }

        /// <summary>
        /// Starts the next page in the given size; an empty page is kept, not skipped.
        /// </summary>
        public void NewPage(float width, float height)
        {
            Doc.SetPageSize(new Rectangle(width, height));
            Writer.PageEmpty = false;
            Doc.NewPage();
        }

        /// <summary>
        /// False when the file could not be written (the error is logged).
        /// </summary>
        public bool FinishDocument(string fileName)
        {
            try
            {
                Doc.Close();
                File.WriteAllBytes(fileName, Stream.ToArray());
                return true;
            }
            catch (IOException ex)
            {
                App.Current.WriteErrorLog(ex);
                return false;
            }
        }

        public float TextWidth(string text, Font font)
        {
            return font.GetCalculatedBaseFont(false).GetWidthPoint(text, font.Size);
        }

        /// <summary>
        /// Text wrapped in the box from (x, y) to (x + width, y + height).
        /// </summary>
        public void ShowBoxedText(string text, float x, float y, float width, float height, int align, float leading, Font font)
        {
            ColumnText ct = new ColumnText(TextLayer);
            ct.SetSimpleColumn(new Phrase(text, font), x, y, x + width, y + height, leading, align);
            ct.Go();
        }

        /// <summary>
        /// One line of text with its baseline at y, aligned on x.
        /// </summary>
        public void ShowText(string text, float x, float y, int align, Font font)
        {
            ColumnText.ShowTextAligned(TextLayer, align, new Phrase(text, font), x, y, 0);
        }

        /// <summary>
        /// The image in the box with its lower left corner at (x, y).
        /// </summary>
        public void AddImage(System.Drawing.Image img, float x, float y, float width, float height)
        {
            MemoryStream ms = new MemoryStream();
            img.Save(ms, ImageFormat.Png);
            Image pi = Image.GetInstance(ms.ToArray());
            TextLayer.AddImage(pi, width, 0, 0, height, x, y);
            ms.Dispose();
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}
