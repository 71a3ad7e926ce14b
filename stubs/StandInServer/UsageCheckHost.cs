// Stand-in for the usage-check (version check) page that usage pings are sent to. Not the real
// page: it records each hit with its query values, in memory and (when given a folder) as a line
// of hits.log there, and answers with the number of hits it holds.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace StandInServer
{
	public class UsageCheckHost : HttpHost
	{
		private readonly string folder;
		private readonly List<NameValueCollection> hits = new List<NameValueCollection>();

		public UsageCheckHost(string folder)
		{
			this.folder = folder;
		}

		public static void Start(int port, string folder)
		{
			new UsageCheckHost(folder).Start(port);
		}

		/// <summary>The query values of each hit so far, in order of arrival.</summary>
		public NameValueCollection[] Hits
		{
			get { lock (hits) return hits.ToArray(); }
		}

		protected override HttpResponse Handle(HttpRequest request)
		{
			int count;
			lock (hits)
			{
				hits.Add(request.Query);
				count = hits.Count;
			}
			if (folder != null)
			{
				Directory.CreateDirectory(folder);
				File.AppendAllText(Path.Combine(folder, "hits.log"), request.Path + "?" + request.Query + "\n");
			}
			return new HttpResponse(200, "hits=" + count);
		}
	}
}
