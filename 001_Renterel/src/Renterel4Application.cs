/*
 * Acts as the desktop program's central object. Run starts the WinForms session: it checks the
 * forms layout file, creates the logs, the splash screen and the business layer (using the
 * optional /master argument), reads master settings and then runs the main form. After that, other
 * code reaches it through App.Current for shared services: message and error dialogs, a
 * reference-counted progress dialog, template and printer selection, cached order status lists,
 * license checks, and opening or closing the current administration. BusinessLayer and
 * Administratie are shared state that many of these members read, so the business layer must exist
 * first, and the order status, template and printer helpers also need an open administration.
 */
using System;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Renterel.BusinessLayer;
using Renterel.BusinessLayer.RenterelObjects;
using Renterel.Mail;
using Renterel.Forms.Management.Templates;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Feedback;
using CommonTypes.Interfaces;
using CommonTypes.Log;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using System.Collections;
using AdministratieInfo = CommonTypes.Entities.AdministratieInfo;
using DateTime = System.DateTime;
using Boekjaar = CommonTypes.Entities.Boekjaar;
using File = System.IO.File;
using RenterelPrinter = CommonTypes.Entities.RenterelPrinter;

namespace Renterel
{
	/// <summary>
	/// Implements IFeedback so the business layer can send debug text and cursor changes back
	/// through it; Run registers it with SetFeedbackHandler once the business layer exists.
	/// </summary>
	public class Renterel4Application : IDisposable, IFeedback
	{
		public String TemplatePath = "";
		public String BackupPath = "";
        public String RestorePath = "";
        public Boolean MapiActive = false;
        public MailEngine MailEngine = null;
        /// <summary>
        /// A new GUID for each application object, passed to the business layer constructor in
        /// CreateBL.
        /// </summary>
        public string InstanceGuid = Guid.NewGuid().ToString();
        /// <summary>
        /// Cached order status lists. An empty collection means not loaded yet, as
        /// GetOrderStatusListDisplay and GetOrderStatusListApply test.
        /// </summary>
        OrderStatusCollection OrderStatusDisplay = new OrderStatusCollection();
        OrderStatusCollection OrderStatusApply = new OrderStatusCollection();
        /// <summary>
        /// Set from a /master: command line argument in Run and handed to CreateBL; stays empty
        /// when no such argument is given.
        /// </summary>
        protected String MasterFile = "";
                
        #region Properties
		/// <summary>
		/// Stays null when CreateBL throws during Run, and then the main form is never started.
		/// </summary>
		public IxviVio BusinessLayer = null;
		public Administratie Administratie = null;
		public Administratie TempAdmin = null;
		public frmRenterelStart MainForm = null;
        public Logs Logs = null;
		protected frmSplash splash = null;
        
		/// <summary>
		/// Used until Run reads the activecontrolcolor master setting, whose default text gives the
		/// same 255, 255, 220 value.
		/// </summary>
		public Color ActiveControlColor = Color.FromArgb(255, 255, 220);
        /// <summary>
        /// Created in Run before the business layer exists; AddDebugLine uses it without a null
        /// check, so debug output needs Run to have passed that step.
        /// </summary>
        private DebugForm debugForm = null;
		public Font ApplicationFont = null; 

		/// <summary>
		/// Calls Dispose(false), which releases nothing, so owned forms, logs and data objects are
		/// only released through the public Dispose.
		/// </summary>
		~Renterel4Application()
		{
			Dispose (false);
		}

		/// <summary> Clear cached order status (called after edit settings)</summary>
		public void ClearOrderStatus()
		{
			// Replacing both lists with empty collections makes the next Get call rebuild them
			// from the current settings.
			OrderStatusDisplay = new OrderStatusCollection();
            OrderStatusApply = new OrderStatusCollection();
		}

        /// <summary> Get order status list for ordering screens in facturatie
        /// all defined statii + all statii used in current db
        /// </summary>
       	public OrderStatusCollection GetOrderStatusListDisplay()
        {
            // Only a non-empty list counts as cached; when no statuses exist at all, every call
            // rebuilds the list.
            if(OrderStatusDisplay.Count == 0)
            {
                OrderStatusDisplay = GetOrderStatusList(true); 
			}
			return OrderStatusDisplay;
		}
		/// <summary> Get order status list for ordering screens in facturatie
		/// only the defined statii
		/// </summary>
        public OrderStatusCollection GetOrderStatusListApply()
        {
            if(OrderStatusApply.Count == 0)
            {
                OrderStatusApply = GetOrderStatusList(false);
			}
			return OrderStatusApply;
		}
		/// <summary> Get order status list
        /// all defined statii + all statii used in current facturen db if includeNotInList==true
        /// </summary>
        private OrderStatusCollection GetOrderStatusList(bool includeNotInList)
        {
            // Reads the orderstatus XML setting of the open administration; text that fails to
            // parse as XML is treated as an empty orderstatus root, so no statuses are defined.
            Document d = new Document();
            try
            {
				d.LoadXml(App.Current.Administratie.Settings.GetSetting("orderstatus"));
            }
            catch (XmlException)
            {
                d = new Document("<orderstatus/>");				
			}
			OrderStatusCollection oc = new OrderStatusCollection();
            oc.FromXml(d.Root);
            // Adds placeholder entries for statuses used by invoices but missing from the
            // settings. Example: defined IDs 1 and 2, in use 0, 2 and 5 gives 1, 2 and a new entry
            // 5 described "Status: 5"; status 0 is never added.
            if(includeNotInList)
            {
                IntCollection statussenInFacturen = App.Current.Administratie.Facturen.StatusesInUse();
                statussenInFacturen.Remove(0);
                foreach (int statusnr in oc.IDs)
                {
                    statussenInFacturen.Remove(statusnr);
                }
                foreach(int statusnr in statussenInFacturen)
                {
                    OrderStatus os = new OrderStatus();
                    os.ID = statusnr;
                    os.Description = "Status: " + statusnr.ToString();
                    oc.Add(os);
                }
            }
            return oc;
		}
		#endregion

