using System;
using CommonTypes.Log;
using MelriNor.Log;

namespace Renterel
{
	/// <summary>
	/// The program's log files, one per concern, in the given folder: appName_general, _bl, _dl,
	/// _sql, _error and _mail. With daily set, each file name carries the date (name_yyMMdd.log).
	/// </summary>
	public class Logs : ILog, IDisposable
	{
		public MelriNor.Log.Log GeneralLog { get; set; }
		public MelriNor.Log.Log BlLog { get; set; }
		public MelriNor.Log.Log DlLog { get; set; }
		public MelriNor.Log.Log SqlLog { get; set; }
		public MelriNor.Log.Log ErrorLog { get; set; }
		public MelriNor.Log.Log MailLog { get; set; }

		public Logs(bool daily, string appName, string folder)
		{
			GeneralLog = CreateLog(daily, appName + "_general", folder);
			BlLog = CreateLog(daily, appName + "_bl", folder);
			DlLog = CreateLog(daily, appName + "_dl", folder);
			SqlLog = CreateLog(daily, appName + "_sql", folder);
			ErrorLog = CreateLog(daily, appName + "_error", folder);
			MailLog = CreateLog(daily, appName + "_mail", folder);
		}

		private static MelriNor.Log.Log CreateLog(bool daily, string name, string folder)
		{
			if(daily)
				return new DailyLog(name, folder);
			return new MelriNor.Log.Log(MelriNor.Misc.AddBS(folder) + name + ".log");
		}

		public void Dispose()
		{
			GeneralLog.Dispose();
			BlLog.Dispose();
			DlLog.Dispose();
			SqlLog.Dispose();
			ErrorLog.Dispose();
			MailLog.Dispose();
		}
	}
}
