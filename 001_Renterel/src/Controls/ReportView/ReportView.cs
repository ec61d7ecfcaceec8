/*
 * Shows a report as an on-screen page preview by taking the IReportView printing calls and
 * forwarding each one, unchanged, to one of two back ends chosen by InputUnit. With
 * AbsoluteColumn, every call goes to the RenterelMemory text target; otherwise it goes to
 * ReportViewGDI. OnPaint draws ActivePage from whichever back end holds the pages. SetDisplaySize
 * sets the control's own width and height to that page's size at the current Zoom and screen DPI.
 * Resizing and zooming feed back into painting, because a size change runs OnResize, which
 * invalidates the control.
 */
namespace Renterel.Controls.ReportView
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using CommonTypes;
    using CommonTypes.Printing;
    using Renterel.Printing;
    using Renterel.Report;

	public class ReportView : System.Windows.Forms.UserControl, IReportView
	{
		/// <summary>
		/// Height in millimetres of one text-mode row; SetDisplaySize multiplies the row count by
		/// it to get the page height.
		/// </summary>
		private const float TextModeFontHeightMM = 3.5F;
		private const float TextModeFontWidthMM = 2.3F;
		public bool Grid;
        /// <summary>
        /// Zero-based page that OnPaint draws and SetDisplaySize measures; SetDisplaySize does
        /// nothing unless it lies between 0 and PageCount - 1.
        /// </summary>
        public int ActivePage = 0;
        /// <summary>
        /// AbsoluteColumn routes every drawing call to textTarget, while Milimeters makes OnPaint,
        /// OnResize, PageCount and SetDisplaySize use ReportViewGDI.
        /// </summary>
        public InputUnits InputUnit = InputUnits.Milimeters;
        /// <summary>
        /// Text back end used with AbsoluteColumn; OnPaint only draws from it once its sb buffer is
        /// non-null.
        /// </summary>
        internal RenterelMemory textTarget = new RenterelMemory(null);
        public ReportViewGDI ReportViewGDI = new ReportViewGDI();


        /// <summary>
        /// Zoom in percent, 100 being actual size; ZoomIn and ZoomOut keep it between 25 and 800,
        /// but the Zoom setter itself accepts any value.
        /// </summary>
        protected int _zoom = 100;

		private System.ComponentModel.IContainer components;

        public ReportView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears to white and draws a one-pixel black border first, so design mode and a text
        /// target with nothing loaded still show an empty framed page. In text mode the font size
        /// and text offset scale with horizontal DPI and zoom. At 96 DPI and zoom 100 the size is
        /// about 8.69, and the text starts at (26, 40) because Convert.ToInt32 rounds 26.08 and
        /// 39.69.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(Brushes.White, this.ClientRectangle);
            e.Graphics.DrawRectangle(Pens.Black, this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Right - 1, this.ClientRectangle.Bottom - 1);
            if (this.DesignMode) {
                e.Graphics.DrawString("ReportView", this.Font, Brushes.Black, 0, 0);
                return;
            }
            if (this.InputUnit == InputUnits.Milimeters) {
                // The GDI back end paints the whole page itself, and the return keeps the text
                // branch from also running in millimetre mode.
                this.ReportViewGDI.Paint(e.Graphics, this.ActivePage);
                return;
            }
            else if (this.textTarget.sb != null) { //zou bij nieuwe pagina maar een refresh doen
                string s = textTarget.GeneratePage(ActivePage);
                float Pt = 0.09055118f * e.Graphics.DpiX * (float)Zoom / 100.0f;
                Font f = new Font(FontFamily.GenericMonospace, Pt);
                StringFormat fmt = new StringFormat();
                fmt.FormatFlags |= StringFormatFlags.FitBlackBox;
                fmt.FormatFlags |= StringFormatFlags.NoClip;
                float xpos = Convert.ToInt32(0.27165353f * e.Graphics.DpiX * (float)Zoom / 100.0f);
                float ypos = Convert.ToInt32(0.41338584f * e.Graphics.DpiX * (float)Zoom / 100.0f);
                e.Graphics.DrawString(s, f, Brushes.Black, new PointF(xpos, ypos), fmt);
            }
        }

        #region manual methods
        /// <summary>
        /// In GDI mode the back end also receives the current client rectangle as its page area.
        /// </summary>
        public void Init(bool first, string title) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                textTarget.Init(first, title);
            } else
                this.ReportViewGDI.Init(this.ClientRectangle);
        }

        public bool Done(bool last) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                return textTarget.Done(last);
            } else
                return ReportViewGDI.Done(last);
        }

        public void StartPage(float PageCX, float PageCY, PageOrientation orientation, string title, string medium, Dictionary<string, string> attributes) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                textTarget.StartPage(PageCX, PageCY, orientation, title, medium, attributes);
            } else
                ReportViewGDI.StartPage(PageCX, PageCY, orientation, title, medium, attributes);
        }

        /// <summary>
        /// Only the text back end is told that a page ended; in GDI mode this call does nothing.
        /// </summary>
        public void EndPage(string medium) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                textTarget.EndPage(medium);
            }
        }


        public void AddFont(int FontIndex, string Name, float Height, float Width, bool Bold, bool Italic, bool Underline, bool Strikethrough, string medium) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                textTarget.AddFont(FontIndex, Name, Height, Width, Bold, Italic, Underline, Strikethrough, medium);
            } else
                ReportViewGDI.AddFont(FontIndex, Name, Height, Width, Bold, Italic, Underline, Strikethrough, medium);
        }


        public void SetFont(int FontIndex, string medium) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                textTarget.SetFont(FontIndex, medium);
            } else
                ReportViewGDI.SetFont(FontIndex, medium);
        }


        public void TextOut(
            float x, float y, float cx, float cy, string align,
            Color color, string text, CommonTypes.Printing.TextFormatFlags tff,
            string dataType, Color bgColor, int colWidth, string medium,
            float rotate
            ) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                textTarget.TextOut(x, y, cx, cy, align, color, text, tff, dataType, bgColor, colWidth, medium, rotate);
            } else
                ReportViewGDI.TextOut(x, y, cx, cy, align, color, text, tff, dataType, bgColor, colWidth, medium, rotate);
        }

        public void DrawLine(float sx, float sy, float ex, float ey, Color color, float linewidth, string medium, bool dashed) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                textTarget.DrawLine(sx, sy, ex, ey, color, linewidth, medium, dashed);
            } else
                ReportViewGDI.DrawLine(sx, sy, ex, ey, color, linewidth, medium, dashed);
        }

        public void FillRectangle(float x, float y, float cx, float cy, Color color, string medium) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                textTarget.FillRectangle(x, y, cx, cy, color, medium);
            } else
                ReportViewGDI.FillRectangle(x, y, cx, cy, color, medium);
        }

        //AE_PRINTER_BARCODE simulated
        public void DrawBarcode(float x, float y, float cx, float cy, string text, float sx, float sy, float scx, float scy, string encoding, string medium) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                textTarget.DrawBarcode(x, y, cx, cy, text, sx, sy, scx, scy, encoding, medium);
            } else
                ReportViewGDI.DrawBarcode(x, y, cx, cy, text, sx, sy, scx, scy, encoding, medium);
        }

        //AE_PRINTER_IMAGE simulated
        public void DrawImage(float x, float y, float cx, float cy, string fileName, float sx, float sy, float scx, float scy, string medium, string align, bool keepAspectRatio) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                textTarget.DrawImage(x, y, cx, cy, fileName, sx, sy, scx, scy, medium, align, keepAspectRatio);
            } else
                ReportViewGDI.DrawImage(x, y, cx, cy, fileName, sx, sy, scx, scy, medium, align, keepAspectRatio);
        }

        //AE_PRINTER_CIRCLE (or PIE, when fill=true) simulated
        public void DrawCircle(float x, float y, float cx, float cy, Color color, string medium, float lineWidth, bool fill) {
            if (this.InputUnit == InputUnits.AbsoluteColumn) {
                textTarget.DrawCircle(x, y, cx, cy, color, medium,lineWidth,fill);
            } else {
                ReportViewGDI.DrawCircle(x, y, cx, cy, color, medium,lineWidth,fill);
            }
        }

		public void SetPrinter(string name) {
		}
        #endregion


		/// <summary>
		/// In millimetre mode, every font cached in ReportViewGDI.Fonts is disposed and its slot
		/// set to null, so no disposed font stays reachable through the table. The GDI page bounds
		/// then follow the new client rectangle. Invalidate(true) repaints the control and its
		/// children at the new size.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (this.InputUnit == InputUnits.Milimeters) {
                foreach (int k in ReportViewGDI.Fonts.Keys) {
					Fnt f = (Fnt)ReportViewGDI.Fonts[k];
                    if (f.f != null) {
                        f.f.Dispose();
						f.f = null;
                    }
				}

				ReportViewGDI.PageBounds = this.ClientRectangle;
			}
			base.OnResize (e);
            this.Invalidate(true);
		}

		/// <summary>
		/// Setting Zoom immediately resizes the control through SetDisplaySize, and that resize
		/// runs OnResize and a repaint.
		/// </summary>
		public int Zoom
		{
			get
			{
				return this._zoom;
			}

			set
			{
				this._zoom = value;
				this.SetDisplaySize();
			}
		}
		/// <summary>
		/// Counts pages in the back end for the current unit, the GDI side for Milimeters and the
		/// text side for any other unit, and returns 0 when that back end is null.
		/// </summary>
		public int PageCount
		{
			get {
                if (this.InputUnit == InputUnits.Milimeters) {
                    if (this.ReportViewGDI != null)
                        return this.ReportViewGDI.Pages.Count;
                } else {
                    if (this.textTarget != null)
                        return this.textTarget.Pages.Count;
                }
				return 0;
			}
		}

        /// <summary>
        /// Page sizes are treated as millimetres and turned into pixels by dividing by 25.4 mm per
        /// inch, then multiplying by DPI and zoom percent. Nothing changes until the chosen back
        /// end has a Pages list and ActivePage is in range.
        /// </summary>
        public void SetDisplaySize() {
            Graphics g = this.CreateGraphics();
            bool Loaded = false;
            if (this.InputUnit == InputUnits.Milimeters) {
                if (this.ReportViewGDI.Pages != null)
                    Loaded = true;
            } else {
                if (this.textTarget.Pages != null)
                    Loaded = true;
            }
            if (Loaded == true && this.ActivePage >= 0 && this.ActivePage < this.PageCount) {
                CommonTypes.Printing.Page page;
                if (this.InputUnit == InputUnits.Milimeters)
                    page = this.ReportViewGDI.Pages[ActivePage];
                else
                    page = this.textTarget.Pages[ActivePage];
                float cx, cy;
                if (this.InputUnit == InputUnits.Milimeters) {
                    cx = page.cx;
                    cy = page.cy;
                } else {
					// A text page with no stored size is measured from its content: the width is
					// the longest line and the height is the line count, after carriage returns
					// are removed.
					cx = page.cx;
					cy = page.cy;
					string[] lines = null;
					if(textTarget!=null) lines= page.PageContent.Replace("\r","").Split('\n');
					if (cx == 0 && lines != null) {
						cx = 0;
						foreach (string line in lines)
							cx = Math.Max(line.Length, cx);
				    }
					if (cy == 0 && lines != null)
						cy = lines.Length;
					// Six units of margin are added to each dimension, then each column counts as
					// 2 mm and each row as TextModeFontHeightMM. For 80-column, 60-line text, cx =
					// (80 + 6) * 2 = 172 and cy = 66 * 3.5 = 231, which at 96 DPI and zoom 100
					// gives a 650 by 873 pixel control.
					cx = cx + 6;
					cy = cy + 6;
					cx = cx * 2;
					cy = cy * TextModeFontHeightMM;

                }
                this.Width = Convert.ToInt32(cx / 25.4f * g.DpiX * this.Zoom / 100);
                this.Height = Convert.ToInt32(cy / 25.4f * g.DpiY * this.Zoom / 100);
            }
        }


        /// <summary>
        /// Raises zoom by 25 and caps it at 800. When the cap applies the setter runs twice, so the
        /// control is resized once at 825 and again at 800.
        /// </summary>
        public int ZoomIn() {
            this.Zoom += 25;
            if (this.Zoom > 800) this.Zoom = 800;
            return this.Zoom;
        }

        /// <summary>
        /// Lowers zoom by 25 with a floor of 25 and returns the kept value; starting from 25, the
        /// setter first applies 0 and then 25.
        /// </summary>
        public int ZoomOut() {
            this.Zoom -= 25;
            if (this.Zoom < 25) this.Zoom = 25;
            return this.Zoom;
        }


        /// <summary>
        /// On explicit disposal, the designer container and both back ends are disposed, whichever
        /// InputUnit was in use.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null)
                    components.Dispose();
            }
            if (disposing) {
                if (ReportViewGDI != null)
                    ReportViewGDI.Dispose();
                if (textTarget != null)
                    textTarget.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Methods Generated by the Designer

        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font; 
        }

        #endregion
        public string Medium {
            get { return "printer"; }
        }


    }
}