		#region IDisposable functions

		public void Dispose()
		{
			Dispose(true);
			// The finalizer has nothing left to do once resources are released here.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Each owned object is disposed only when set, since any of them can still be null if
			// Run stopped early or a dialog was never opened.
			if(disposing)
			{
				if(Administratie != null)
					Administratie.Dispose();
				if(TempAdmin != null)
					TempAdmin.Dispose();
				if(BusinessLayer != null)
					BusinessLayer.Dispose();
				if(MainForm != null)
					MainForm.Dispose();
				if(debugForm != null)
					debugForm.Dispose();
				if(ProgressDialog != null)
					ProgressDialog.Dispose();
				if(splash != null)
					splash.Dispose();
                if(Logs != null)
                    Logs.Dispose();
                if(ApplicationFont != null)
					ApplicationFont.Dispose();
                if(MailEngine != null)
                    MailEngine.Dispose();
			}
		}
		#endregion


		public void CloseSplash()
		{
			// Closes only a splash that exists and is not yet disposed, so repeated calls do
			// nothing.
			if( ! (splash == null) )
			{
				if( ! splash.IsDisposed )
				{
					splash.Close();	
				}
			}
		}


        /// <summary>
        /// Both flags are loaded in Run from the enterastab and defaultdesc master settings.
        /// </summary>
        protected Boolean enterAsTab = false;
        protected Boolean noDefaultDesc = false;

        public Boolean EnterAsTab
        {
            get
            {
                return enterAsTab;
            }
            set
            {
                enterAsTab = value;
            }
        }

