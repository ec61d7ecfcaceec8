using System;

namespace CommonTypes.Printing
{
    /// <summary>
    /// A font definition as a report adds it (height in millimetres). f is the GDI font a viewer
    /// builds from it for its current resolution and disposes when that changes.
    /// </summary>
    public class Fnt : IDisposable
    {
        public string Name = "";
        public float Height;
        public float Width;
        public bool Bold;
        public bool Italic;
        public bool Underline;
        public bool Strikethrough;
        public System.Drawing.Font f;

        public void Dispose()
        {
            if (f != null) f.Dispose();
            f = null;
        }
    }
}
