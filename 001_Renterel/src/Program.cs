using System;
using System.Threading;
using System.Windows.Forms;

namespace Renterel
{
	/// <summary>The running application object, reachable from every form.</summary>
	public static class App
	{
		public static Renterel4Application Current = null;
	}

	static class Program
	{
		/// <summary>
		/// No window may be created here: Run sets the text rendering default first.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

			// Not in a finally: an exception that ends the program is logged by the handler below
			// while the logs are still open.
			App.Current = new Renterel4Application();
			App.Current.Run(args);
			App.Current.Dispose();
		}

		/// <summary>
		/// An exception on the UI thread is logged and shown; the program goes on.
		/// </summary>
		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			// Before Run has made the logs there is nothing to write to.
			if(App.Current.Logs != null)
				App.Current.WriteErrorLog(e.Exception, "ThreadException");
			App.Current.ShowErrorMessage("Er is een onverwachte fout opgetreden.", "Renterel", e.Exception.Message, MessageBoxIcon.Hand, App.Current.MainForm);
		}

		/// <summary>
		/// An exception on another thread ends the program; it is logged first.
		/// </summary>
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception ex = e.ExceptionObject as Exception;
			if(ex != null && App.Current != null && App.Current.Logs != null)
				App.Current.WriteErrorLog(ex, "UnhandledException");
		}
	}
}
