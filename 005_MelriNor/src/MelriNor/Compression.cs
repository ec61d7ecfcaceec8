using System.IO;
using System.IO.Compression;
using MelriNor.Data;

namespace MelriNor
{
	/// <summary>
	/// Zip helper.
	/// </summary>
	public static class Compression
	{
		/// <summary>
		/// Writes a zip archive to output with one entry per file, named by the file name without
		/// its directory. The output stream is left open.
		/// </summary>
		public static void ZipTo(StringCollection files, Stream output)
		{
			using (ZipArchive zip = new ZipArchive(output, ZipArchiveMode.Create, true))
			{
				foreach (string file in files)
				{
					using (Stream entry = zip.CreateEntry(Path.GetFileName(file)).Open())
					using (FileStream fs = File.OpenRead(file))
					{
						fs.CopyTo(entry);
					}
				}
			}
		}
	}
}
