/*
 * Renders a stream of drawing calls into a PDF file through iTextSharp, by way of a PDFDoc
 * wrapper. InitializeEngine asks for the output file and remembers its folder. StartPage creates
 * the document on the first page and starts a new page on later calls. AddFont and SetFont fill a
 * font table and a current index that TextOut reads, and Done writes the file. Callers give
 * positions and sizes in millimetres from the top-left corner with y growing downward; each
 * drawing method converts them to points and flips y through ToPdfY. Pdf stays null until the
 * first StartPage, so StartPage must run before any drawing call or Done.
 */
using System;
using System.IO;
using System.Drawing; 
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Collections.Generic;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Printing;
using Renterel.Forms.UtilForms;
using Renterel.Printing;
using Renterel.Printing.PDF;

namespace Renterel.Printing
{
	internal class RenterelPdf2 : IPrintEngine, IReportView, IDisposable
	{
		/// <summary>
		/// Created by the first StartPage and released by Dispose(true).
		/// </summary>
		protected PDFDoc Pdf;
		protected Form OwnerForm;
		/// <summary>
		/// Index into Fonts; TextOut falls back to index 0 when it is not registered.
		/// </summary>
		protected int CurrentFont;
    /// <summary>
    /// Set only when the save dialog is confirmed; Done writes to this path.
    /// </summary>
    protected string FileName = "";

		/// <summary>
		/// Fonts by index; each entry also caches its converted iTextSharp font in f, filled on
		/// first use by TextOut.
		/// </summary>
		public Dictionary<int, Fnt> Fonts = new Dictionary<int, Fnt>();

		public RenterelPdf2(Form owner)
		{
			OwnerForm = owner;
		}

		/// <summary>
		/// Dispose(false) releases nothing, because the only resource held is the managed PDFDoc.
		/// </summary>
		~RenterelPdf2()
		{
			// Finalizer calls Dispose(false)
			Dispose(false);
		}

		public void Dispose()
		{
			// Dispose of the managed and unmanaged resources
			Dispose(true);

			// Tell the GC that the Finalize process no longer needs
			// to be run for this object.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Release managed resources
			if (disposing)
			{
				if (Pdf != null)
				{
					Pdf.Dispose();
				}
			}
		}

		/// <summary>
		/// Always returns false, since this engine writes a file and has no printer to set up.
		/// </summary>
		public bool InitializeEngine(string printerName, Form formParent)
		{
			return false;
		}

		/// <summary>
		/// Asks where to save the PDF. The start folder is the stored "pdfoutputfolder" setting,
		/// then the administration's FullPath, then its DataDirectory. Returns true only when the
		/// user confirms. On cancel FileName stays as it was, and copies, commands and useDefaults
		/// are not used.
		/// </summary>
		public bool InitializeEngine(string key, int copies, PrintCmdList commands, Form formParent, bool useDefaults)
		{
			SaveFileDialog dlgfile = new SaveFileDialog();
			dlgfile.AddExtension = true;
			dlgfile.DefaultExt = ".pdf";
			dlgfile.Filter = "PDF bestanden|*.pdf|Alle bestanden|*.*";

			string lastfolder = App.Current.BusinessLayer.Master.Settings.GetSetting("pdfoutputfolder");
			if ((lastfolder == null) || (lastfolder.Length == 0))
			{
				lastfolder = App.Current.Administratie.AdministratieInfo.FullPath;
			}

			if ((lastfolder == null) || (lastfolder.Length == 0))
			{
				lastfolder = App.Current.Administratie.AdministratieInfo.SpecialPath.DataDirectory;
			}

			DirectoryInfo folder = new DirectoryInfo(lastfolder);
			// A path that is not an existing folder is taken as a file path, and its parent folder
			// is used instead. For example, a stored path to a data file opens the dialog in the
			// folder that holds that file.
			if (folder.Exists)
			{
				dlgfile.InitialDirectory = folder.FullName;
			}
			else
			{
				FileInfo file = new FileInfo(lastfolder);
				dlgfile.InitialDirectory = file.Directory.FullName;
			}

			DialogResult diag = dlgfile.ShowDialog(OwnerForm);
			if (diag == DialogResult.OK)
			{
				FileName = dlgfile.FileName;
				FileInfo newFile = new FileInfo(dlgfile.FileName);
				// Stores the chosen folder so the next export starts there.
				App.Current.BusinessLayer.Master.Settings.SetSetting("pdfoutputfolder", newFile.Directory.ToString());

				dlgfile.Dispose();

				return true;
			}

			dlgfile.Dispose();

			return false;
		}

