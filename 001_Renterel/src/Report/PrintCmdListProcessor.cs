/*
 * Collects a report's drawing calls into per-page command lists, then replays one page at a time
 * through abstract _ methods that a concrete output implements. Each public drawing method packs
 * its arguments into a Command whose prms list holds strings in a fixed order, then appends it to
 * the last page in Pages, so StartPage has to come before any drawing call. Fonts are registered
 * by index in Fonts, and SetFont commands refer to them only through that index. ExecutePageCmds
 * derives dpiX and dpiY from PageBounds and the page size before it dispatches each stored command
 * by its cmd name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using CommonTypes;
using CommonTypes.Printing;

namespace Renterel.Report
{
    /// <summary>
    /// Subclasses supply the rendering in the abstract members and may override Done, ExecuteCmd
    /// and Dispose(bool). The fonts held in Fonts are disposed with the processor.
    /// </summary>
    public abstract class PrintCmdListProcessor : IDisposable
    {
        /// <summary>
        /// Keyed by the caller's font index. AddFont replaces an entry that has the same index
        /// instead of adding a second one.
        /// </summary>
        public Dictionary<int, Fnt> Fonts = new Dictionary<int, Fnt>();
        public List<Page> Pages = new List<Page>();
        /// <summary>
        /// Output area that ExecutePageCmds uses to scale page millimetres. It is set by Init.
        /// </summary>
        public Rectangle PageBounds;
        /// <summary>
        /// The defaults of 96 stay in force until ExecutePageCmds recomputes both values for a page
        /// with a non-zero size.
        /// </summary>
        public float dpiX = 96,
            dpiY = 96;

        /// <summary>
        /// Index chosen by the most recent SetFont command during replay, or 0 when that index was
        /// not registered.
        /// </summary>
        protected int CurrentFontIdx;
        protected PrintCmdListProcessor() { }

        #region pure virtual

        public abstract void _StartPage(float PageCX, float PageCY, PageOrientation orientation, string title, string medium, Dictionary<string, string> attributes);
        public abstract void _EndPage(string medium);
        public abstract void _TextOut(Command cmd);
        public abstract void _DrawLine(Command cmd);
        public abstract void _FillRectangle(Command cmd);
        public abstract void _DrawImage(Command cmd);
        public abstract void _DrawBarcode(Command cmd);
        public abstract void _DrawCircle(Command cmd);

        #endregion

        /// <summary>
        /// Starts a fresh run by replacing the page and font collections, so anything recorded
        /// earlier is no longer reachable through this object.
        /// </summary>
        public void Init(Rectangle pageBounds)
        {
            Pages = new List<Page>();
            Fonts = new Dictionary<int, Fnt>();
            PageBounds = pageBounds;
        }

        /// <summary>
        /// The base version has nothing to finish and reports success. Subclasses override it.
        /// </summary>
        public virtual bool Done(bool last)
        {
            return true;
        }

        /// <summary>
        /// Only the size, orientation and title are stored on the new page; medium and attributes
        /// are not kept. Later drawing calls go to this page until the next StartPage.
        /// </summary>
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
            // Indexer assignment, so a repeated FontIndex overwrites the earlier font.
            Fonts[FontIndex] = f;
        }

        public void SetFont(int FontIndex, string medium)
        {
            Command c = new Command();
            c.cmd = "SetFont";
            // Only the index is stored. The font itself is looked up in Fonts at replay, so a font
            // added after this call but before replay is still found.
            c.prms.Add(FontIndex.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(medium);
            // Like every recording method, this appends to the last page. With no page started,
            // Pages.Count - 1 is -1 and the list indexer throws.
            Pages[Pages.Count - 1].cmds.Add(c);
        }

        public bool HasFont(int FontIndex)
        {
            return Fonts.ContainsKey(FontIndex);
        }

        /// <summary>
        /// The order in prms is fixed because readers index into it: 0-3 x, y, cx, cy; 4 align; 5
        /// text; 6-9 R, G, B, A; 10 flags as int; 11 dataType; 12-15 background R, G, B, A; 16
        /// colWidth; 17 medium; 18 rotate.
        /// </summary>
        public void TextOut(float x, float y, float cx, float cy, string align, Color color, string text, TextFormatFlags tff, string dataType, Color bgColor, int colWidth, string medium, float rotate)
        {
            Command c = new Command();
            c.cmd = "TextOut";
            c.prms.Add(MelriNor.Conversions.FloatToString(x));
            c.prms.Add(MelriNor.Conversions.FloatToString(y));
            c.prms.Add(MelriNor.Conversions.FloatToString(cx));
            c.prms.Add(MelriNor.Conversions.FloatToString(cy));
            c.prms.Add(align);
            c.prms.Add(text);
            // Colour channels are written with the invariant culture, so the strings parse back
            // the same under any locale.
            c.prms.Add(color.R.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.G.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.B.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.A.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(((int)tff).ToString(CultureInfo.InvariantCulture));
            c.prms.Add(dataType);
            c.prms.Add(bgColor.R.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(bgColor.G.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(bgColor.B.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(bgColor.A.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(colWidth.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(medium);
            c.prms.Add(MelriNor.Conversions.FloatToString(rotate));
            Pages[Pages.Count - 1].cmds.Add(c);
        }

        /// <summary>
        /// Layout: 0-3 start and end points, 4 line width, 5-8 R, G, B, A, 9 medium, 10 dashed.
        /// Here the width comes before the colour, unlike in DrawCircle.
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
            c.prms.Add(color.R.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.G.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.B.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.A.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(medium);
            // The flag is stored as lowercase true or false.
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
            c.prms.Add(color.R.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.G.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.B.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.A.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(medium);
            Pages[Pages.Count - 1].cmds.Add(c);
        }

        /// <summary>
        /// Layout: 0-3 box, 4-7 R, G, B, A, 8 medium, 9 line width, 10 fill flag.
        /// </summary>
        public void DrawCircle(float x, float y, float cx, float cy, Color color, string medium, float lineWidth, bool fill)
        {
            Command c = new Command();
            c.cmd = "DrawCircle";
            c.prms.Add(MelriNor.Conversions.FloatToString(x));
            c.prms.Add(MelriNor.Conversions.FloatToString(y));
            c.prms.Add(MelriNor.Conversions.FloatToString(cx));
            c.prms.Add(MelriNor.Conversions.FloatToString(cy));
            c.prms.Add(color.R.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.G.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.B.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(color.A.ToString(CultureInfo.InvariantCulture));
            c.prms.Add(medium);
            c.prms.Add(MelriNor.Conversions.FloatToString(lineWidth));
            c.prms.Add(fill ? "true" : "false");
            Pages[Pages.Count - 1].cmds.Add(c);
        }

        /// <summary>
        /// Layout: 0-3 target box, 4 text, 5-8 sx, sy, scx, scy, 9 encoding, 10 medium.
        /// </summary>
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
        /// The first slots match DrawBarcode, with the file name at 4, then sx to scy at 5-8,
        /// medium at 9, align at 10 and keepAspectRatio at 11.
        /// </summary>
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
        /// Replays one stored page. An index outside 0 to Pages.Count - 1 is ignored without error.
        /// </summary>
        public void ExecutePageCmds(int page)
        {
            if (page >= Pages.Count || page < 0) return;
            Page p = Pages[page];

            // A page with zero width or height is skipped whole, which also keeps the divisions
            // below from dividing by zero.
            if (p.cx != 0 && p.cy != 0)
            {
                // Page sizes are in millimetres, so units per inch = bounds size * 25.4 / page
                // size. For example, a width of 794 over a 210 mm page gives 794 * 25.4 / 210 ≈
                // 96.04.
                dpiX = (PageBounds.Width * 25.4F / p.cx);
                dpiY = (PageBounds.Height * 25.4F / p.cy);				//source is in mm
                foreach (Command c in p.cmds) ExecuteCmd(c);
            }
        }

        /// <summary>
        /// Dispatches by command name. A name with no matching case is skipped without error.
        /// </summary>
        protected virtual void ExecuteCmd(Command cmd)
        {
            switch (cmd.cmd)
            {
                case "SetFont": CurrentFontIdx = _SetFont(cmd); break;
                case "TextOut": _TextOut(cmd); break;
                case "DrawLine": _DrawLine(cmd); break;
                case "FillRectangle": _FillRectangle(cmd); break;
                case "DrawImage": _DrawImage(cmd); break;
                case "DrawBarcode": _DrawBarcode(cmd); break;
                case "DrawCircle": _DrawCircle(cmd); break;
            }
        }

        /// <summary>
        /// Parses the index from prms[0] and falls back to 0 when no font with that index was
        /// added. CurrentFontIdx therefore holds either a registered index or 0.
        /// </summary>
        public int _SetFont(Command cmd)
        {
            int FontIndex = MelriNor.Conversions.StringToInt(cmd.prms[0]);
            if (!Fonts.ContainsKey(FontIndex)) return 0;
            return FontIndex;
        }

        /// <summary>
        /// Unpacks prms 0-4 as width, height, orientation number, title and medium, and forwards
        /// the command's Attributes.
        /// </summary>
        void _StartPage(Command cmd)
        {
            _StartPage(MelriNor.Conversions.StringToFloat(cmd.prms[0]), MelriNor.Conversions.StringToFloat(cmd.prms[1]), (PageOrientation)MelriNor.Conversions.StringToInt(cmd.prms[2]), cmd.prms[3], cmd.prms[4], cmd.Attributes);
        }

        /// <summary>
        /// Forwards prms[0] as the medium.
        /// </summary>
        void _EndPage(Command cmd)
        {
            _EndPage(cmd.prms[0]);
        }

        #region disposing
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

        /// <summary>
        /// Fonts are disposed only on an explicit Dispose. From the finalizer (disposing is false)
        /// they are left alone, because other managed objects may already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (KeyValuePair<int, Fnt> kv in Fonts) kv.Value.Dispose();
            }
        }
        #endregion disposing

        #region destructor
        /// <summary>
        /// The finalizer path releases nothing itself; see Dispose(bool).
        /// </summary>
        ~PrintCmdListProcessor() { Dispose(false); }
        #endregion destructor
    }
}
