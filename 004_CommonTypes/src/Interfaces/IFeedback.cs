/*
 * Declares a feedback sink. AddMessage, Timestamp and WriteDebug take messages and text. A family
 * of progress calls opens progress feedback, sets its title and indexed action text, reports
 * cancel requests, and clears or closes it.
 */
using CommonTypes.Feedback;
using System.Threading;

namespace CommonTypes.Interfaces
{
  public interface IFeedback
  {
    void AddMessage(Message msg);

    void Timestamp(int id, string text);

    void WriteDebug(string text);

    void OpenProgressFeedback(string text, bool AllowCancel);

    void ClearProgressFeedback();

    /// <summary>
    /// ThreadStart is the parameterless delegate type from System.Threading.
    /// </summary>
    void OpenModalProgressFeedback(string text, bool AllowCancel, ThreadStart ts);

    void SetProgressFeedbackTitle(string text);

    int SetProgressFeedbackAction(int index, string text);

    bool GetProgressFeedbackCancelRequest();

    void CloseProgressFeedback();
  }
}
