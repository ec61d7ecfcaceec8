/*
 * A Message whose type is set to ConfirmationRequired, carrying text plus an optional
 * SubmitCommand; the shorter constructors chain to the full one.
 */
namespace CommonTypes.Feedback
{
    public class ConfirmationRequired : Message
    {
        public string SubmitCommand;

        /// <summary>
        /// Chains to give empty text and a null SubmitCommand.
        /// </summary>
        public ConfirmationRequired()
            : this("")
        {
        }

        public ConfirmationRequired(string text)
            : this(text, null)
        {
        }

        public ConfirmationRequired(string text, string submitcmd)
        {
            this.type = MessageType.ConfirmationRequired;
            this.text = text;

            SubmitCommand = submitcmd;
        }
    }
}