        public Boolean NoDefaultDescription
        {
            get
            {
                return noDefaultDesc;
            }
            set
            {
                noDefaultDesc = value;
            }
        }

     
		public void Run(String[] args)
		{
			// Must run before any window is created, which is why it comes before the debug form
			// and splash.
			Application.SetCompatibleTextRenderingDefault(false);
			Application.EnableVisualStyles();

            
			// Created first so AddDebugLine has a target as soon as the business layer starts
			// reporting.
			debugForm = new DebugForm();
			debugForm.ShowDebug();
			debugForm.Hide();	// Keep hidden to avoid confusing users in small support window

            // The layout file is looked for under Templates in the startup folder; without it Run
            // shows an error and returns before logs or business layer are created.
            Uri formsFile = new Uri(Application.StartupPath + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Forms.xml");
            if (!File.Exists(formsFile.LocalPath))
            {
                ShowErrorMessage("Scherm layout bestand ontbreekt. Installeer Renterel opnieuw", "Bestancscontrole", MessageBoxIcon.Hand, null);
                return;
            }


            String appDataPath = GetAppDataPath();
            DirectoryInfo logFolder;
            try
            {
                // Log files go in a Log subfolder of the user data path; only an IOException falls
                // back to the data path itself.
                logFolder = Directory.CreateDirectory(Misc.AddBS(appDataPath) + "Log");
            }
            catch(IOException)
            {
                logFolder = new DirectoryInfo(appDataPath);
            }
			// Logs must exist before CreateBL, which passes them to the business layer.
			Logs = new Logs(true, "Renterel4", Misc.AddBS(logFolder.FullName));


            splash = new frmSplash();
			splash.Show();
            
            // Lets the splash paint before the slower business layer start-up blocks the UI
            // thread.
            Application.DoEvents();

            // handle /master parameter
            // set the master file to indicated uri
            if(args != null)
            {
                // Each argument starting with /master: in any case sets MasterFile to the text
                // after the prefix, trimmed; with several such arguments the last one wins.
                foreach (String s in args)
                {
                    if(s.StartsWith("/master:", StringComparison.OrdinalIgnoreCase))
                    {
                        MasterFile = s.Replace("/master:", "").Trim();
                    }
                }
            }
            
            // A failure is logged and shown, naming the master file if one was given;
            // BusinessLayer then stays null and Run returns without a main form.
            try
            {
                this.BusinessLayer = CreateBL();
            }
            catch (Exception ew)
            {
                WriteErrorLog(ew);
                App.Current.ShowErrorMessage("Probleem bij initialiseren Master database. Controleer master parameter als die is ingesteld." + (MasterFile.Length> 0 ? "\r\nMaster file: " + MasterFile : ""), ew.Message, "Master",MessageBoxIcon.Hand, null);
            }
            if(this.BusinessLayer != null)
            { 
                BusinessLayer.SetFeedbackHandler(this);
                
				enterAsTab = Conversions.StringToBool(App.Current.BusinessLayer.Master.Settings.GetSetting("enterastab"));
 				noDefaultDesc = Conversions.StringToBool(App.Current.BusinessLayer.Master.Settings.GetSetting("defaultdesc"));

                // The setting holds red, green and blue separated by bars. For example
                // "200|230|255" becomes Color.FromArgb(200, 230, 255); text that does not split
                // into exactly three parts keeps the current color.
                String[] colors = App.Current.BusinessLayer.Master.Settings.GetSetting("activecontrolcolor", "255|255|220").Split("|".ToCharArray());
                   
                if(colors.Length == 3)
                {
					string r = colors[0];
					string g = colors[1];
					string b = colors[2];
                        
					ActiveControlColor = Color.FromArgb(Conversions.StringToInt(r),Conversions.StringToInt(g),Conversions.StringToInt(b));
				}


                MainForm = new frmRenterelStart();

                // The first argument, when present, is handed to the main form as StartupPin.
                if(args != null && args.Length > 0 && args[0] != null)
					MainForm.StartupPin = args[0].ToString();
				
                // Blocks until the main form closes, which ends Run.
                Application.Run(MainForm);
            }

        }//Run


        public IxviVio CreateBL()
        {
            // Code and OSWONr are passed empty; both version fields are taken from the executing
            // assembly.
            ApplicatieInfo info = new ApplicatieInfo();
            info.Code = "";
            info.OSWONr = "";
            // The short version is Major.Minor, each part formatted with the invariant culture;
            // the long one is the full four-part version string.
            String appVersionShort = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString(System.Globalization.CultureInfo.InvariantCulture) + "." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString(System.Globalization.CultureInfo.InvariantCulture);
            info.VersionShort = appVersionShort;
            info.VersionLong = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            
            // Always opens the master with the SQLite database type; MasterFile is empty unless
            // /master: was given.
            return new IxviVio(Application.StartupPath, this.Logs, DatabaseType.SQLite, InstanceGuid, MasterFile, info);
        }

        public void AddDebugLine(String line)
        {
            // Each line goes through the debug form and is also written to the general log, but
            // only when the business layer exists and its logtimers master setting is true.
            String text = debugForm.GetLineText(line);
            if(BusinessLayer != null && Conversions.StringToBool(BusinessLayer.Master.Settings.GetSetting("logtimers")))
                WriteGeneralLog(text);
        }

        private void WriteGeneralLog(String text)
        {
            Logs.GeneralLog.Write(text);
        }

        public void WriteErrorLog(Exception ex)
        {
            WriteErrorLog(ex, "");
        }

        public void WriteErrorLog(Exception ex, String type)
        {
            // Entry layout: an optional type heading, then class, message and stack trace
            // sections, the outer message, and a separator line.
            StringBuilder sb = new StringBuilder();
            if(type.Length > 0)
            {
                sb.AppendLine("Exception type: " + type);
                sb.AppendLine("");
            }
            sb.AppendLine("Exception classes:   ");
            sb.Append(GetExceptionTypeStack(ex));
            sb.AppendLine("");
            sb.AppendLine("Exception messages: ");
            sb.Append(GetExceptionMessageStack(ex));
            sb.AppendLine("");
            sb.AppendLine("Stack Traces:");
            sb.Append(GetExceptionCallStack(ex));
            sb.AppendLine("");
            sb.Append(ex.Message);

            sb.Append("===================================================================================");
            sb.Append("===================================================================================");
            Logs.ErrorLog.Write(sb.ToString());
        }

        private String GetExceptionTypeStack(Exception e)
        {
            // Recurses down InnerException and returns only the innermost exception's type,
            // indented three spaces; each enclosing level adds one line break after it.
            if(e.InnerException != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(GetExceptionTypeStack(e.InnerException));
                return sb.ToString();
            }
            else
            {
                return "   " + e.GetType().ToString();
            }
        }

        private String GetExceptionMessageStack(Exception e)
        {
            // Same recursion as GetExceptionTypeStack, returning the innermost message indented
            // three spaces.
            if(e.InnerException != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(GetExceptionMessageStack(e.InnerException));
                return sb.ToString();
            }
            else
            {
                return "   " + e.Message;
            }
        }

        private String GetExceptionCallStack(Exception e)
        {
            // Returns the innermost exception's stack trace, with one line break added for each
            // enclosing level.
            if(e.InnerException != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(GetExceptionCallStack(e.InnerException));
                return sb.ToString();
            }
            else
            {
                return e.StackTrace;
            }
        }
        #region IFeedback Members
        
        public void AddMessage(CommonTypes.Feedback.Message msg)
        {
        }

		public void Timestamp(int id, String text)
		{
		}

		public void ProgressCount(int current, int total)
		{
		}

		public void WriteDebug(String text)
		{
			// Routes business layer debug text through AddDebugLine, so it reaches the general log
			// when logtimers is on.
			AddDebugLine(text);
		}

		public Cursor SetCursor(Cursor cur)
		{
			// Returns the previous cursor so callers can restore it, as the template dialogs do;
			// without a main form nothing changes and Cursors.Default is returned.
			if( ! (MainForm == null) )
			{
				Cursor prevCursor = MainForm.Cursor;
				MainForm.Cursor = cur;
				return prevCursor;
			}
			return Cursors.Default;
		}

		#endregion

		#region Progress

		/// <summary>
		/// One progress dialog shared by all callers. pdRefCount counts open requests, so nested
		/// operations keep the dialog open until the outermost one closes it.
		/// </summary>
		Renterel.Forms.dlgProgress ProgressDialog = null;
		int pdRefCount = 0;

		/// <summary> Clear progress feedback labels</summary>
		public void ClearProgressFeedback()
		{
			if(ProgressDialog == null)
				return;

			if(!ProgressDialog.Visible)
				return;
			ProgressDialog.Clear();
		}

		/// <summary> Open progress feedback</summary>
		public void OpenProgressFeedback(String text, Boolean AllowCancel)
		{
			// The count rises on every call, even when the dialog is already visible and the call
			// returns early, so each Open needs a matching Close.
			pdRefCount ++;
			if( ! (ProgressDialog == null) )
			{
				if( !ProgressDialog.Visible)
				{

				}
				else
					return; // Already open
			}
			// A dialog closed by the user is disposed, so a fresh one is created in that case.
			if( (ProgressDialog == null) || (ProgressDialog.IsDisposed) )
			{
				ProgressDialog = new Renterel.Forms.dlgProgress();
			}

			// Clears state left from an earlier use: no worker and no pending cancel.
			ProgressDialog.WorkerThreadStart = null;
			ProgressDialog.CancelRequest = false;
			ProgressDialog.SetTitle(text);
			ProgressDialog.AllowCancel(AllowCancel);
			ProgressDialog.Clear();
			if(!ProgressDialog.Visible)
			{
				ProgressDialog.Show(App.Current.MainForm);
			}
			// Lets the non-modal dialog paint before the caller resumes its work on the UI thread.
			Application.DoEvents();
		}

		/// <summary> Check if CancelRequest was clicked</summary>
		public Boolean ProgressIsCanceled
		{
			get
			{
				// False when no dialog was ever created.
				if(ProgressDialog == null)
					return false;
				else
					return ProgressDialog.CancelRequest;
			}
		}

		public void SetProgressFeedbackTitle(String text)
		{
			// Does nothing until a progress dialog has been created by one of the Open methods.
			if(ProgressDialog == null)
				return;

			if( ( !(ProgressDialog == null) ) || ( !(ProgressDialog.IsDisposed)) )
			{
				ProgressDialog.SetTitle(text);
			}
		}

		public int SetProgressFeedbackAction(int index, String text)
		{
			if(ProgressDialog == null)
				return 0;

			if( (!(ProgressDialog == null)) && (!(ProgressDialog.IsDisposed)) )
			{
				// Pumps messages after each update so the text shows and the Cancel button can be
				// clicked during long work on the UI thread.
				int result = ProgressDialog.SetAction(index, text);
				Application.DoEvents();
				return result;
			}
			return 0;
		}

		public Boolean GetProgressFeedbackCancelRequest()
		{
			// Gives the same value as ProgressIsCanceled.
			if(ProgressDialog == null)
				return false;
			if( ( !(ProgressDialog == null) ) || ( !(ProgressDialog.IsDisposed) ) )
			{
				return ProgressDialog.CancelRequest;
			}
			return false;
		}

		public void CloseProgressFeedback()
		{
			CloseProgressFeedback(false);
		}

		public void CloseProgressFeedback(bool forceClose)
		{
			if(ProgressDialog != null)
			{
				// Unhooks the handler added by OpenModalProgressFeedback so a later close of the
				// dialog does not decrement the count a second time.
				ProgressDialog.FormClosed -= new FormClosedEventHandler(ProgressDialog_FormClosed);
				pdRefCount--;
				// The dialog closes only when the count reaches zero or forceClose is set.
				// Example: two nested Open calls give 2; the first Close leaves 1 and the dialog
				// stays, the second gives 0 and closes it. A forced close resets the count to 0.
				if((pdRefCount <= 0) | forceClose)
				{
					pdRefCount = 0;

					if(ProgressDialog == null)
						return;

					if(( !(ProgressDialog == null) ) || ( !(ProgressDialog.IsDisposed) ))
					{
						ProgressDialog.CloseDialog();
					}
				}
			}
		}

		/// <summary> Open progress feedback modal</summary>
		public void OpenModalProgressFeedback(String text, Boolean AllowCancel, System.Threading.ThreadStart ts)
		{
			// Shares the count and the dialog with OpenProgressFeedback; ts is passed to the
			// dialog as WorkerThreadStart.
			pdRefCount ++;
			if( (ProgressDialog == null) || (ProgressDialog.IsDisposed) )
			{
				ProgressDialog = new Renterel.Forms.dlgProgress();
			}

			ProgressDialog.WorkerThreadStart = ts;
			ProgressDialog.CancelRequest = false;
			ProgressDialog.SetTitle(text);
			ProgressDialog.AllowCancel(AllowCancel);
			ProgressDialog.Clear();
			
			// When the modal dialog closes, ProgressDialog_FormClosed runs CloseProgressFeedback,
			// which balances the increment above.
			ProgressDialog.FormClosed += new FormClosedEventHandler(ProgressDialog_FormClosed);

			// ShowDialog blocks until the dialog closes, so this method returns only after the
			// modal phase ends.
			if(App.Current.MainForm != null)
				ProgressDialog.ShowDialog(App.Current.MainForm);
			else
				ProgressDialog.ShowDialog();
		}

		private void ProgressDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			CloseProgressFeedback(false);
		}
        #endregion

