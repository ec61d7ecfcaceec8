using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Printing;

namespace Renterel.Printing
{
    /// <summary>
    /// Text-mode target: positions are columns and lines, and text is laid into a character grid
    /// per page. Graphics are left out. Each page's text is in PageContent, the whole document
    /// in sb, pages ended by a form feed unless the page says formfeed="false".
    /// </summary>
    public class RenterelMemory : IReportView, IDisposable
    {
        protected Form OwnerForm;
        public StringBuilder sb = new StringBuilder();
        public List<Page> Pages = new List<Page>();
        protected List<StringBuilder> Lines;
        protected string FormFeed = "";

        public RenterelMemory(Form owner)
        {
            OwnerForm = owner;
        }

        public void Init(bool first, string title)
        {
            if (first)
            {
                sb = new StringBuilder();
                Pages = new List<Page>();
            }
        }

        public bool Done(bool last)
        {
            return true;
        }

        public void StartPage(float PageCX, float PageCY, PageOrientation orientation, string title, string medium, Dictionary<string, string> attributes)
        {
            Page p = new Page();
            p.cx = PageCX;
            p.cy = PageCY;
            p.PageOrientation = orientation;
            p.Title = title;
            Pages.Add(p);
            Lines = new List<StringBuilder>();
            FormFeed = (attributes != null && attributes.ContainsKey("formfeed")) ? attributes["formfeed"] : "";
        }

        /// <summary>
        /// A page with a line count is padded to it, so continuous forms stay aligned.
        /// </summary>
        public void EndPage(string medium)
        {
            Page p = Pages[Pages.Count - 1];
            while (Lines.Count < (int)p.cy) Lines.Add(new StringBuilder());
            List<string> text = new List<string>();
            foreach (StringBuilder l in Lines) text.Add(l.ToString().TrimEnd());
            p.PageContent = string.Join("\r\n", text.ToArray());
            sb.Append(p.PageContent);
            sb.Append(FormFeed == "false" ? "\r\n" : "\f");
        }

        /// <summary>
        /// x and y are the column and line; a width above 0 makes a field of that many
        /// characters, cut or padded by the alignment. Every text line goes one line lower.
        /// </summary>
        public void TextOut(float x, float y, float cx, float cy, string align, Color color, string text, CommonTypes.Printing.TextFormatFlags tff, string dataType, Color bgColor, int colWidth, string medium, float rotate)
        {
            int col = (int)Math.Round(x);
            int row = (int)Math.Round(y);
            int width = (int)Math.Round(cx);
            foreach (string line in text.Replace("\r", "").Replace("\t", " ").Split('\n'))
            {
                string s = line;
                if (width > 0)
                {
                    if (s.Length > width) s = s.Substring(0, width);
                    else if (align == "right") s = s.PadLeft(width);
                    else if (align == "center") s = s.PadLeft((width + s.Length) / 2).PadRight(width);
                    else s = s.PadRight(width);
                }
                Put(row++, col, s);
            }
        }

        protected void Put(int row, int col, string s)
        {
            while (Lines.Count <= row) Lines.Add(new StringBuilder());
            StringBuilder l = Lines[row];
            if (l.Length < col + s.Length) l.Append(' ', col + s.Length - l.Length);
            l.Remove(col, s.Length);
            l.Insert(col, s);
        }

        public string GeneratePage(int i)
        {
            if (i < 0 || i >= Pages.Count) return "";
            return Pages[i].PageContent;
        }

        public void AddFont(int FontIndex, string Name, float Height, float Width, bool Bold, bool Italic, bool Underline, bool Strikethrough, string medium) { }
        public void SetFont(int FontIndex, string medium) { }
        public void DrawLine(float sx, float sy, float ex, float ey, Color color, float linewidth, string medium, bool dashed) { }
        public void FillRectangle(float x, float y, float cx, float cy, Color color, string medium) { }
        public void DrawCircle(float x, float y, float cx, float cy, Color color, string medium, float lineWidth, bool fill) { }
        public void DrawImage(float x, float y, float cx, float cy, string fileName, float sx, float sy, float scx, float scy, string medium, string align, bool keepAspectRatio) { }
        public void DrawBarcode(float x, float y, float cx, float cy, string text, float sx, float sy, float scx, float scy, string encoding, string medium) { }
        public void SetPrinter(string name) { }

        public string Medium
        {
            get { return "raw"; }
        }

        public void Dispose()
        {
        }
    }
}
