/*
 * Runs an update wizard that moves through four panels. When the form is shown, it fetches an XML
 * version document from the update server. It picks the node that matches the running short
 * version, then displays the latest version and its change log. Starting the update downloads the
 * installer asynchronously into the app data folder with progress, then moves to the install step,
 * which launches the file and closes the main form. A manual route saves the same download
 * wherever the user picks. Both downloads depend on DownloadUrl and TargetFileName set by
 * LoadVersionData, and the field wc ties the running download to the cancel button.
 */
using System;
using System.Text;
using System.Windows.Forms;
using MelriNor;
using MelriNor.Xml;
using System.Net;
using System.Diagnostics;
using CommonTypes.Entities;
using System.IO;
using Renterel;

namespace Renterel.Forms.Management
{
	public partial class frmCheckUpdate : Form
	{
		/// <summary>
		/// Stays null until LoadVersionData finds a node matching the running short version.
		/// </summary>
		protected Version LatestVersion;
		protected Version CurrentVersion;

		protected string DownloadUrl;
		/// <summary>
		/// Last path segment of the download URL, used both as the automatic save name in app data
		/// and as the suggested name in the manual save dialog.
		/// </summary>
		private string TargetFileName = "";
		protected Document UpdateData;
		protected bool UpdateFound;
		private WebClient wc;

		/// <summary>
		/// Message of the last failed version fetch, shown as dialog details; it is reset at the
		/// start of each fetch.
		/// </summary>
		private string errorDetails="";

		/// <summary>
		/// Address of the update server; master setting updateurl points it elsewhere (e.g. the
		/// stand-in in stubs/UpdateServer).
		/// </summary>
		private static string UpdateUrl
		{
			get { return App.Current.BusinessLayer.Master.Settings.GetSetting("updateurl", "http://updates.example/versioncheck/"); }
		}

		public frmCheckUpdate()
		{
			InitializeComponent();
			
			// The Version constructor throws if VersionLong is not a dotted numeric string, so the
			// form cannot be created then.
			CurrentVersion = new Version(App.Current.BusinessLayer.AppInfo.VersionLong);
		}

	
		private void frmCheckUpdate_Shown(object sender, EventArgs e)
		{
			// Shown fires after the form is first displayed, so the step-1 panel is on screen
			// while the blocking fetch below runs.
			SetStep(1);
			PerformStep1Actions();
		}

		/// <summary>
		/// Perform step 1 actions (searching for updates).
		/// </summary>
		private void PerformStep1Actions()
		{
			// DownloadString is synchronous on the UI thread, so the form does not respond until
			// the server answers or the call fails.
			DownloadUpdateData();
			if (UpdateData != null)
			{
				// Update was there, go to next step
				SetStep(2);
				SetNewVersionDisplay();
			}
			else
			{
				// On failure the wizard stays on step 1, with no way forward except closing.
				App.Current.ShowErrorMessage("Download van versie gegevens mislukt", "Controleren op update", errorDetails, MessageBoxIcon.Error, this);
			}
			
		}

		/// <summary>
		/// Downloads XML data including all version info from Renterel site.
		/// </summary>
		protected void DownloadUpdateData()
		{
			try
			{
				errorDetails = "";
				Registratie reg = App.Current.BusinessLayer.Master.Settings.GetRegistratieData();

				// The query sends the registration serial number and the full running version.
				string url = UpdateUrl + "?format=xml&sn=" + reg.SerieNummer + "&v=" + App.Current.BusinessLayer.AppInfo.VersionLong;
				string xml = "";
				using (WebClient client = new System.Net.WebClient())
				{
					xml = client.DownloadString(url);
				}
				// An empty response leaves UpdateData unchanged, so on a first call it stays null
				// and step 1 reports failure with empty details.
				if (xml.Length>0)
					UpdateData = new Document(xml);
			}
			catch (System.Exception ex)
			{
				UpdateData = null;
				errorDetails = ex.Message;
				App.Current.WriteErrorLog(ex);
			}
		}