        #region Message functions

        public DialogResult ShowErrorMessage(String message, String title, MessageBoxIcon mbIcon)
        {
            return ShowErrorMessage(message, title, mbIcon, null);
        }
        
        public DialogResult ShowErrorMessage(String message, String title, MessageBoxIcon mbIcon, Form owner)
        {
            return ShowErrorMessage(message, title, null, mbIcon, owner); 
        }

        public DialogResult ShowErrorMessage(String message, String title, String details, MessageBoxIcon mbIcon)
        {
            return ShowErrorMessage(message, title, details, mbIcon, null);
        }

        /// <summary>
        /// All ShowErrorMessage overloads end here, and details may be null. The dialog is disposed
        /// after it closes and its result is returned.
        /// </summary>
        public DialogResult ShowErrorMessage(String message, String title, String details, MessageBoxIcon mbIcon, Form owner)
        {
            Forms.UtilForms.dlgErrorMessage dlg = new Renterel.Forms.UtilForms.dlgErrorMessage();
            dlg.Message = message;
            dlg.Details = details;
            dlg.Text = title;
            dlg.FormIcon = mbIcon;
            dlg.Init();
            DialogResult res;
            if(owner != null)
                res = dlg.ShowDialog(owner);
            else
                res = dlg.ShowDialog();
            dlg.Dispose();
            return res;
        }

        public DialogResult ShowMessage(String message, String title, Form owner)
        {
			return ShowMessage(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information, owner);
        }

        public DialogResult ShowMessage(String message, String title, MessageBoxButtons mbb, Form owner)
        {
            return ShowMessage(message, title, mbb, MessageBoxIcon.Information, owner);
        }

		/// <summary>
		/// Matches the six-argument ShowMessage so the call can be marshalled with Control.Invoke.
		/// </summary>
		delegate DialogResult ShowMsgInvoker(String message, String title, MessageBoxButtons mbb, MessageBoxIcon mbi, object defautlButton, Form owner);

        public DialogResult ShowMessage(String message, String title, MessageBoxButtons mbb, MessageBoxIcon mbi, Form owner)
        {
			return ShowMessage(message, title, mbb, mbi, null, owner);
        }

