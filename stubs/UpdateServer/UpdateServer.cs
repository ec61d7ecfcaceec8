// A replacement for the update server that can't be had here. It serves the files of a folder
// over HTTP on 127.0.0.1, so frmCheckUpdate can check for updates on this machine: point the
// master setting updateurl at http://127.0.0.1:<port>/versioncheck/ and the check reads
// <folder>/versioncheck/index.xml (the query string is ignored). A path that ends in "/" serves
// its index.xml; any other path serves that file (e.g. an installer named in the document).
// Usage: mono UpdateServer.exe [port] [folder]   (defaults: 8765, the www folder beside the exe)
using System;
using System.IO;
using System.Net;

namespace UpdateServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : "8765";
			string folder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www"));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("Serving " + folder + " on http://127.0.0.1:" + port + "/");
			while (true)
			{
				HttpListenerContext ctx = listener.GetContext();
				string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
				if (path.EndsWith("/"))
					path += "index.xml";
				string file = Path.GetFullPath(Path.Combine(folder, path.TrimStart('/')));
				Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery);
				if (File.Exists(file))
				{
					byte[] data = File.ReadAllBytes(file);
					ctx.Response.ContentType = file.EndsWith(".xml") ? "text/xml; charset=utf-8" : "application/octet-stream";
					ctx.Response.ContentLength64 = data.Length;
					ctx.Response.OutputStream.Write(data, 0, data.Length);
				}
				else
					ctx.Response.StatusCode = 404;
				ctx.Response.Close();
			}
		}
	}
}
