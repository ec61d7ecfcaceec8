using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Renterel
{
	/// <summary>Folders of the user that Windows keeps as known folders.</summary>
	public enum KnownFolder
	{
		Downloads
	}

	/// <summary>
	/// Path of a known folder: SHGetKnownFolderPath on Windows; elsewhere (Mono) the folder of
	/// that name in the user's home folder.
	/// </summary>
	public static class KnownFolders
	{
		// FOLDERID_* per KnownFolder value.
		private static readonly Guid[] ids = { new Guid("374DE290-123F-4565-9164-39C4925E467B") };

		[DllImport("shell32.dll")]
		private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint flags, IntPtr token, out IntPtr path);

		public static string GetPath(KnownFolder folder)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), folder.ToString());
			IntPtr p;
			Marshal.ThrowExceptionForHR(SHGetKnownFolderPath(ids[(int)folder], 0, IntPtr.Zero, out p));
			try
			{
				return Marshal.PtrToStringUni(p);
			}
			finally
			{
				Marshal.FreeCoTaskMem(p);
			}
		}
	}
}
