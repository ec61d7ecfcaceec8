/*
 * Three UI tests of the started program, each run through UiFixture.Run, which registers DEMO
 * first unless registreer is false. They check the main window and its title, that a wrong licence
 * code is refused while "demo" turns on demo mode, and that a new administratie enables the
 * Stamgegevens menu and adds its name to the title.
 */
using System.Linq;
using System.Windows.Forms;
using Renterel.Forms.Management.Administraties;
using Xunit;

namespace Renterel.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainWindowShowsAndAsksForAnAdministratie()
		{
			UiFixture.Run(ui =>
			{
				Assert.True(ui.Invoke(() => ui.MainForm.Visible && ui.MainForm.IsMdiContainer));
				Assert.Equal("Renterel 4 [DEMO]", ui.Invoke(() => ui.MainForm.Text));
				// Without an administratie the overview opens to choose or make one.
				Assert.NotNull(ui.WaitFor(() => UiFixture.Window<frmAdminOverzicht>()));
			});
		}

		[Fact]
		public void WrongCodeIsRefusedAndDemoAccepted()
		{
			UiFixture.Run(ui =>
			{
				// A refused code leaves the registration dialog open, so the second attempt can
				// reuse it.
				Assert.False(ui.Registreer("12345678"));
				Assert.False(ui.App.DemoMode);
				Assert.True(ui.Registreer("demo"));
				Assert.True(ui.App.DemoMode);
				Assert.True(ui.App.BusinessLayer.DemoVersion);
			}, registreer: false);
		}

		[Fact]
		public void NewAdministratieOpensAndEnablesItsMenus()
		{
			UiFixture.Run(ui =>
			{
				// The item is found once on the UI thread; each later Enabled read goes through
				// Invoke again.
				ToolStripItem stam = ui.Invoke(() => ui.MainForm.MainMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "&Stamgegevens"));
				Assert.False(ui.Invoke(() => stam.Enabled));
				ui.NewAdministratie("Proef");
				Assert.Equal("Proef", ui.App.Administratie.AdministratieInfo.Naam);
				Assert.True(ui.Invoke(() => stam.Enabled));
				Assert.Equal("Renterel 4 - Proef [DEMO]", ui.Invoke(() => ui.MainForm.Text));
			});
		}
	}
}