		public bool CustomRG(string key, BaseEntityCollection data, Template t)
		{
			return false;
		}

		public IPrintEngine GetEngine()
		{
			return this;
		}

		public void Init(bool first, string title)
		{
			// Registers the system font folders so that ToPdfFont can find installed fonts by name
			// through FontFactory.Contains. This must happen before the first TextOut.
			iTextSharp.text.FontFactory.RegisterDirectories();
		}

		/// <summary>
		/// Writes the document to FileName and closes the progress feedback whether or not the
		/// write succeeded. Only on success does it show the open-export dialog, with its checkbox
		/// preset from the "openexportfile" setting. On OK it saves the checkbox state and, if
		/// checked, highlights the file in Explorer.
		/// </summary>
		public bool Done(bool last)
		{
			bool result = Pdf.FinishDocument(FileName, 1);
			App.Current.CloseProgressFeedback();

			if (result)
			{ 
				dlgOpenExport dlg = new dlgOpenExport();
				dlg.Text = "PDF genereren";
				dlg.chkOpen.Checked = MelriNor.Conversions.StringToBool(App.Current.BusinessLayer.Master.Settings.GetSetting("openexportfile", "false"));

				DialogResult imgr = dlg.ShowDialog(OwnerForm);
				if (imgr == DialogResult.OK)
				{
					App.Current.BusinessLayer.Master.Settings.SetSetting("openexportfile", dlg.chkOpen.Checked ? "true" : "false");
					if (dlg.chkOpen.Checked)
					{
						App.Current.HighlightInExplorer(FileName);
					}
				}
				dlg.Dispose();
			}

			return result;
		}

		/// <summary>
		/// Sizes are converted from millimetres to points, so A4 at 210 × 297 mm becomes about 595
		/// × 842 pt. Title, orientation and attributes are used only on the first call, when the
		/// document is created.
		/// </summary>
		public void StartPage(float PageCX, float PageCY, PageOrientation orientation, string title, string medium, Dictionary<string,string> attributes)
		{
			if (Pdf == null)
			{
				Pdf = new PDFDoc();
				Pdf.StartDocument(title, iTextSharp.text.Utilities.MillimetersToPoints(PageCX), iTextSharp.text.Utilities.MillimetersToPoints(PageCY));
			}
			else
			{
				Pdf.SetPageSize(iTextSharp.text.Utilities.MillimetersToPoints(PageCX), iTextSharp.text.Utilities.MillimetersToPoints(PageCY));
				Pdf.NewPage();
			}
		}

		/// <summary>
		/// Nothing to close here: StartPage begins the next page and Done finishes the last one.
		/// </summary>
		public void EndPage(string medium)
		{
			return;
		}

		/// <summary>
		/// Registering an index again replaces the old entry with a new Fnt, so its converted font
		/// is built again on next use.
		/// </summary>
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
			return;
		}

		public void SetFont(int FontIndex, string medium)
		{
			CurrentFont = FontIndex;
			return;
		}

