/*
 * Records each IReportView call as a Command whose arguments are turned into strings, and replays
 * the list later by parsing those strings back from the same positions. Add does the conversion
 * for every recording method. Play reads each command name, rebuilds the typed arguments with F,
 * I, B and C, and calls the view. MakeOneRun can be called between recording and playing to merge
 * runs appended one after another.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using MelriNor;

namespace CommonTypes.Printing
{
    /// <summary>
    /// Records every call of a report run as a Command, so the run can be played again into any
    /// IReportView (preview, printer, PDF, spreadsheet). The argument layout per command is the
    /// one PrintCmdListProcessor reads. Drawing commands whose medium is set and differs from the
    /// Medium of the view they are played into are left out.
    /// </summary>
    public class PrintCmdList : IReportView
    {
        public List<Command> cmds = new List<Command>();
        /// <summary>
        /// The medium this list reports when it is itself played into; with the default empty value
        /// only commands recorded without a medium pass Shows.
        /// </summary>
        public string Medium { get; set; } = "";

        /// <summary>
        /// Floats go through Conversions.FloatToString and bools become "true" or "false" so that F
        /// and B can read them back. Everything else, including enums already cast to int and
        /// colour bytes, is written with the invariant culture. A null becomes an empty string, so
        /// a null medium replays as shown in every view.
        /// </summary>
        Command Add(string name, params object[] prms)
        {
            Command c = new Command();
            c.cmd = name;
            foreach (object o in prms)
            {
                if (o is float) c.prms.Add(Conversions.FloatToString((float)o));
                else if (o is bool) c.prms.Add((bool)o ? "true" : "false");
                else c.prms.Add(Convert.ToString(o, CultureInfo.InvariantCulture) ?? "");
            }
            cmds.Add(c);
            return c;
        }

        public void Init(bool first, string title) { Add("Init", first, title); }

        /// <summary>
        /// Always reports success while recording; the real view answers only when Play calls it.
        /// </summary>
        public bool Done(bool last) { Add("Done", last); return true; }

        public void StartPage(float PageCX, float PageCY, PageOrientation orientation, string title, string medium, Dictionary<string, string> attributes)
        {
            Command c = Add("StartPage", PageCX, PageCY, (int)orientation, title, medium);
            // The attributes are copied, so later changes by the caller do not alter the recorded
            // page. With null the Command keeps its empty dictionary, and Play passes that empty
            // dictionary on, not null.
            if (attributes != null) c.Attributes = new Dictionary<string, string>(attributes);
        }

        public void EndPage(string medium) { Add("EndPage", medium); }

        public void AddFont(int FontIndex, string Name, float Height, float Width, bool Bold, bool Italic, bool Underline, bool Strikethrough, string medium)
        {
            Add("AddFont", FontIndex, Name, Height, Width, Bold, Italic, Underline, Strikethrough, medium);
        }

        public void SetFont(int FontIndex, string medium) { Add("SetFont", FontIndex, medium); }

        public void TextOut(float x, float y, float cx, float cy, string align, Color color, string text, TextFormatFlags tff, string dataType, Color bgColor, int colWidth, string medium, float rotate)
        {
            // Text comes after align at position 5, the colour bytes R, G, B, A sit at 6 to 9 and
            // the background colour at 12 to 15; Play depends on exactly these positions.
            Add("TextOut", x, y, cx, cy, align, text, color.R, color.G, color.B, color.A, (int)tff, dataType, bgColor.R, bgColor.G, bgColor.B, bgColor.A, colWidth, medium, rotate);
        }

        public void DrawLine(float sx, float sy, float ex, float ey, Color color, float linewidth, string medium, bool dashed)
        {
            // Line width is stored before the colour, unlike the parameter order of the call.
            Add("DrawLine", sx, sy, ex, ey, linewidth, color.R, color.G, color.B, color.A, medium, dashed);
        }

        public void FillRectangle(float x, float y, float cx, float cy, Color color, string medium)
        {
            Add("FillRectangle", x, y, cx, cy, color.R, color.G, color.B, color.A, medium);
        }

        public void DrawCircle(float x, float y, float cx, float cy, Color color, string medium, float lineWidth, bool fill)
        {
            Add("DrawCircle", x, y, cx, cy, color.R, color.G, color.B, color.A, medium, lineWidth, fill);
        }

        public void DrawImage(float x, float y, float cx, float cy, string fileName, float sx, float sy, float scx, float scy, string medium, string align, bool keepAspectRatio)
        {
            Add("DrawImage", x, y, cx, cy, fileName, sx, sy, scx, scy, medium, align, keepAspectRatio);
        }

        public void DrawBarcode(float x, float y, float cx, float cy, string text, float sx, float sy, float scx, float scy, string encoding, string medium)
        {
            Add("DrawBarcode", x, y, cx, cy, text, sx, sy, scx, scy, encoding, medium);
        }

        public void SetPrinter(string name) { Add("SetPrinter", name); }

        /// <summary>
        /// A list that holds several runs (one per copy, appended one after the other) becomes one
        /// run: only the first Init and the last Done stay, so the copies end up in one document.
        /// </summary>
        public void MakeOneRun()
        {
            // Example: Init A Done Init B Done becomes Init A B Done. Without any Init or Done the
            // index is -1 and nothing is dropped.
            int firstInit = cmds.FindIndex(c => c.cmd == "Init");
            int lastDone = cmds.FindLastIndex(c => c.cmd == "Done");
            List<Command> run = new List<Command>();
            for (int i = 0; i < cmds.Count; i++)
            {
                if (cmds[i].cmd == "Init" && i != firstInit) continue;
                if (cmds[i].cmd == "Done" && i != lastDone) continue;
                run.Add(cmds[i]);
            }
            // A new list replaces cmds, so a reference to the old list taken earlier still holds
            // every command.
            cmds = run;
        }

        /// <summary>
        /// Replays the recorded calls into the view, in order.
        /// </summary>
        public void Play(IReportView v)
        {
            string m = v.Medium;
            foreach (Command c in cmds)
            {
                List<string> p = c.prms;
                // Init, Done, StartPage, EndPage, AddFont and SetPrinter are passed on whatever
                // medium they carry; only SetFont and the drawing calls go through Shows. Unknown
                // names are skipped.
                switch (c.cmd)
                {
                    case "Init": v.Init(B(p[0]), p[1]); break;
                    case "Done": v.Done(B(p[0])); break;
                    case "StartPage": v.StartPage(F(p[0]), F(p[1]), (PageOrientation)I(p[2]), p[3], p[4], c.Attributes); break;
                    case "EndPage": v.EndPage(p[0]); break;
                    case "AddFont": v.AddFont(I(p[0]), p[1], F(p[2]), F(p[3]), B(p[4]), B(p[5]), B(p[6]), B(p[7]), p[8]); break;
                    case "SetPrinter": v.SetPrinter(p[0]); break;
                    case "SetFont": if (Shows(p[1], m)) v.SetFont(I(p[0]), p[1]); break;
                    case "TextOut": if (Shows(p[17], m)) v.TextOut(F(p[0]), F(p[1]), F(p[2]), F(p[3]), p[4], C(p, 6), p[5], (TextFormatFlags)I(p[10]), p[11], C(p, 12), I(p[16]), p[17], F(p[18])); break;
                    case "DrawLine": if (Shows(p[9], m)) v.DrawLine(F(p[0]), F(p[1]), F(p[2]), F(p[3]), C(p, 5), F(p[4]), p[9], B(p[10])); break;
                    case "FillRectangle": if (Shows(p[8], m)) v.FillRectangle(F(p[0]), F(p[1]), F(p[2]), F(p[3]), C(p, 4), p[8]); break;
                    case "DrawCircle": if (Shows(p[8], m)) v.DrawCircle(F(p[0]), F(p[1]), F(p[2]), F(p[3]), C(p, 4), p[8], F(p[9]), B(p[10])); break;
                    case "DrawImage": if (Shows(p[9], m)) v.DrawImage(F(p[0]), F(p[1]), F(p[2]), F(p[3]), p[4], F(p[5]), F(p[6]), F(p[7]), F(p[8]), p[9], p[10], B(p[11])); break;
                    case "DrawBarcode": if (Shows(p[10], m)) v.DrawBarcode(F(p[0]), F(p[1]), F(p[2]), F(p[3]), p[4], F(p[5]), F(p[6]), F(p[7]), F(p[8]), p[9], p[10]); break;
                }
            }
        }

        /// <summary>
        /// Case is ignored: a command recorded for "Print" is shown in a view whose Medium is
        /// "print".
        /// </summary>
        static bool Shows(string medium, string target) { return medium.Length == 0 || string.Equals(medium, target, StringComparison.OrdinalIgnoreCase); }
        static float F(string s) { return Conversions.StringToFloat(s); }
        static int I(string s) { return Conversions.StringToInt(s); }
        static bool B(string s) { return Conversions.StringToBool(s); }
        /// <summary>
        /// Color.FromArgb takes alpha first, while the bytes are stored R, G, B, A, so alpha is
        /// read at i + 3.
        /// </summary>
        static Color C(List<string> p, int i) { return Color.FromArgb(I(p[i + 3]), I(p[i]), I(p[i + 1]), I(p[i + 2])); }
    }
}
