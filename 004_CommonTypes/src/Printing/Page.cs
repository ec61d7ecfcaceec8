using System.Collections.Generic;

namespace CommonTypes.Printing
{
    /// <summary>
    /// One recorded page: size in millimetres (in text mode columns and lines, 0 meaning taken
    /// from the text), orientation, title and its drawing commands. PageContent holds the page
    /// text of a text-mode target.
    /// </summary>
    public class Page
    {
        public float cx;
        public float cy;
        public PageOrientation PageOrientation = PageOrientation.Undefined;
        public string Title = "";
        public List<Command> cmds = new List<Command>();
        public string PageContent = "";
    }
}
