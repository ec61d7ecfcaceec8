/*
 * Keeps the scroll position when a child gets focus by returning the current display location.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Renterel.Controls
	{
	public class ScrollablePanel : System.Windows.Forms.Panel
	{
		protected override System.Drawing.Point ScrollToControl(Control activeControl)
		{
			return this.DisplayRectangle.Location;
		}
	}
}