		/// <summary>
		/// Draws text in the current font, which falls back to index 0; index 0 must therefore be
		/// registered. Tabs are removed, and a zero cy uses the font height. The box width is cx in
		/// points minus 4; when that is negative (cx under about 1.4 mm, including 0), the measured
		/// text width plus 1 is used. With cx 0, x is an anchor: right alignment at x = 100 mm
		/// (283.5 pt) and a measured width of 50 gives tx 51 and px 232.5, and the text is drawn 2
		/// pt further right.
		/// </summary>
		public void TextOut(float x, float y, float cx, float cy, string align, Color color, string text, CommonTypes.Printing.TextFormatFlags tff, string dataType, Color bgColor, int colWidth, string medium)
		{
			Fnt f = Fonts[0];
			if (Fonts.ContainsKey(CurrentFont))
			{
				f = Fonts[CurrentFont];
			}
			else
			{
				f = Fonts[0];
			}

			Pdf.SaveState();

			text = text.Replace("\t", "");

			if (cy == 0)
			{
				cy = f.Height;
			}

			if (f.f == null)
			{
				f.f = ToPdfFont(f);
			}

			int halign = 0;
			switch (align)
			{
				case "center" :
					halign = iTextSharp.text.Element.ALIGN_CENTER;
					break;
				case "right" :
					halign = iTextSharp.text.Element.ALIGN_RIGHT;
					break;
				default:
					halign = iTextSharp.text.Element.ALIGN_LEFT;
					break;
			}

			// The colour is set on the cached font at every call, because the font object is
			// shared by all text drawn in that font.
			f.f.Color = new iTextSharp.text.BaseColor(color);
			float leading = f.f.GetCalculatedLeading(1.0f);

			float tx = iTextSharp.text.Utilities.MillimetersToPoints(cx) - 4;
			if (tx < 0)
			{
				tx = this.Pdf.CalculateTextSize(text, 0, leading, f.f).Width + 1;
			}

			float px = iTextSharp.text.Utilities.MillimetersToPoints(x);
			if (cx == 0)
			{
				switch (halign)
				{
					case iTextSharp.text.Element.ALIGN_CENTER:
						px = px - (tx / 2);
						break;
					case iTextSharp.text.Element.ALIGN_RIGHT:
						px = px - tx;
						break;
				}
			}

			// The top is raised by one leading, and the height is passed as negative so the box
			// extends downward from that point.
			Pdf.ShowBoxedText(text,
				this.ToPdfX(px) + 2,
				this.ToPdfY(iTextSharp.text.Utilities.MillimetersToPoints(y)) + leading,
				tx,
				-iTextSharp.text.Utilities.MillimetersToPoints(cy),
				halign, leading, f.f, Pdf.TextLayer);

			this.Pdf.RestoreState();
		}

		/// <summary>
		/// Line width is also given in millimetres. SaveState and RestoreState keep the stroke
		/// settings from carrying over to later drawing.
		/// </summary>
		public void DrawLine(float sx, float sy, float ex, float ey, Color color, float linewidth, string medium)
		{
			this.Pdf.SaveState();

			Pdf.SetLineWidth(iTextSharp.text.Utilities.MillimetersToPoints(linewidth));
			Pdf.SetColorStroke(color.R, color.G, color.B);

			Pdf.MoveTo(ToPdfX(iTextSharp.text.Utilities.MillimetersToPoints(sx)), ToPdfY(iTextSharp.text.Utilities.MillimetersToPoints(sy)));
			Pdf.LineTo(ToPdfX(iTextSharp.text.Utilities.MillimetersToPoints(ex)), ToPdfY(iTextSharp.text.Utilities.MillimetersToPoints(ey)));
			Pdf.Stroke();

			this.Pdf.RestoreState();

			return;
		}