		public DialogResult ShowMessage(String message, String title, MessageBoxButtons mbb, MessageBoxIcon mbi, Object defautlButton, Form owner)
		{
			// When called from a thread other than the owner's UI thread, the call is rerun on
			// that thread through Invoke and its result is returned.
			if( (!(owner == null)) && (owner.InvokeRequired))
			{
				return (DialogResult) owner.Invoke(new ShowMsgInvoker(ShowMessage), new object[] { message, title, mbb, mbi, defautlButton, owner });
			}
			Forms.UtilForms.dlgMessageBox dlg = new Renterel.Forms.UtilForms.dlgMessageBox();
			dlg.Init(title, message, mbb, mbi);

			DialogResult res;

			// position msg window
			if(this.MainForm != null)
			{
				// Centers the dialog over the main form. Example: a main form at (100, 50) sized
				// 800 by 600 and a 300 by 200 dialog gives (350, 250).
				Point p = this.MainForm.Location;
				dlg.Location = new Point(p.X + this.MainForm.Width/2 - dlg.Width/2, p.Y + this.MainForm.Height/2 - dlg.Height/2);
			}

			if(owner != null)
                res = dlg.ShowDialog(owner);
            else
                res = dlg.ShowDialog();
			
			
			dlg.Dispose();
			return res;
		}
		#endregion

		#region Template routines

		/// <summary>
		/// Show a dialog for choosing an e-mail template. If no templates are found,
		/// a message is displayed.
		/// </summary>
		/// <returns>returns the chosen template or null if nothing was chosen.</returns>
		public TemplateSelectionResult ShowEmailTemplateSelectionDialog(TemplateType subType, Template defaultTemplate, Form parent, bool showSetDefault, String extraTitleText)
		{
			// First looks up email templates of subType. If none come back, it asks again with a
			// third argument of true, and it warns and returns null when that also yields none.
			Cursor cur = SetCursor(Cursors.WaitCursor);
			TemplateCollection templates = App.Current.Administratie.Templates.GetTemplates(TemplateType.Email, new StringCollection(), subType);
			if(templates == null || templates.Count == 0)
				templates = App.Current.Administratie.Templates.GetTemplates(TemplateType.Email, new StringCollection(), true);
			SetCursor(cur);

			if(templates.Count == 0)
			{
				App.Current.ShowMessage("Geen E-mail templates gevonden!",
						"Email versturen",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning, App.Current.MainForm);
				return null;
			}

			dlgEmailTemplate dlg = new Renterel.Forms.Management.Templates.dlgEmailTemplate();
			dlg.TemplateType = subType;
			// Preselects the default template's source, or passes an empty key when there is none.
			if(defaultTemplate != null)
			{
				dlg.SelectedKey = defaultTemplate.Source;
			}
			else
			{
				dlg.SelectedKey = "";
			}

			dlg.ShowDefaultOption = showSetDefault;
			dlg.Init();
			TemplateSelectionResult res = null;
			// A result is built only when the user presses OK and the chosen template passes
			// Template.BasicTemplateCheck; cancelling or a failed check gives null.
			if(dlg.ShowDialog(parent) == DialogResult.OK && Template.BasicTemplateCheck(dlg.SelectedTemplate))
			{
				res = new TemplateSelectionResult(dlg.SelectedTemplate.Source.ToString(), dlg.SelectedTemplate, dlg.chkSetDefault.Checked);
			}
			dlg.Dispose();
			return res;
		}

		/// <summary>
		/// Show a dialog for choosing a template. If no templates are found,
		/// a message is displayed.
		/// </summary>
		/// <param name="type">type of the template to be chosen.</param>
		/// <param name="templateTargets">target list to determine templates</param>
		/// <param name="defaultTemplate"></param>
		/// <param name="parent">parent form for the dialog.</param>
		/// <returns>returns the chosen template or null if nothing was chosen.</returns>
		public Template ShowTemplateSelectionDialog(TemplateType type, StringCollection templateTargets, Template defaultTemplate, Form parent, String extraTitleText)
		{
			// Wraps the six-argument overload without the set-default option and returns only the
			// template.
			TemplateSelectionResult res = ShowTemplateSelectionDialog(type, templateTargets, defaultTemplate, parent, false, extraTitleText);
			if(res != null)
				return res.Template;
			return null;
		}

		/// <summary>
		/// Show a dialog for choosing a template. If no templates are found,
		/// a message is displayed.
		/// </summary>
		/// <param name="type">type of the template to be chosen.</param>
		/// <param name="templateTargets">target list to determine templates</param>
		/// <param name="defaultTemplate"></param>
		/// <param name="parent">parent form for the dialog.</param>
		/// <returns>returns the chosen template or null if nothing was chosen.</returns>
		public TemplateSelectionResult ShowTemplateSelectionDialog(TemplateType type, StringCollection templateTargets, Template defaultTemplate, Form parent, bool showSetDefault, String extraTitleText)
		{
			Cursor cur = App.Current.SetCursor(Cursors.WaitCursor);
			// Same lookup pattern as the email dialog: filter by type and targets, retry with
			// true, then warn with the type code and targets when nothing is found.
			TemplateCollection templates = App.Current.Administratie.Templates.GetTemplates(type, templateTargets);
			if(templates == null || templates.Count == 0)
				templates = App.Current.Administratie.Templates.GetTemplates(type, templateTargets, true);
			App.Current.SetCursor(cur);

			if(templates.Count == 0)
			{
				App.Current.ShowMessage("Geen afdruktemplates gevonden voor uitvoer type '" + Template.TemplateTypeToTypeCode(type) + "' op medium '"  + templateTargets.ToString() + "'",
						"Afdrukken niet mogelijk",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning,null);
				return null;
			}
			else
			{
				dlgPrintTemplate dlg = new Renterel.Forms.Management.Templates.dlgPrintTemplate();
				dlg.ExtraTitleText = extraTitleText;
                dlg.TemplateType = type;
                // Preselection order: the given default template, then the last template chosen
                // for this type, then an empty key.
                if(defaultTemplate != null)
                {
                    dlg.SelectedKey = defaultTemplate.Source;
                }
                else if(_lastUsedTemplates.ContainsKey(type.ToString()))
                {
                    dlg.SelectedKey = _lastUsedTemplates[type.ToString()];
                }
                else
                {
                    dlg.SelectedKey = ""; // Signal to open first item by default
                }

				dlg.ShowDefaultOption = showSetDefault;

				dlg.TemplateTargets = templateTargets;
                dlg.Init();
				TemplateSelectionResult res = null;
				if(dlg.ShowDialog(parent) == DialogResult.OK)
				{
                    if(Template.BasicTemplateCheck(dlg.SelectedTemplate))
                    {
                        res = new TemplateSelectionResult(dlg.SelectedTemplate.Source, dlg.SelectedTemplate, dlg.chkSetDefault.Checked);
                        // Remembers the accepted source for this template type, so the next call
                        // for the same type without a default starts on it.
                        _lastUsedTemplates[type.ToString()] = dlg.SelectedTemplate.Source;
                    }
				}
				dlg.Dispose();
				return res;
			}
		}

