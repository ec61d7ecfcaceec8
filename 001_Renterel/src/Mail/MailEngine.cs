using System;

namespace Renterel.Mail
{
	/// <summary>
	/// Sends documents by e-mail. E-mail output is switched off in this build
	/// (Renterel4Application.Betatest is false), so the engine holds nothing yet.
	/// </summary>
	public class MailEngine : IDisposable
	{
		public void Dispose()
		{
		}
	}
}
