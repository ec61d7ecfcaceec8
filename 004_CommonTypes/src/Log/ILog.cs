/*
 * Declares six settable MelriNor.Log.Log properties: GeneralLog, BlLog, DlLog, SqlLog, ErrorLog
 * and MailLog.
 */
using MelriNor.Log;

namespace CommonTypes.Log
{
  public interface ILog
  {
    MelriNor.Log.Log GeneralLog { get; set; }

    MelriNor.Log.Log BlLog { get; set; }

    MelriNor.Log.Log DlLog { get; set; }

    MelriNor.Log.Log SqlLog { get; set; }

    MelriNor.Log.Log ErrorLog { get; set; }

    MelriNor.Log.Log MailLog { get; set; }

  }
}
