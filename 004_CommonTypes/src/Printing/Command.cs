using System.Collections.Generic;

namespace CommonTypes.Printing
{
    /// <summary>
    /// One recorded drawing call: its name, its arguments as invariant strings in the order the
    /// recorder writes them, and the page attributes a StartPage carries.
    /// </summary>
    public class Command
    {
        public string cmd = "";
        public List<string> prms = new List<string>();
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
    }
}
