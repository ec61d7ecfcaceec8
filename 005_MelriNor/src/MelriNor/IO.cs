using System.IO;

namespace MelriNor
{
	/// <summary>
	/// File helpers.
	/// </summary>
	public static class IO
	{
		/// <summary>
		/// True when the file cannot be opened with the given access and sharing, for example
		/// because another process holds it open. A missing file also counts as locked.
		/// </summary>
		public static bool IsFileLocked(string fileName, FileAccess access, FileShare share)
		{
			try
			{
				using (new FileStream(fileName, FileMode.Open, access, share)) { }
				return false;
			}
			catch (IOException)
			{
				return true;
			}
		}
	}
}
