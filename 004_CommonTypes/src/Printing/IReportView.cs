/*
 * Declares a drawing target for reports. Init and Done take first and last flags, and StartPage
 * and EndPage bound each page. Fonts are registered with AddFont and later selected with SetFont
 * by the same FontIndex. Drawing calls place content by x, y and a cx, cy size, and most calls
 * carry a medium string.
 */
using System.Drawing;
using System.Collections.Generic;

namespace CommonTypes.Printing
{
    public interface IReportView
    {
        void Init(bool first, string title);

        bool Done(bool last);

        void StartPage(float PageCX, float PageCY, PageOrientation orientation, string title, string medium, System.Collections.Generic.Dictionary<string, string> attributes);

        void EndPage(string medium);

        /// <summary>
        /// FontIndex is the key that SetFont later uses to select this font.
        /// </summary>
        void AddFont(int FontIndex, string Name, float Height, float Width, bool Bold, bool Italic, bool Underline, bool Strikethrough, string medium);

        void SetFont(int FontIndex, string medium);

        /// <summary>
        /// Here tff is CommonTypes.Printing.TextFormatFlags, because types in the enclosing
        /// namespace take precedence over imported ones.
        /// </summary>
        void TextOut(float x, float y, float cx, float cy, string align, Color color, string text, TextFormatFlags tff, string dataType, Color bgColor, int colWidth, string medium, float rotate);

        void DrawLine(float sx, float sy, float ex, float ey, Color color, float linewidth, string medium, bool dashed);

        void FillRectangle(float x, float y, float cx, float cy, Color color, string medium);

        void DrawCircle(float x, float y, float cx, float cy, Color color, string medium, float lineWidth, bool fill);

        void DrawImage(float x, float y, float cx, float cy, string fileName, float sx, float sy, float scx, float scy, string medium, string align, bool keepAspectRatio);

        void DrawBarcode(float x, float y, float cx, float cy, string text, float sx, float sy, float scx, float scy, string encoding, string medium);

        void SetPrinter(string name);

        string Medium { get; }
    }
}