		/// <summary>
		/// Traces the rectangle from its top-left corner down, right and up, then closes, fills and
		/// strokes it in the same colour.
		/// </summary>
		public void FillRectangle(float x, float y, float cx, float cy, Color color, string medium)
		{
			Pdf.SaveState();

			Pdf.SetColorFill(color.R, color.G, color.B);
			Pdf.SetColorStroke(color.R, color.G, color.B);

			Pdf.MoveTo(ToPdfX(iTextSharp.text.Utilities.MillimetersToPoints(x)), ToPdfY(iTextSharp.text.Utilities.MillimetersToPoints(y)));
			Pdf.LineTo(ToPdfX(iTextSharp.text.Utilities.MillimetersToPoints(x)), ToPdfY(iTextSharp.text.Utilities.MillimetersToPoints(y)) - iTextSharp.text.Utilities.MillimetersToPoints(cy));
			Pdf.LineTo(ToPdfX(iTextSharp.text.Utilities.MillimetersToPoints(x) + iTextSharp.text.Utilities.MillimetersToPoints(cx)), ToPdfY(iTextSharp.text.Utilities.MillimetersToPoints(y)) - iTextSharp.text.Utilities.MillimetersToPoints(cy));
			Pdf.LineTo(ToPdfX(iTextSharp.text.Utilities.MillimetersToPoints(x) + iTextSharp.text.Utilities.MillimetersToPoints(cx)), ToPdfY(iTextSharp.text.Utilities.MillimetersToPoints(y)));
			Pdf.ClosePath();
			Pdf.Fill();
			Pdf.Stroke();

			Pdf.RestoreState();
		}

		/// <summary>
		/// Draws a generated barcode image; if the image is null, nothing is drawn. A zero cx or cy
		/// is derived from the image's aspect ratio: cx 40 mm on a 200 × 50 px image gives cy 10
		/// mm. When both are zero, both stay zero.
		/// </summary>
		public void DrawBarcode(float x, float y, float cx, float cy, string text, float sx, float sy, float scx, float scy, string encoding, string medium)
		{
			Pdf.SaveState();

			Image img = App.Current.BusinessLayer.GenerateBarcode(text, encoding);

			if (img != null)
			{
				if (cy == 0)
				{
					cy = cx * ((float)img.Height / (float)img.Width);
				}

				if (cx == 0)
				{
					cx = cy * ((float)img.Width / (float)img.Height);
				}

				float tx = iTextSharp.text.Utilities.MillimetersToPoints(cx);
				float ty = iTextSharp.text.Utilities.MillimetersToPoints(cy);

				// An all-zero source rectangle places the whole image; otherwise sx, sy, scx, scy
				// crop it in pixels through Bitmap.Clone. The bottom edge is passed as y, and the
				// height comes before the width.
				if ((sx == 0) && (sy == 0) && (scx == 0) && (scy == 0))
				{
					Pdf.AddImage(img, ToPdfX(iTextSharp.text.Utilities.MillimetersToPoints(x)), ToPdfY(iTextSharp.text.Utilities.MillimetersToPoints(y)) - ty, ty, tx);
				}
				else
				{
					RectangleF sr = new RectangleF(sx, sy, scx, scy);

					Bitmap clone1 = new Bitmap(img);
					Bitmap clone2 = clone1.Clone(sr, clone1.PixelFormat);
					Pdf.AddImage(clone2, ToPdfX(iTextSharp.text.Utilities.MillimetersToPoints(x)), ToPdfY(iTextSharp.text.Utilities.MillimetersToPoints(y)) - ty, ty, tx);
					clone1.Dispose();
					clone2.Dispose();
				}

				img.Dispose();
			}

			Pdf.RestoreState();

			return;
		}

		/// <summary>
		/// Same sizing, cropping and placement as DrawBarcode, but for an image loaded from a file
		/// through the administration.
		/// </summary>
		public void DrawImage(float x, float y, float cx, float cy, string fileName, float sx, float sy, float scx, float scy, string medium)
		{
			Pdf.SaveState();

      Image img = App.Current.Administratie.LoadFileAsImage(fileName);

			if (img != null)
			{
				if (cy == 0)
				{
					cy = cx * ((float)img.Height / (float)img.Width);
				}

				if (cx == 0)
				{
					cx = cy * ((float)img.Width / (float)img.Height);
				}

				float tx = iTextSharp.text.Utilities.MillimetersToPoints(cx);
				float ty = iTextSharp.text.Utilities.MillimetersToPoints(cy);

				if ((sx == 0) && (sy == 0) && (scx == 0) && (scy == 0))
				{
					Pdf.AddImage(img, ToPdfX(iTextSharp.text.Utilities.MillimetersToPoints(x)), ToPdfY(iTextSharp.text.Utilities.MillimetersToPoints(y)) - ty, ty, tx);
				}
				else
				{
					RectangleF sr = new RectangleF(sx, sy, scx, scy);

					Bitmap clone1 = new Bitmap(img);
					Bitmap clone2 = clone1.Clone(sr, clone1.PixelFormat);
					Pdf.AddImage(clone2, ToPdfX(iTextSharp.text.Utilities.MillimetersToPoints(x)), ToPdfY(iTextSharp.text.Utilities.MillimetersToPoints(y)) - ty, ty, tx);
					clone1.Dispose();
					clone2.Dispose();
				}

				img.Dispose();
			}

			Pdf.RestoreState();

			return;
		}

