using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonTypes;
using Renterel.Forms;
using Xunit;
using AdministratieInfo = CommonTypes.Entities.AdministratieInfo;

namespace Renterel.Tests
{
	/// <summary>
	/// The running program for UI tests. Write a test as
	///   [Fact] public void X() { UiFixture.Run(ui => { ... }); }
	/// Under the test host Run starts this test assembly (Renterel.Tests.exe) again as a child
	/// "mono Renterel.Tests.exe Class Method" and fails with the child's output when that fails.
	/// In the child the same [Fact] runs again and Run calls the body with a started program:
	/// Renterel4Application.Run(/master:&lt;temp folder&gt;) on its own STA thread, as Main does,
	/// and licence code DEMO entered in the program's registration dialog (registreer: false
	/// leaves that dialog open). The child is needed because the program finds Templates and
	/// EmptyStructures next to its exe (Application.StartupPath): in the child that is the test
	/// output folder, under the test host the SDK's TestHostNetFramework folder.
	/// Members: App (App.Current), MainForm, FormManager, Folder (temp folder of the master and
	/// the administraties), Invoke (runs code on the UI thread), WaitFor (polls on the UI thread
	/// until a result is not null/false), Open (FormManager.OpenForm on a key), Window (the shown window of a type), Click
	/// (PerformClick, queued, so a dialog it opens does not block the test), Find (a control of a
	/// type, optionally with a text), Registreer, NewAdministratie. Test classes need a
	/// parameterless constructor; the body runs on the test thread, keep UI calls in Invoke.
	/// </summary>
	public class UiFixture : IDisposable
	{
		static bool inChild;

		public readonly string Folder = Path.Combine(Path.GetTempPath(), "renterel-ui-" + Guid.NewGuid().ToString("N"));
		Thread ui;

		public Renterel4Application App { get { return Renterel.App.Current; } }
		public frmRenterelStart MainForm { get { return App.MainForm; } }
		public FormManager FormManager { get { return MainForm.FormManager; } }

		public static void Run(Action<UiFixture> body, bool registreer = true, [CallerMemberName] string test = "")
		{
			if(inChild)
			{
				using(UiFixture f = new UiFixture(registreer))
					body(f);
				return;
			}
			Type t = body.Method.DeclaringType;
			while(t.IsNested && t.Name.StartsWith("<"))
				t = t.DeclaringType;
			// The test host runs a shadow copy; the child runs the exe in the output folder.
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(typeof(UiFixture).Assembly.Location));
			ProcessStartInfo psi = new ProcessStartInfo("mono", "--debug \"" + exe + "\" " + t.FullName + " " + test);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = psi.RedirectStandardError = true;
			using(Process p = Process.Start(psi))
			{
				Task<string> output = p.StandardOutput.ReadToEndAsync(), error = p.StandardError.ReadToEndAsync();
				bool exited = p.WaitForExit(180000);
				if(!exited)
					p.Kill();
				p.WaitForExit();
				Assert.True(exited && p.ExitCode == 0, (exited ? "" : "timeout\n") + error.Result + output.Result);
			}
		}

		static int Main(string[] args)
		{
			inChild = true;
			int code = 0;
			try
			{
				Type t = typeof(UiFixture).Assembly.GetType(args[0], true);
				t.GetMethod(args[1]).Invoke(Activator.CreateInstance(t), null);
			}
			catch(Exception ex)
			{
				Console.Error.WriteLine(ex is TargetInvocationException ? ex.InnerException : ex);
				code = 1;
			}
			// WinForms threads of Mono may outlive the test.
			Environment.Exit(code);
			return code;
		}