        /// <summary>
        /// Keyed by TemplateType.ToString() and held only in this object, so the choices last while
        /// it exists.
        /// </summary>
        private Dictionary _lastUsedTemplates = new Dictionary();

		#endregion

		#region Printer routines

		internal string GetDefaultPrinter(TemplateType templateType, string sessionKeyPrinter)
		{
            // Tries the session printer first; when that gives null or empty, falls back to the
            // printer the master assigns to the template type.
            string printerName = GetDefaultPrinter(sessionKeyPrinter);
            if (printerName == null || printerName.Length == 0)
            {
                printerName = App.Current.BusinessLayer.Master.Printers.GetPrinterName(templateType);
            }
            return printerName;
		}

        internal string GetDefaultPrinter(string sessionKeyPrinter)
        {
            string s;
          
            // Reads the printer name stored under the session key in the open administration's
            // settings.
            s = App.Current.Administratie.Settings.GetPrinter(sessionKeyPrinter);

            RenterelPrinter p = App.Current.BusinessLayer.Master.Printers.Select(s, true);
            Boolean printerFound = false;
            if(p != null)
                printerFound = PrinterExists(p.WindowsName);
            // Switches to the master defaultprinter setting only when the stored name is blank and
            // the printer looked up from it has a Windows name that exists; otherwise the stored
            // name is returned as is.
            if (s.Trim().Length == 0 & printerFound)
            {
				// Use default windows printer
				s = App.Current.BusinessLayer.Master.Settings.GetSetting("defaultprinter");
            }
			return s;
        }

		/// <summary>
		/// Exact, case-sensitive match against installed Windows printers first, then against Renterel
		/// printer names.
		/// </summary>
		internal bool PrinterExists(string printerName)
		{
			// Returns on the first exact match. The Renterel list is loaded from the master each
			// time no Windows printer matches.
			foreach(string windowsPrinterName in PrinterSettings.InstalledPrinters)
				if(windowsPrinterName == printerName)
					return true;

			foreach(RenterelPrinter p in App.Current.BusinessLayer.Master.Printers.LoadAll(true))
				if(p.Naam == printerName)
					return true;

			return false;
		}

		public PrinterSettings GetPrinterSettings(String settingsString)
		{
			PrinterSettings settings = null;
			// A null or empty string gives null. Otherwise the Base64 text is decoded into a
			// stream and deserialized as PrinterSettings through PrinterSettingsBinder.
			if(settingsString != null && settingsString.Length > 0)
			{
				MemoryStream ms = Base64.Base64DecodeStream(settingsString);
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = new PrinterSettingsBinder();
				settings = (PrinterSettings) formatter.Deserialize(ms);
				ms.Close();
				ms.Dispose();
			}
			return settings;
		}

		/// <summary>Only allows the printing types of System.Drawing to be deserialized</summary>
		private sealed class PrinterSettingsBinder : SerializationBinder
		{
			public override Type BindToType(String assemblyName, String typeName)
			{
				// Resolves a type only when the assembly name starts with "System.Drawing," and
				// the type name with "System.Drawing."; any other type, or a null name, throws
				// SerializationException and stops deserialization.
				if(assemblyName != null && typeName != null
					&& assemblyName.StartsWith("System.Drawing,", StringComparison.Ordinal)
					&& typeName.StartsWith("System.Drawing.", StringComparison.Ordinal))
				{
					return Type.GetType(typeName + ", " + assemblyName, true);
				}
				throw new SerializationException("Type not allowed: " + typeName);
			}
		}

		#endregion


		#region License & Registratie

        internal Boolean LicentieCodeCheck(String userCode)
        {
            // "DEMO" in any case turns on demo mode and succeeds without reading the registration.
            // Otherwise a missing registration fails, and the code is checked against the master's
            // serial number and company name.
            Registratie reg = this.BusinessLayer.Master.Settings.GetRegistratieData();
            if(userCode.ToUpper(CultureInfo.InvariantCulture) == "DEMO")
            {
                App.Current.DemoMode = true;
                App.Current.BusinessLayer.DemoVersion = true;
                return true;
            }
			
            if(reg == null)
			{
				return false;
			}
			
            return LicentieCodeCheck(userCode, reg.SerieNummer, reg.BedrijfsNaam);
        }


        internal Boolean LicentieCodeCheck(String userCode, String serieNr, String BedNaam)
        {
            // Same demo shortcut, for callers that supply the serial number and company name
            // themselves.
            if(userCode.ToUpper(CultureInfo.InvariantCulture) == "DEMO")
            {
                App.Current.DemoMode = true;
                App.Current.BusinessLayer.DemoVersion = true;
                return true;
            }

            String calculatedLicentie = CreateLicentieCode(serieNr, BedNaam);
            if(calculatedLicentie.Length == 0)
				return false;
			// Compares without regard to case; a match also turns demo mode off in both the
			// application and the business layer.
			if(calculatedLicentie.ToUpper(CultureInfo.InvariantCulture) == userCode.ToUpper(CultureInfo.InvariantCulture))
			{
                App.Current.DemoMode = false;
                App.Current.BusinessLayer.DemoVersion = false;
				return true;
			}
			return false;
        }

