/*
 * Panel that postpones size-changed handling via BeginInvoke; reading Handle first creates the
 * window BeginInvoke requires.
 */
using System;
using System.Windows.Forms;

namespace Renterel.Controls
{
    public class RenterelPanel : Panel
    {
        protected override void OnSizeChanged(EventArgs e)
        {
            IntPtr i = this.Handle;
            this.BeginInvoke(new MethodInvoker(delegate() { base.OnSizeChanged(e); }));
        }
    }
}
