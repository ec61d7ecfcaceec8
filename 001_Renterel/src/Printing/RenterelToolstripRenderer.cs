using System.Windows.Forms;

namespace Renterel.Printing
{
    /// <summary>
    /// Flat toolbar look for the print preview: square corners and no border line.
    /// </summary>
    public class RenterelToolstripRenderer : ToolStripProfessionalRenderer
    {
        public RenterelToolstripRenderer()
        {
            RoundedEdges = false;
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }
}
