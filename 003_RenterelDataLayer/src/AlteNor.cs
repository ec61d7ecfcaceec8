/*
 * Each IFeedback method here forwards its call to an optional FeedbackHandler and does nothing
 * when none is set, so code holding this object can report messages and progress without checking
 * for a handler first. Static WriteTrace overloads pass text or values straight to
 * System.Diagnostics.Trace.Write, with or without a category. The null check happens on each call,
 * so the handler can be set, swapped or cleared at any time after construction.
 */
using CommonTypes.Feedback;
using CommonTypes.Interfaces;

namespace Renterel.DataLayer
{
    /// <summary>
    /// The debugger steps over these members, so stepping into a feedback call lands in the
    /// handler's code, not in these forwarders.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public class AlteNor : IFeedback
    {
        /// <summary>
        /// May be null; every method below checks it at call time, so assigning it later takes
        /// effect on the next call.
        /// </summary>
        public IFeedback FeedbackHandler;
        internal CommonTypes.Log.ILog logs = null;

        #region system.Diagnostics.Trace wrapper

        internal static void WriteTrace(string message, string category)
        {
            System.Diagnostics.Trace.Write(message, category);
        }

        internal static void WriteTrace(string message)
        {
            System.Diagnostics.Trace.Write(message);
        }

        internal static void WriteTrace(object value, string category)
        {
            System.Diagnostics.Trace.Write(value, category);
        }

        internal static void WriteTrace(object value)
        {
            System.Diagnostics.Trace.Write(value);
        }

        #endregion
        #region Interface implementation

        public void AddMessage(Message msg)
        {
            if (this.FeedbackHandler != null)
                this.FeedbackHandler.AddMessage(msg);
        }
        public void Timestamp(int id, string text)
        {
            if (this.FeedbackHandler != null)
                this.FeedbackHandler.Timestamp(id, text);
        }
        public void WriteDebug(string text)
        {
            if (this.FeedbackHandler != null)
                this.FeedbackHandler.WriteDebug(text);
        }
        public void OpenProgressFeedback(string text, bool AllowCancel)
        {
            if (this.FeedbackHandler != null)
                this.FeedbackHandler.OpenProgressFeedback(text, AllowCancel);
        }
        public void ClearProgressFeedback()
        {
            if (this.FeedbackHandler != null)
                this.FeedbackHandler.ClearProgressFeedback();
        }

        public void SetProgressFeedbackTitle(string text)
        {
            if (this.FeedbackHandler != null)
                FeedbackHandler.SetProgressFeedbackTitle(text);
        }
        /// <summary>
        /// With no handler the result is 0, so callers get a number either way.
        /// </summary>
        public int SetProgressFeedbackAction(int index, string text)
        {
            if (this.FeedbackHandler != null)
                return this.FeedbackHandler.SetProgressFeedbackAction(index, text);
            else
                return 0;
        }

        /// <summary>
        /// Reports false when no handler is set, so a loop polling for cancellation keeps running.
        /// </summary>
        public bool GetProgressFeedbackCancelRequest()
        {
            return this.FeedbackHandler != null && this.FeedbackHandler.GetProgressFeedbackCancelRequest();
        }
        public void CloseProgressFeedback()
        {
            if (this.FeedbackHandler != null)
                this.FeedbackHandler.CloseProgressFeedback();
        }
        /// <summary>
        /// With no handler, ts is never started here, so work passed this way does not run at all.
        /// </summary>
        public void OpenModalProgressFeedback(string text, bool AllowCancel, System.Threading.ThreadStart ts)
        {
            if (this.FeedbackHandler != null)
                this.FeedbackHandler.OpenModalProgressFeedback(text, AllowCancel, ts);
        }
        #endregion
    }
}