		private void SetNewVersionDisplay()
		{
			if (UpdateData != null)
			{
				LoadVersionData();
				string changes = GetChanges();
				if (CurrentVersion.CompareTo(LatestVersion) >= 0)
				{
					lblUpdateFound.Text = "Uw versie is up to date";
				}
				lblCurrent.Text = "Laatste versie: " + (LatestVersion != null ? LatestVersion.ToString() : "onbekend") + ". Uw versie: " + App.Current.BusinessLayer.AppInfo.VersionLong + ".";
				txtChanges.Text = changes;
				// Set only when a matching version node was found.
				if (LatestVersion!=null)
					UpdateFound = true;
				
				// Make sure nothing is highlighted
				txtChanges.SelectionLength = 0;
			}
		}

		/// <summary>
		/// Loads just last version data (version, change log and download path).
		/// </summary>
		protected void LoadVersionData()
		{
			if (UpdateData != null)
			{
				// Same selector as in GetChanges. The attribute main must equal VersionShort
				// exactly, or nothing is loaded and the download fields stay empty.
				Node n = UpdateData.Root.SelectSingleNode("currentversion[@main='" + App.Current.BusinessLayer.AppInfo.VersionShort + "']");
				if (n!=null)
				{
					Registratie reg = App.Current.BusinessLayer.Master.Settings.GetRegistratieData();
					LatestVersion = new Version(n.GetText("version"));
					// downloadv2 wins; download is used only when downloadv2 text is empty.
					string url = n.GetText("downloadv2");
					if (url.Length==0)
						url = n.GetText("download");
					// Example: "a/b/setup.exe" gives p = 3 and TargetFileName "setup.exe". With no
					// slash, p is -1 and the whole string is used.
					int p = url.LastIndexOf("/");
					TargetFileName = url.Substring(p + 1);
					// The query is appended after extracting the file name, so TargetFileName
					// never contains it.
					DownloadUrl =  url + "?sn=" + reg.SerieNummer + "&v=" + App.Current.BusinessLayer.AppInfo.VersionLong;
				}
			}
		}

		/// <summary>
		/// Gets all changes in all versions from the downloaded XML data.
		/// </summary>
		/// <returns></returns>
		protected string GetChanges()
		{
			StringBuilder sb = new StringBuilder();

			if (UpdateData != null)
			{
				Node n = UpdateData.Root.SelectSingleNode("currentversion[@main='" + App.Current.BusinessLayer.AppInfo.VersionShort + "']");
				if (n!=null)
				{
					// Each version element under changelog becomes a header line with its v and d
					// attributes, then one bullet per li, then a blank line.
					foreach (Node v in n.SelectSingleNode("changelog").SelectNodes("version"))
					{
						sb.AppendLine("Versie: " + v.GetAttribute("v") + ", gepubliceerd op " + v.GetAttribute("d"));
						foreach (Node li in v.SelectNodes("li"))
						{
							sb.AppendLine("* " + li.InnerText);
						}
						sb.AppendLine();
					}
				}
			}

			return sb.ToString();
		}

		private void cmdStart_Click(object sender, EventArgs e)
		{
			SetStep(3);
			DownloadUpdate();
		}

		/// <summary>
		/// Downloads the actual update.
		/// </summary>
		protected void DownloadUpdate()
		{
			try
			{
				// Kept in a field so cmdCancelDL_Click can cancel it and the completion callback
				// can clear it.
				wc = new WebClient();
				
				wc.DownloadDataCompleted += new DownloadDataCompletedEventHandler(SaveAndInstallUpdateCallback);
				wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(UpdateDownloadProgressCallback);
				// Returns at once; progress and the result arrive through the two handlers above.
				wc.DownloadDataAsync(new Uri(DownloadUrl));

			}
			catch (Exception)
			{
			}
		}

		private delegate void UpdateDownloadProgressHandler(object sender, DownloadProgressChangedEventArgs eventArgs);
		private void UpdateDownloadProgressCallback(object sender, DownloadProgressChangedEventArgs eventArgs)
		{
			if (this.InvokeRequired)
			{
				// WebClient events may come from another thread, so the call is re-run on the UI
				// thread before touching controls.
				Invoke(new UpdateDownloadProgressHandler(UpdateDownloadProgressCallback), sender, eventArgs);
			}
			else
			{
				// Workaround for progressbar animation
				int val = eventArgs.ProgressPercentage;
				// The value is first set one higher (capped at Maximum), then to the real
				// percentage. This makes the bar paint the new position at once instead of
				// animating toward it.
				val++;
				if (val > pbDownloadProgress.Maximum)
					val = pbDownloadProgress.Maximum;
				pbDownloadProgress.Value = val;

				pbDownloadProgress.Value = eventArgs.ProgressPercentage;
				pbDownloadProgress.Update();
			}
		}

