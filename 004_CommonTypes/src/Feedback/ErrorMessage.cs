/*
 * Error messages built on Message: each ErrorMessage constructor chains to the three-argument one,
 * which stores the text, the optional field name and the ErrorType and sets the message type to
 * Error.
 */
using System;

namespace CommonTypes.Feedback
{
	/// <summary>
	/// Generic fout
	/// </summary>
	[Serializable]
	public class ErrorMessage : Message
	{
		public string Field;
		public ErrorType errorType;

		/// <summary>
		/// Defaults are text "", Field null and ErrorType.General.
		/// </summary>
		public ErrorMessage()
            : this("")
		{
        }

        public ErrorMessage(string text)
            : this(text, null, ErrorType.General)
        {
        }

        public ErrorMessage(string text, string field)
            : this(text, field, ErrorType.General)
        {
        }

        public ErrorMessage(string text, ErrorType errorType)
            : this(text, null, errorType)
        {
        }

        public ErrorMessage(string text, string field, ErrorType errorType)
		{
			this.text = text;
            this.Field = field;
            this.type = MessageType.Error;
            this.errorType = errorType;
        }
	}

	/// <summary>
	/// Foutmelding specifiek voor permissies
	/// </summary>
	public class PermissionDeniedMessage : ErrorMessage
	{
		public PermissionDeniedMessage(string text)
            : base(text, null, ErrorType.Permission)
		{
			// The base constructor has already set the type to Error, so this assignment must stay
			// after it to mark the message as Permission.
			type = MessageType.Permission;
		}
	}
}
