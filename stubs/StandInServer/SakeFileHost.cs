// Stand-in for the storage service's file server (upload.aspx and download.aspx), whose address is a
// constant in the client, so it is reached through a proxy setting (it answers requests sent to it
// as a proxy). Not the real server: an upload (a form upload or the raw body, with gameid and pid
// in the query) is kept in memory under a new file id, answered in the Sake-File-Result ("0", or
// "1" when no file came) and Sake-File-ID headers; a download gives the file with that id for the
// same game, or 404.
using System;
using System.Collections.Generic;

namespace StandInServer
{
	public class SakeFileHost : HttpHost
	{
		private class StoredFile
		{
			public string GameId;
			public byte[] Content;
		}

		private readonly List<StoredFile> files = new List<StoredFile>();

		public static void Start(int port, string folder)
		{
			new SakeFileHost().Start(port);
		}

		protected override HttpResponse Handle(HttpRequest request)
		{
			string gameid = request.Query["gameid"];
			if (request.Path.EndsWith("/upload.aspx", StringComparison.OrdinalIgnoreCase) && request.Method == "POST")
			{
				byte[] content = request.GetUploadedFile();
				HttpResponse stored = new HttpResponse(200, "");
				if (content.Length == 0 || gameid == null || request.Query["pid"] == null)
				{
					stored.Headers["Sake-File-Result"] = "1";
					return stored;
				}
				lock (files)
				{
					files.Add(new StoredFile { GameId = gameid, Content = content });
					stored.Headers["Sake-File-Result"] = "0";
					stored.Headers["Sake-File-ID"] = files.Count.ToString();
				}
				return stored;
			}
			if (request.Path.EndsWith("/download.aspx", StringComparison.OrdinalIgnoreCase) && request.Method == "GET")
			{
				int fileid;
				lock (files)
				{
					if (int.TryParse(request.Query["fileid"], out fileid) && fileid >= 1 && fileid <= files.Count && files[fileid - 1].GameId == gameid)
					{
						HttpResponse found = new HttpResponse();
						found.Headers["Content-Type"] = "application/octet-stream";
						found.Body = files[fileid - 1].Content;
						return found;
					}
				}
				return new HttpResponse(404, "no file " + request.Query["fileid"] + " for game " + gameid);
			}
			return new HttpResponse(404, "not served: " + request.Method + " " + request.Path);
		}
	}
}