		private delegate void SaveAndInstallUpdateHandler(object sender, DownloadDataCompletedEventArgs eventArgs);
		private void SaveAndInstallUpdateCallback(object sender, DownloadDataCompletedEventArgs eventArgs)
		{
			if (this.InvokeRequired)
			{
				Invoke(new SaveAndInstallUpdateHandler(SaveAndInstallUpdateCallback), new object[] { sender, eventArgs });
			}
			else
			{
				// Clearing the field makes the cancel button do nothing once the download has
				// finished.
				if (wc != null)
					wc = null;
				if (eventArgs.Error == null && !eventArgs.Cancelled)
				{
					try
					{
						string targetFile = MelriNor.Misc.AddBS(App.Current.GetAppDataPath()) + TargetFileName;
						// The existing installer is removed first; if that or the write is
						// refused, the UnauthorizedAccessException branch below handles it.
						if (System.IO.File.Exists(targetFile))
						{
							System.IO.File.Delete(targetFile);
						}

						byte[] buffer = eventArgs.Result;
						using (FileStream fStr = new FileStream(targetFile, FileMode.Create)) 
						{ 
							fStr.Write(buffer, 0, buffer.Length); 
						}

						// Workaround for progressbar animation
						pbDownloadProgress.Maximum = 102;
						pbDownloadProgress.Value = 102;
						pbDownloadProgress.Maximum = 101;
						pbDownloadProgress.Value = 101;
						Application.DoEvents();
						System.Threading.Thread.Sleep(500);

						// Step 4 is shown only if the file is really there; otherwise the wizard
						// stays on step 3.
						if (System.IO.File.Exists(targetFile))
						{
							SetStep(4);
						}
					}
					catch (UnauthorizedAccessException)
					{
						// File already exists
						App.Current.ShowErrorMessage("Kan het oude setup bestand niet vervangen. Kies voor de optie handmatig downloaden om een andere bestandsnaam te kiezen.", "Renterel update", MessageBoxIcon.Warning, App.Current.MainForm);
						// Any save failure returns to step 1 and fetches the version data again.
						SetStep(1);
						PerformStep1Actions();
					}	
					catch (System.Exception ex)
					{
						App.Current.ShowErrorMessage("Downloaden is mislukt", "Renterel update", ex.Message, MessageBoxIcon.Warning, App.Current.MainForm);
						App.Current.WriteErrorLog(ex);
						SetStep(1);
						PerformStep1Actions();
					}
				}
				else
				{
					// A cancelled download gives empty details and writes nothing to the error
					// log.
					App.Current.ShowErrorMessage("Downloaden is mislukt", "Renterel update", eventArgs.Error != null ? eventArgs.Error.Message : "", MessageBoxIcon.Warning, App.Current.MainForm);
					if (eventArgs.Error != null)
						App.Current.WriteErrorLog(eventArgs.Error);
					SetStep(1);
					PerformStep1Actions();
				}
			}
		}

		private void cmdClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void cmdStartUpdate_Click(object sender, EventArgs e)
		{
			if (App.Current.ShowMessage("Wilt u de update installeren? LET OP: Bij installatie wordt Renterel afgesloten!", "Renterel Update", MessageBoxButtons.YesNo, MessageBoxIcon.Question, App.Current.MainForm) == DialogResult.Yes)
			{
				string targetFile = "";
				targetFile = MelriNor.Misc.AddBS(App.Current.GetAppDataPath()) + TargetFileName;
				// UseShellExecute opens the installer through the shell. The main form is closed
				// right after, without waiting for the process.
				var proc = Process.Start(
					new ProcessStartInfo
					{
						FileName = targetFile,
						UseShellExecute = true,
					}) ;
				App.Current.MainForm.Close();
			}
		}

