/*
 * Builds an about box entirely in code. A single label shows text assembled once at construction
 * from the version and the stored registration, so it does not update while the box is open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes.Entities;

namespace Renterel.Forms
{
	/// <summary>
	/// Program version, the registration (company, serial number) and whether Renterel runs as
	/// demo version.
	/// </summary>
	public class frmAbout : Form
	{
		public frmAbout()
		{
			Registratie reg = App.Current.BusinessLayer.Master.Settings.GetRegistratieData();
			string tekst = "Renterel " + App.Current.BusinessLayer.AppInfo.VersionLong + "\r\n\r\n"
				+ "Geregistreerd op naam van: " + reg.BedrijfsNaam + "\r\n"
				+ "Serienummer: " + reg.SerieNummer;
			// The demo note appears when either the application's or the business layer's demo
			// flag is set. Both dates are formatted day-month-year with a four-digit year.
			if (App.Current.DemoMode || App.Current.BusinessLayer.DemoVersion)
				tekst += "\r\n\r\nDemoversie: alleen boekingen van " + App.Current.DemoDatumStart.ToString("dd-MM-yyyy") + " t/m " + App.Current.DemoDatumEnd.ToString("dd-MM-yyyy") + ".";
			Text = "Over Renterel";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, 170);
			Button cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(290, 135), Size = new Size(80, 25) };
			Controls.Add(new Label { Text = tekst, Location = new Point(12, 12), Size = new Size(356, 115) });
			Controls.Add(cmdOK);
			AcceptButton = cmdOK;
			// OK is both the accept and the cancel button, so Enter and Escape close the box in
			// the same way.
			CancelButton = cmdOK;
		}
	}
}