        internal String CreateLicentieCode(String snr, String bn)
        {
            // Builds a key string from fixed letters, the serial number, the business layer's
            // short version and the company name; a null serial number or company name is simply
            // left out.
            String Ai = "";
			
			Ai += "A";
			if(snr != null)
				Ai += snr;
			Ai += "|";
			Ai += "R";
			Ai += this.BusinessLayer.AppInfo.VersionShort;
			Ai += "|";
			Ai += "P";
			Ai += "R";
			Ai += "O";
			
			if(bn != null)
			{
				// The company name is upper-cased and stripped of every character outside A-Z, 0-9
				// and underscore, so "Ab-c 1" contributes "ABC1".
				String bbn = bn.ToUpper(CultureInfo.InvariantCulture);
				Regex strClean = new Regex("[^A-Z0-9_]");
				Ai +=strClean.Replace(bbn,"");
			}
			
			Ai += "J";
			Ai += "G";
			Ai += "H";
			Ai += "M";

			// Mixes each character into an int with add, shift and xor steps, then applies final
			// mixing steps. Int arithmetic wraps on overflow in the default unchecked context, and
			// >> keeps the sign bit.
			int hash=28021953;
			foreach(char c in Ai)
			{
				hash += c;
				hash +=(hash<<10); 
				hash ^=(hash>>6);
			} 
			hash +=(hash<<3); 
			hash ^=(hash>>11); 
			hash +=(hash<<15);
			hash ^= 22082008;
			// Formats the hash as eight upper-case hex digits; negative values print in two's
			// complement form.
			return hash.ToString("X8", CultureInfo.InvariantCulture);
		}


