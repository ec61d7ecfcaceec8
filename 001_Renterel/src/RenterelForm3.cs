/*
 * Declares a Windows Forms window class whose only added state is one private
 * MelriNor.Xml.Document field.
 */
using System.Xml;
using System.Drawing;
using System.Threading;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Windows.Forms;

using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Renterel
{
    public class RenterelForm3 : Form
    {
        /// <summary>Xml Document </summary>
        private MelriNor.Xml.Document Document;
    }
}