		UiFixture(bool registreer)
		{
			Directory.CreateDirectory(Folder);
			string[] args = { "/master:" + Path.Combine(Folder, "RenterelMaster.db3") };
			ui = new Thread(delegate()
			{
				// An exception on the UI thread ends the child, so the test fails with it.
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
				Renterel.App.Current = new Renterel4Application();
				Renterel.App.Current.Run(args);
				Renterel.App.Current.Dispose();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Poll(delegate { return App != null && App.MainForm != null && App.MainForm.IsHandleCreated; }, "main window");
			WaitFor(delegate { return Window<dlgRegistratie>(); });
			if(registreer)
				Assert.True(Registreer("DEMO"));
		}

		public void Dispose()
		{
			if(ui.IsAlive)
			{
				MainForm.BeginInvoke(new MethodInvoker(MainForm.Close));
				ui.Join(10000);
			}
			try { Directory.Delete(Folder, true); } catch(IOException) { }
		}

		public void Invoke(Action a)
		{
			Invoke<object>(delegate { a(); return null; });
		}

		/// <summary>Runs f on the UI thread; an exception it throws is thrown here.</summary>
		public T Invoke<T>(Func<T> f)
		{
			T result = default(T);
			Exception error = null;
			MainForm.Invoke(new MethodInvoker(delegate
			{
				try { result = f(); }
				catch(Exception ex) { error = ex; }
			}));
			if(error != null)
				throw new TargetInvocationException(error);
			return result;
		}

		static void Poll(Func<bool> done, string what)
		{
			for(int i = 0; i < 600 && !done(); i++)
				Thread.Sleep(100);
			Assert.True(done(), "waited in vain for " + what);
		}

		/// <summary>Runs f on the UI thread until it gives a value other than null or false.</summary>
		public T WaitFor<T>(Func<T> f)
		{
			T result = default(T);
			Poll(delegate { result = Invoke(f); return result != null && !result.Equals(false); }, typeof(T).Name);
			return result;
		}

		/// <summary>The first open window of type T, or null (call on the UI thread).</summary>
		public static T Window<T>() where T : Form
		{
			foreach(Form f in Application.OpenForms)
				if(f is T && f.Visible)
					return (T)f;
			return null;
		}

		/// <summary>The first control of type T under c, with this text when given.</summary>
		public static T Find<T>(Control c, string text = null) where T : Control
		{
			foreach(Control child in c.Controls)
			{
				if(child is T && (text == null || child.Text == text))
					return (T)child;
				T found = Find<T>(child, text);
				if(found != null)
					return found;
			}
			return null;
		}

		public Form Open(FormKeys key)
		{
			return Invoke(delegate { return FormManager.OpenForm(new FormKey(key)); });
		}

		/// <summary>Clicks the button with this text in f, after this call returns.</summary>
		public void Click(Form f, string text)
		{
			Button b = Invoke(delegate { return Find<Button>(f, text); });
			Assert.NotNull(b);
			MainForm.BeginInvoke(new MethodInvoker(b.PerformClick));
		}

		/// <summary>
		/// Enters code in the open registration dialog and presses OK: true when the dialog
		/// accepted it and closed, false when it refused (its message is closed).
		/// </summary>
		public bool Registreer(string code)
		{
			dlgRegistratie dlg = Invoke(delegate { return Window<dlgRegistratie>(); });
			// The code field is the one in upper case.
			Invoke(delegate { dlg.Controls.OfType<TextBox>().First(t => t.CharacterCasing == CharacterCasing.Upper).Text = code; });
			Click(dlg, "OK");
			Form msg = WaitFor<Form>(delegate { return dlg.Visible ? Window<Renterel.Forms.UtilForms.dlgMessageBox>() : MainForm; });
			if(msg == MainForm)
				return true;
			Click(msg, "OK");
			WaitFor(delegate { return !msg.Visible; });
			return false;
		}

		/// <summary>
		/// A new administratie in Folder, made and opened as frmMaakAdmin and frmAdminOverzicht
		/// do.
		/// </summary>
		public AdministratieInfo NewAdministratie(string naam)
		{
			return Invoke(delegate
			{
				AdministratieInfo ai = App.BusinessLayer.Master.AdministratieInfo.CreateEmptyItem();
				ai.Naam = naam;
				ai.Type = DatabaseType.SQLite;
				ai.DBNaam = Path.Combine(Folder, naam + ".db3");
				if(!App.BusinessLayer.CreateEmptyAdministratie(ai))
					throw new InvalidOperationException("CreateEmptyAdministratie: " + ai.LastException);
				App.BusinessLayer.Master.AdministratieInfo.Insert(ai);
				if(App.OpenAdministratie(ai) == AdminVersionCheck.No)
					throw new InvalidOperationException("OpenAdministratie");
				return ai;
			});
		}
	}
}