		/// <summary>Check if printer name and registratie are filled</summary>
		internal Boolean LicentieHouderCheck()
		{
			// Result is set when the serial number or the company name is null or blank, so the
			// method returns true only when both are filled in.
			Boolean result = false;
			Registratie reg = this.BusinessLayer.Master.Settings.GetRegistratieData();

			if(reg.SerieNummer == null)
				result = true;
			if(reg.SerieNummer != null)
			{
				if(reg.SerieNummer.Trim().Length == 0)
				{
					// Leeg ingevuld
					result = true;
				}
			}
			if(reg.BedrijfsNaam == null)
				result = true;
			if(reg.BedrijfsNaam != null)
			{
				if(reg.BedrijfsNaam.Trim().Length == 0)
				{
					// Leeg ingevuld
					result = true;
				}
			}

			if(result)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		protected Boolean _demoMode = false;
        public Boolean DemoMode
        {
            get
            {
                return _demoMode;
            }
            set
            {
                _demoMode = value;
            }
        }
				
		public DateTime DemoDatumStart		{get{return new DateTime(2020, 1, 1);}}
		public DateTime DemoDatumEnd		{get{return new DateTime(2020, 3, 31, 23, 59, 59);}}

		public Boolean CheckDemoDatum(DateTime datum)
		{
			// Both bounds are inclusive: a datum equal to DemoDatumStart or DemoDatumEnd still
			// passes.
			if(datum < DemoDatumStart || datum > DemoDatumEnd)
				return false;
			return true;
		}
		#endregion

		#region Administratie

        public void CloseAdministratie()
		{
			// Closes the current administration and records in the master that none is active by
			// passing 0; does nothing when none is open.
			if(Administratie != null)
			{
				Administratie.Close();
				Administratie = null;
				BusinessLayer.Master.AdministratieInfo.SetActive(0);
			}
        }

        public AdminVersionCheck OpenAdministratie(AdministratieInfo admin)
		{
			return OpenAdministratie(admin, 0);
		}

		public AdminVersionCheck OpenAdministratie(AdministratieInfo admin, int boekjaarID)
		{
			// Any open administration is closed first, even if this open then fails.
			CloseAdministratie();
			try
			{
				Administratie = App.Current.BusinessLayer.OpenAdministratie(admin);
				Registratie admReg = Administratie.Settings.GetRegistratieData();
				Registratie reg = this.BusinessLayer.Master.Settings.GetRegistratieData();
                
				// Compares the application sequence number from the master with the one stored in
				// the administration's registration.
				int SNR = Conversions.StringToInt(admReg.SerieNummer);
				int appVolgNr = this.BusinessLayer.Master.AppVolgNr();
				int admVolgNr = admReg.VolgNr;
				if(appVolgNr != admVolgNr)
				{
					// When the numbers differ outside the Kantoor module, an administration with a
					// nonzero serial number lacking bit 2 is refused and No is returned; otherwise
					// its registration is overwritten with the master's. Example: serial 5 gives 5
					// & 2 = 0 and is refused, serial 6 gives 6 & 2 = 2 and is taken over.
					if( ! IsAdminKantoor)
					{
						if( ( SNR & 2 ) != 2 ) 		// Niet voor alleen kantoor platform
						{
							if ( SNR != 0 )			// en heeft een geldige SNR
							{
								Administratie = null;
								ShowMessage("Administratie afkomstig van een ander exemplaar van Renterel",
									"Administratie openen", MessageBoxButtons.OK, MessageBoxIcon.Hand, null);
								return AdminVersionCheck.No;
							}
						}
						Administratie.Settings.SetRegistratieData(reg);
					}
					else if (SNR == 0)
					{
						// Kantoor versie zonder SNR bijwerken met de op Renterel ingevulde bedrijfsgegevens
						// Deze worden standaard gewist bij Kantoor administraties tijdens de opruimactie
						Administratie.Settings.SetRegistratieData(reg);
					}
				}
				else if( ! IsAdminKantoor)
				{
					// When the sequence numbers match, only the company name is copied from the
					// master registration.
					admReg.BedrijfsNaam = reg.BedrijfsNaam;
					Administratie.Settings.SetRegistratieData(admReg);
				}

				// A positive boekjaarID also makes that Boekjaar active and records it with the
				// administration in the master; otherwise only the administration ID is recorded
				// as active.
				if(boekjaarID > 0)
				{
					Boekjaar b = new Boekjaar();
					b.ID = boekjaarID;
					Administratie.Boekjaar.SetActiefBoekjaar(b);

					App.Current.BusinessLayer.Master.AdministratieInfo.SetActive(admin.ID, boekjaarID);
				}
				else
				{
					App.Current.BusinessLayer.Master.AdministratieInfo.SetActive(admin.ID);
				}
				if(Administratie != null)
				{
					return Administratie.State;
				}
			}
			catch(Exception ex)
			{
				// An exception already stored on the admin info is reported instead of the caught
				// one. HandleDBError shows database errors and rethrows anything else, so other
				// failures leave this method as exceptions.
				if(admin.LastException == null)
				{
					this.HandleDBError(ex);
				}
				else
				{
					this.HandleDBError(admin.LastException);
				}
			}
			// Reached after a database error has been shown.
			return AdminVersionCheck.No;
		}

		public bool IsAdminKantoor
        {
            // Each module property reads the registration from the master settings on every
            // access.
            get {return App.Current.BusinessLayer.Master.Settings.GetRegistratieData().HasModule(Module.Kantoor);}
        }

        public bool Telebankieren
        {
            get { return App.Current.BusinessLayer.Master.Settings.GetRegistratieData().HasModule(Module.Telebankieren); }
        }

        public bool Webwinkel
        {
            get { return App.Current.BusinessLayer.Master.Settings.GetRegistratieData().HasModule(Module.Webwinkel); }
        }

        public bool Betatest
        {
			get { return false; }
        }

        public Boolean CheckMailConfig()
        {
            // Betatest returns false, so this returns false without calling the master mail check.
            return Betatest && App.Current.BusinessLayer.Master.CheckMailConfig();
        }

		public void HandleDBError(Exception ex)
		{
			String s = "";
			// SQL Server errors show their message both as the text and as the details.
			if(ex is System.Data.SqlClient.SqlException)
			{
				s = ((System.Data.SqlClient.SqlException)ex).Message; 
				ShowErrorMessage(s, "Database fout", ex.Message, MessageBoxIcon.Hand);
				return;
			}
			if(ex is System.Data.SQLite.SQLiteException)
			{

				// Busy and Locked get specific Dutch messages, and every other SQLite code gets a
				// general one; the original message is shown as details.
				switch(((System.Data.SQLite.SQLiteException)ex).ResultCode)
				{
					case System.Data.SQLite.SQLiteErrorCode.Busy:
						s = "Database bestand in gebruik door andere applicatie";
						break;
					case System.Data.SQLite.SQLiteErrorCode.Locked:
						s = "Tabel niet beschikbaar voor schrijven. Sluit andere programma's die de database gebruiken.";
						break;
					default:
						s = "Fout bij database bewerking";
						break;
				}
				ShowErrorMessage(s, "Database fout", ex.Message, MessageBoxIcon.Hand);
				return;
			}
			// Exceptions that are neither SqlException nor SQLiteException go back to the caller.
			throw ex;
		}
		#endregion

		public String AdminFileFromInfo(AdministratieInfo ai)
		{
			// A relative SQLite database name is resolved against the business layer's data
			// directory, so "admin.db" becomes that directory followed by "admin.db"; other types
			// and absolute paths are returned as stored.
			if ((ai.Type == DatabaseType.SQLite) && (Misc.IsPathRelative(ai.DBNaam)))
			{
				return Misc.AddBS(App.Current.BusinessLayer.DataDirectory) + ai.DBNaam;
			}
			else
			{
				return ai.DBNaam;
			}
		}

		internal void HighlightInExplorer(String p)
		{
			// Quoted because explorer's /select, switch treats a comma as a separator.
			if(p.Contains(","))
				p = "\"" + p + "\"";
            Process.Start("explorer.exe", "/select," + p);
        }
        // Application data folder
        internal String GetAppDataPath()
        {
            // Uses the user's Personal folder with MelriNor and Renterel-4 appended, creating it
            // when missing and ignoring creation errors; if it still does not exist, the Personal
            // folder itself is returned without a trailing separator.
            String p = Misc.AddBS(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)) 
                        + "MelriNor" + Path.DirectorySeparatorChar + "Renterel-4" + Path.DirectorySeparatorChar;
            if(!Directory.Exists(p))
            {
                try
                {
                    Directory.CreateDirectory(p);
                }
                catch(System.Exception)
                {
                }
            }
            if(!Directory.Exists(p))
            {
                p = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            return p;

        }

        public String GetSystemDirectory(SystemDirectory direcory)
        {
            // Master gives the MelriNor\Renterel-4 folder under common application data, with no
            // trailing separator; any value not handled returns null.
            switch (direcory)
            {
                case SystemDirectory.Renterel:
                    return (new FileInfo(Application.ExecutablePath)).DirectoryName;
                case SystemDirectory.Master:
                    return Misc.AddBS(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData))
                    + "MelriNor" + Path.DirectorySeparatorChar + "Renterel-4";
                default:
                    return null;
            }
            
        }

		#region Template storage

		public Boolean IsSystemTemplate(Template t)
		{
			// A template counts as a system template when it is flagged IsSystem or when its
			// source is a file URI inside the Renterel program directory, compared without regard
			// to case.
			if(t.IsSystem)
				return true;

			// Is the source linked to application dir?
			if(App.Current.BusinessLayer.RenterelDirectory!= null && 
				t.Source.StartsWith("file://" + Misc.AddBS(App.Current.BusinessLayer.RenterelDirectory), StringComparison.OrdinalIgnoreCase))
				return true;

			return false;
		}

		public Document LoadSystemFormsXml()
		{
			// Loads Templates\Forms.xml from the Renterel directory; elements marked beta='true'
			// are removed unless Betatest is true, and Betatest returns false.
			String p = Misc.AddBS(Misc.AddBS(App.Current.BusinessLayer.RenterelDirectory) + "Templates") + "Forms.xml";
			Document xml = new Document();
			xml.Load(p);
			if(!App.Current.Betatest)
			{
				xml.SelectNodes(".//*[@beta='true']").RemoveAll();
			}
			return xml;
		}
        #endregion
    }
}