		/// <summary>
		/// Values outside 1 to 4 leave the panels as they are.
		/// </summary>
		protected void SetStep(int step)
		{
			switch (step)
			{
				case 1:
					pnlStep1.Visible = true;
					pnlStep2.Visible = false;
					pnlStep3.Visible = false;
					pnlStep4.Visible = false;
					break;
				case 2:
					pnlStep1.Visible = false;
					pnlStep2.Visible = true;
					pnlStep3.Visible = false;
					pnlStep4.Visible = false;
					break;
				case 3:
					pnlStep1.Visible = false;
					pnlStep2.Visible = false;
					pnlStep3.Visible = true;
					pnlStep4.Visible = false;
					break;
				case 4:
					pnlStep1.Visible = false;
					pnlStep2.Visible = false;
					pnlStep3.Visible = false;
					pnlStep4.Visible = true;
					break;
			}
		}

		private void cmdCancel1_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void cmdCancel2_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void cmdCancel3_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void cmdCancelDL_Click(object sender, EventArgs e)
		{
			// CancelAsync raises DownloadDataCompleted with Cancelled set, which leads to the
			// failure branch and back to step 1.
			if (wc != null)
				wc.CancelAsync();
		}

		private delegate void ManualDownloadHandler(object sender, DownloadDataCompletedEventArgs eventArgs);
		private void ManualDownloadCallback(object sender, DownloadDataCompletedEventArgs eventArgs)
		{
			if (this.InvokeRequired)
			{
				Invoke(new ManualDownloadHandler(ManualDownloadCallback), new object[] { sender, eventArgs });
			}
			else
			{
				if (wc != null)
					wc = null;
				if (eventArgs.Error == null && !eventArgs.Cancelled)
				{
					string folderpath = "";
					try
					{
						// If the Downloads folder lookup throws, the Personal folder is used
						// instead.
						folderpath = KnownFolders.GetPath(KnownFolder.Downloads);
					}
					catch (System.Exception)
					{
						folderpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					}
					
					SaveFileDialog sfd = new SaveFileDialog();
					sfd.InitialDirectory = folderpath;
					// The dialog asks before replacing an existing file, and FileMode.Create below
					// truncates it.
					sfd.OverwritePrompt = true;
					sfd.AddExtension = true;
					sfd.FileName = TargetFileName;
					if (sfd.ShowDialog() == DialogResult.OK)
					{
						string filename = sfd.FileName;

						byte[] buffer = eventArgs.Result;
						using (FileStream fStr = new FileStream(filename, FileMode.Create)) { fStr.Write(buffer, 0, buffer.Length); }

						App.Current.HighlightInExplorer(filename);
					}

					// The early return skips the error branch; on dialog cancel, the downloaded
					// bytes are simply dropped.
					sfd.Dispose();
					return;
				}
				else
				{
					App.Current.ShowErrorMessage("Downloaden is mislukt", "Renterel update", eventArgs.Error.Message, MessageBoxIcon.Warning, App.Current.MainForm);
					App.Current.WriteErrorLog(eventArgs.Error);
				}
			}
		}

		private void handmatigDownloadenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// This path attaches no progress handler and does not change the step panel.
				wc = new WebClient();

				wc.DownloadDataCompleted += new DownloadDataCompletedEventHandler(ManualDownloadCallback);
				wc.DownloadDataAsync(new Uri(DownloadUrl));

			}
			catch (Exception)
			{
			}
		}

		private void gaNaarWebsiteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Registratie reg = App.Current.BusinessLayer.Master.Settings.GetRegistratieData();
			// This URL uses parameters v and s, unlike the sn used by the fetch and download URLs.
			string url = UpdateUrl + "?v=" + App.Current.BusinessLayer.AppInfo.VersionLong + "&s=" + reg.SerieNummer;
			try
			{

				Process.Start(url);
			}
			catch (System.ComponentModel.Win32Exception ex)
			{
				// A message appears only for this error code; other Win32Exception codes are
				// ignored, and other exception types are not caught here.
				if (ex.ErrorCode == -2147467259)
					App.Current.ShowErrorMessage("Geen browser geinstalleerd", "Ga naar Renterel website", MessageBoxIcon.Error, this);
			}

		}
	}
}
