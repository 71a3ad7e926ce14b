// Stand-in for the client's plain file servers (service files, downloads and uploads). Not the real
// servers: GET answers the file at that path under its folder, and POST or PUT stores the posted
// file (a form upload or the raw body) at that path and answers with its length and MD5 digest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace StandInServer
{
	public class FileHost : HttpHost
	{
		private readonly string folder;
		private readonly List<string> requests = new List<string>();
		private readonly ManualResetEvent open = new ManualResetEvent(true);

		public FileHost(string folder)
		{
			this.folder = folder;
		}

		public static void Start(int port, string folder)
		{
			new FileHost(folder ?? Directory.GetCurrentDirectory()).Start(port);
		}

		/// <summary>Each request received, as "METHOD /path", in order of arrival.</summary>
		public string[] Requests
		{
			get { lock (requests) return requests.ToArray(); }
		}

		/// <summary>Keeps requests waiting (as a slow server would) until Release.</summary>
		public void Hold()
		{
			open.Reset();
		}

		public void Release()
		{
			open.Set();
		}

		protected override HttpResponse Handle(HttpRequest request)
		{
			lock (requests)
			{
				requests.Add(request.Method + " " + request.Path);
			}
			open.WaitOne();

			string relative = request.Path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
			if (Array.IndexOf(relative.Split(Path.DirectorySeparatorChar), "..") >= 0)
			{
				return new HttpResponse(403, "outside the folder");
			}
			string file = Path.Combine(folder, relative);

			switch (request.Method)
			{
				case "GET":
				case "HEAD":
					if (!File.Exists(file))
					{
						return new HttpResponse(404, "no file " + request.Path);
					}
					HttpResponse found = new HttpResponse();
					found.Headers["Content-Type"] = "application/octet-stream";
					found.Body = File.ReadAllBytes(file);
					return found;

				case "POST":
				case "PUT":
					byte[] content = request.GetUploadedFile();
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					File.WriteAllBytes(file, content);
					HttpResponse stored = new HttpResponse(200, "stored " + request.Path);
					stored.Headers["File-Length"] = content.Length.ToString();
					using (MD5 md5 = MD5.Create())
					{
						stored.Headers["File-MD5"] = BitConverter.ToString(md5.ComputeHash(content)).Replace("-", "").ToLowerInvariant();
					}
					return stored;

				default:
					return new HttpResponse(405, request.Method + " is not served");
			}
		}
	}
}
