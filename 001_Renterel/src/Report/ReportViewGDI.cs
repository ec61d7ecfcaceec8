using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using CommonTypes;
using CommonTypes.Printing;

namespace Renterel.Report
{
    /// <summary>
    /// Replays recorded pages on a Graphics: the preview control paints with it and the printer
    /// engine prints with it. Millimetres become page units (pixels on screen) through the dpi
    /// ExecutePageCmds derives from PageBounds; a text's y is the baseline of its first line.
    /// </summary>
    public class ReportViewGDI : PrintCmdListProcessor
    {
        protected Graphics g;
        protected Dictionary<string, Image> Images = new Dictionary<string, Image>();

        public void Paint(Graphics graphics, int page)
        {
            g = graphics;
            ExecutePageCmds(page);
            g = null;
        }

        public override void _StartPage(float PageCX, float PageCY, PageOrientation orientation, string title, string medium, Dictionary<string, string> attributes) { }
        public override void _EndPage(string medium) { }

        static float F(string s) { return MelriNor.Conversions.StringToFloat(s); }
        static Color C(List<string> p, int i)
        {
            return Color.FromArgb(MelriNor.Conversions.StringToInt(p[i + 3]), MelriNor.Conversions.StringToInt(p[i]), MelriNor.Conversions.StringToInt(p[i + 1]), MelriNor.Conversions.StringToInt(p[i + 2]));
        }
        protected float PX(float mm) { return mm * dpiX / 25.4F; }
        protected float PY(float mm) { return mm * dpiY / 25.4F; }

        /// <summary>
        /// The GDI font of the current report font, made again when the scale has changed. The
        /// height is the em size in millimetres, as the ReportGenerator measures it; the font is
        /// sized in world units, so it follows the page unit of the Graphics.
        /// </summary>
        protected Font GetFont()
        {
            Fnt f = Fonts[CurrentFontIdx];
            float size = PY(f.Height);
            if (f.f == null || Math.Abs(f.f.Size - size) > 0.01F)
            {
                if (f.f != null) f.f.Dispose();
                FontStyle style = FontStyle.Regular;
                if (f.Bold) style |= FontStyle.Bold;
                if (f.Italic) style |= FontStyle.Italic;
                if (f.Underline) style |= FontStyle.Underline;
                if (f.Strikethrough) style |= FontStyle.Strikeout;
                f.f = new Font(f.Name.Split(',')[0].Trim(), size, style, GraphicsUnit.World);
            }
            return f.f;
        }

        /// <summary>
        /// Without a width the text is aligned on x; with one it is aligned in the box and, with
        /// the wrap flag, wrapped. rotate turns it counter-clockwise (degrees) around x, y.
        /// </summary>
        public override void _TextOut(Command cmd)
        {
            List<string> p = cmd.prms;
            Font font = GetFont();
            float ascent = font.Size * font.FontFamily.GetCellAscent(font.Style) / font.FontFamily.GetEmHeight(font.Style);
            StringFormat sf = new StringFormat(StringFormatFlags.NoClip);
            if ((MelriNor.Conversions.StringToInt(p[10]) & (int)CommonTypes.Printing.TextFormatFlags.Wrap) == 0)
                sf.FormatFlags |= StringFormatFlags.NoWrap;
            sf.Alignment = p[4] == "center" ? StringAlignment.Center : (p[4] == "right" ? StringAlignment.Far : StringAlignment.Near);
            float cx = PX(F(p[2]));
            GraphicsState state = g.Save();
            g.TranslateTransform(PX(F(p[0])), PY(F(p[1])));
            float rotate = F(p[18]);
            if (rotate != 0) g.RotateTransform(-rotate);
            using (Brush b = new SolidBrush(C(p, 6)))
            {
                string text = p[5].Replace("\t", "");
                if (cx > 0) g.DrawString(text, font, b, new RectangleF(0, -ascent, cx, 0), sf);
                else g.DrawString(text, font, b, new PointF(0, -ascent), sf);
            }
            g.Restore(state);
            sf.Dispose();
        }

        public override void _DrawLine(Command cmd)
        {
            List<string> p = cmd.prms;
            using (Pen pen = new Pen(C(p, 5), PX(F(p[4]))))
            {
                if (p[10] == "true") pen.DashStyle = DashStyle.Dash;
                g.DrawLine(pen, PX(F(p[0])), PY(F(p[1])), PX(F(p[2])), PY(F(p[3])));
            }
        }

        public override void _FillRectangle(Command cmd)
        {
            List<string> p = cmd.prms;
            using (Brush b = new SolidBrush(C(p, 4)))
                g.FillRectangle(b, PX(F(p[0])), PY(F(p[1])), PX(F(p[2])), PY(F(p[3])));
        }

        public override void _DrawCircle(Command cmd)
        {
            List<string> p = cmd.prms;
            RectangleF r = new RectangleF(PX(F(p[0])), PY(F(p[1])), PX(F(p[2])), PY(F(p[3])));
            if (p[10] == "true")
                using (Brush b = new SolidBrush(C(p, 4))) g.FillEllipse(b, r);
            else
                using (Pen pen = new Pen(C(p, 4), PX(F(p[9])))) g.DrawEllipse(pen, r);
        }

        /// <summary>
        /// Images are loaded once per file name and kept until Dispose, since a preview paints
        /// the same page many times.
        /// </summary>
        public override void _DrawImage(Command cmd)
        {
            List<string> p = cmd.prms;
            Image img;
            if (!Images.TryGetValue(p[4], out img))
            {
                img = App.Current.Administratie.LoadFileAsImage(p[4]);
                Images[p[4]] = img;
            }
            DrawPicture(img, p, p[10], p[11] == "true");
        }

        public override void _DrawBarcode(Command cmd)
        {
            List<string> p = cmd.prms;
            string key = "barcode:" + p[9] + ":" + p[4];
            Image img;
            if (!Images.TryGetValue(key, out img))
            {
                img = App.Current.BusinessLayer.GenerateBarcode(p[4], p[9]);
                Images[key] = img;
            }
            DrawPicture(img, p, "left", false);
        }

        /// <summary>
        /// prms 0-3 give the box in millimetres; a zero width or height follows from the other
        /// and the image's aspect ratio. prms 5-8 crop the image in pixels when any is set. With
        /// keepAspectRatio the image is fitted into the box and placed by align.
        /// </summary>
        protected void DrawPicture(Image img, List<string> p, string align, bool keepAspectRatio)
        {
            if (img == null) return;
            float x = F(p[0]), y = F(p[1]), cx = F(p[2]), cy = F(p[3]);
            RectangleF src = new RectangleF(F(p[5]), F(p[6]), F(p[7]), F(p[8]));
            if (src.X == 0 && src.Y == 0 && src.Width == 0 && src.Height == 0)
                src = new RectangleF(0, 0, img.Width, img.Height);
            if (cy == 0) cy = cx * src.Height / src.Width;
            if (cx == 0) cx = cy * src.Width / src.Height;
            if (keepAspectRatio)
            {
                float w = cy * src.Width / src.Height;
                if (w < cx)
                {
                    if (align == "center") x += (cx - w) / 2;
                    else if (align == "right") x += cx - w;
                    cx = w;
                }
                else cy = cx * src.Height / src.Width;
            }
            g.DrawImage(img, new RectangleF(PX(x), PY(y), PX(cx), PY(cy)), src, GraphicsUnit.Pixel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Image img in Images.Values) if (img != null) img.Dispose();
                Images.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