    /// <summary>
    /// Ignored, since output goes to the file chosen in InitializeEngine.
    /// </summary>
    public void SetPrinter(string name)
    {
    }

    public string Medium
    {
      get
      {
        return "pdf";
      }
    }

		/// <summary>
		/// Builds the style by combining the bold, italic, underline and strikethrough flags. Name
		/// may list several fonts separated by commas, and the first one FontFactory knows wins. It
		/// is loaded as an embedded font, and again as not embedded if iTextSharp throws a
		/// DocumentException. If none match, a name containing "courier" or "times" (any case) maps
		/// to that built-in font, and any other name maps to Helvetica. For example, an
		/// unregistered "Courier New" becomes Courier. Height is converted from millimetres to
		/// points.
		/// </summary>
		protected iTextSharp.text.Font ToPdfFont(Fnt f)
		{
			int fs = iTextSharp.text.Font.NORMAL;
			if (f.Bold)
			{
				fs = fs | iTextSharp.text.Font.BOLD;
			}

			if (f.Italic)
			{
				fs = fs | iTextSharp.text.Font.ITALIC;
			}

			if (f.Underline)
			{
				fs = fs | iTextSharp.text.Font.UNDERLINE;
			}

			if (f.Strikethrough)
			{
				fs = fs | iTextSharp.text.Font.STRIKETHRU;
			}

			iTextSharp.text.Font ff = null;

			string[] fonts = f.Name.Split(",".ToCharArray());
			foreach (string font in fonts)
			{
				if (iTextSharp.text.FontFactory.Contains(font))
				{
					try
					{
						ff = iTextSharp.text.FontFactory.GetFont(font, iTextSharp.text.FontFactory.DefaultEncoding, true, iTextSharp.text.Utilities.MillimetersToPoints(f.Height), fs);
					}
					catch (iTextSharp.text.DocumentException)
					{
						ff = iTextSharp.text.FontFactory.GetFont(font, iTextSharp.text.FontFactory.DefaultEncoding, false, iTextSharp.text.Utilities.MillimetersToPoints(f.Height), fs);
					}
					break;
				}
			}

			if (ff == null)
			{
				if (f.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("courier"))
				{
					ff = iTextSharp.text.FontFactory.GetFont("Courier", iTextSharp.text.Utilities.MillimetersToPoints(f.Height), fs);
				}
				else
						if (f.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("times"))
						{
							ff = iTextSharp.text.FontFactory.GetFont("Times", iTextSharp.text.Utilities.MillimetersToPoints(f.Height), fs);
						}
						else
						{
							ff = iTextSharp.text.FontFactory.GetFont("Helvetica", iTextSharp.text.Utilities.MillimetersToPoints(f.Height), fs);
						}
			}

			return ff;
		}

		/// <summary>
		/// PDF measures y upward from the bottom, so y is subtracted from PrintableHeight: with a
		/// printable height of 842 pt, a y of 10 pt becomes 832.
		/// </summary>
		protected float ToPdfY(float y)
		{
			return -y + Pdf.PrintableHeight;
		}

		/// <summary>
		/// x needs no flip, because both systems grow to the right.
		/// </summary>
		protected float ToPdfX(float x)
		{
			return x;
		}
	}
}
