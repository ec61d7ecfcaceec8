/*
 * Owner-painted button. OnPaint treats the button as pushed while the mouse is captured and the
 * cursor is still inside the client area. It draws a raised look (gray border with white inner top
 * and left lines) or a pushed look (blended fill, text shifted by 4 px). Text is dimmed when the
 * button is disabled, and a focus rectangle is added when it has focus. The brushes are created on
 * the first paint that finds them null and then reused.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Renterel.Controls
{
    /// <summary>
    /// Implementatie van de standaard knop
    /// </summary>
	public class RenterelButton : Button
	{
        /// <summary>
        /// The colors are taken from BackColor and ForeColor at the moment each brush is first
        /// created.
        /// </summary>
        Brush brBack;
        Brush brBackPushed;
        Brush brFore;
        Brush brForeDisabled;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs pevent)
		{
			ButtonState state = ButtonState.Normal;
			
            // Capture is held while the mouse button is down on the control; dragging the cursor
            // outside while still holding shows the raised look again. Right and Bottom are
            // exclusive bounds.
            if (Capture)
			{
				Point cursorPosition = this.PointToClient(Cursor.Position);
				if(cursorPosition.X >= ClientRectangle.Left && cursorPosition.X < ClientRectangle.Right &&
					cursorPosition.Y >= ClientRectangle.Top && cursorPosition.Y < ClientRectangle.Bottom)
				{
					state |= ButtonState.Pushed;
				}
			}
			if(!Enabled)
			{
				state |= ButtonState.Inactive;
            }

            // Create brushes
            if (brBack == null)
                brBack = new SolidBrush(BackColor);
            if (brBackPushed == null)
                brBackPushed = new SolidBrush(MelriNor.Misc.BlendColors(Color.Black, BackColor, 0.95f));
            if (brFore == null)
                brFore = new SolidBrush(ForeColor);
            if (brForeDisabled == null)
                brForeDisabled = new SolidBrush(MelriNor.Misc.BlendColors(BackColor, ForeColor, 0.75f));

            // Draw border and background
            Rectangle r = ClientRectangle;
            // r is inset by one pixel so the border is drawn inside the client area.
            r.Inflate(-1, -1);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            if ((state & ButtonState.Pushed) == 0)
            {
                pevent.Graphics.FillRectangle(brBack, ClientRectangle);
                pevent.Graphics.DrawRectangle(Pens.DarkGray, r);

                // Inner 3D Border White
                pevent.Graphics.DrawLine(Pens.White, r.Left + 1, r.Bottom - 1, r.Left + 1, r.Top + 1);
                pevent.Graphics.DrawLine(Pens.White, r.Left + 1, r.Top + 1, r.Right - 1, r.Top + 1);
                pevent.Graphics.DrawString(Text, Font, (Enabled ? brFore : brForeDisabled), r, sf);
            }
            else
            {
                pevent.Graphics.FillRectangle(brBackPushed, ClientRectangle);

                pevent.Graphics.DrawRectangle(Pens.DarkGray, r);

                // The text area moves 4 px right and down while keeping its right and bottom
                // edges, which gives the pressed text offset.
                r = new Rectangle(r.Left + 4, r.Top + 4, r.Width - 4, r.Height - 4);
                pevent.Graphics.DrawString(Text, Font, (Enabled ? brFore : brForeDisabled), r, sf);
            }
			
			if(Focused)
			{
				// The focus rectangle sits 2 px inside the top-left corner of the client area.
				r = new Rectangle(this.ClientRectangle.Left + 2, this.ClientRectangle.Top + 2,
					this.ClientRectangle.Width - 3, this.ClientRectangle.Height - 3);
				ControlPaint.DrawFocusRectangle(pevent.Graphics, r);
			}
		}
	}
}
