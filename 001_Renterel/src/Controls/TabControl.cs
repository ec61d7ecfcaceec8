/*
 * TabControl that can hide its tab headers. Setting HideTabs forces Multiline on and makes
 * DisplayRectangle the whole control, so the pages fill it with no header strip. Otherwise
 * DisplayRectangle is computed from ItemSize, RowCount, Appearance and Alignment, leaving a 4 px
 * margin on the sides without tabs.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Renterel.Controls
{
	/// <summary>
    /// Extended TabControl with support for automatically hiding the tab headers.
    /// </summary>
	[ToolboxBitmap(typeof(System.Windows.Forms.TabControl))]
	public class TabControl : System.Windows.Forms.TabControl
	{
        private bool m_HideTabs;

        [DefaultValue(false), RefreshProperties(RefreshProperties.All)]
        public bool HideTabs 
        { 
            get
            {
                return m_HideTabs; 
            }
            set
            { 
                // Unchanged values return early so UpdateStyles only runs on a real change.
                if (m_HideTabs == value) { return; }

                m_HideTabs = value; 
                if (value) {
                    Multiline = true;
                }
                UpdateStyles();
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        public new bool Multiline {
            get {
                if (HideTabs) { return true; }
                return base.Multiline;
            }
            set {
                // While HideTabs is on, any assignment leaves the base Multiline true, so setting
                // it false has no effect.
                if (HideTabs) {
                    base.Multiline = true;
                    return;
                }

                base.Multiline = value;
            }

        }

        public override Rectangle DisplayRectangle {
            get {
                if (HideTabs) {
                    return new Rectangle(0, 0, this.Width, this.Height);
                }

                int tabstripHeight;
                int itemHeight;
                // Top and Bottom come before Left and Right in TabAlignment. Side tabs are
                // rotated, so their strip thickness comes from ItemSize.Width instead of Height.
                if (this.Alignment <= System.Windows.Forms.TabAlignment.Bottom) {
                    itemHeight = this.ItemSize.Height;
                } else {
                    itemHeight = this.ItemSize.Width;
                }
                
                if (this.Appearance == TabAppearance.Normal) {
                    // Example: with Normal appearance, an item height of 20 and 2 rows, the strip
                    // is 5 + 40 = 45 px. With buttons it would be (3 + 20) * 2 = 46 px.
                    tabstripHeight = 5 + (itemHeight * this.RowCount);
                } else {
                    tabstripHeight = (3 + itemHeight) * this.RowCount;
                }

                // The strip is cut from the side the tabs are on, and the other three sides keep a
                // 4 px margin; the default case covers Top.
                switch (this.Alignment) {
                    case TabAlignment.Bottom:
                        return new Rectangle(4, 4, this.Width  - 8, this.Height - tabstripHeight - 4);
                    case TabAlignment.Left:
                        return new Rectangle(tabstripHeight, 4, this.Width - tabstripHeight - 4, this.Height - 8);
                    case TabAlignment.Right:
                        return new Rectangle(4, 4, this.Width - tabstripHeight - 4, this.Height - 8);
                    default:
                        return new Rectangle(4, tabstripHeight, this.Width - 8, this.Height - tabstripHeight - 4);
                }
            }
        }
    }
}
