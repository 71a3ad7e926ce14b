// Stand-in for the metrics collector that usage reports are posted to. Not the real collector: it
// keeps each report it is posted, in memory and (when given a folder) as report-N.xml there, and
// answers with the number of reports it holds.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace StandInServer
{
	public class MetricsHost : HttpHost
	{
		private readonly string folder;
		private readonly List<string> reports = new List<string>();

		public MetricsHost(string folder)
		{
			this.folder = folder;
		}

		public static void Start(int port, string folder)
		{
			new MetricsHost(folder).Start(port);
		}

		/// <summary>The reports posted so far, in order of arrival.</summary>
		public string[] Reports
		{
			get { lock (reports) return reports.ToArray(); }
		}

		protected override HttpResponse Handle(HttpRequest request)
		{
			if (request.Method != "POST")
			{
				return new HttpResponse(405, "reports are posted");
			}
			string report = Encoding.UTF8.GetString(request.Body);
			int count;
			lock (reports)
			{
				reports.Add(report);
				count = reports.Count;
			}
			if (folder != null)
			{
				Directory.CreateDirectory(folder);
				File.WriteAllText(Path.Combine(folder, "report-" + count + ".xml"), report);
			}
			return new HttpResponse(200, "reports=" + count);
		}
	}
}
