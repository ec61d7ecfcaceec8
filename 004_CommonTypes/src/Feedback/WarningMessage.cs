/*
 * Warning messages: every constructor passes MessageType.Warning to the Message base, and only the
 * two-argument one sets RedirectUrl, which otherwise stays null.
 */
using System;

namespace CommonTypes.Feedback
{
	/// <summary>
	/// Generic waarschuwing
	/// </summary>
	[Serializable]
	public class WarningMessage : Message
	{
        public string RedirectUrl;

        public WarningMessage()
            : base("", MessageType.Warning)
		{
		}

		public WarningMessage(string text)
			: base(text, MessageType.Warning)
		{
		}

		public WarningMessage(string text, string redirectUrl)
			: base(text, MessageType.Warning)
		{
			RedirectUrl = redirectUrl;
		}
	}
}
