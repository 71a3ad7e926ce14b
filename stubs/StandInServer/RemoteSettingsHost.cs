// Stand-in for the server of the remote-settings document (the centrally configured "key=value"
// lines that the client's RemoteSettings fetches from the URL in its application settings). Not the
// real server: it answers every GET with its current document: the file remote-settings.txt in its
// folder, read afresh on each request, or the text a test sets.
using System.IO;
using System.Threading;

namespace StandInServer
{
	public class RemoteSettingsHost : HttpHost
	{
		public const string FileName = "remote-settings.txt";

		private readonly string folder;
		private string document = "";
		private int fetches;

		public RemoteSettingsHost(string folder)
		{
			this.folder = folder;
		}

		public static void Start(int port, string folder)
		{
			new RemoteSettingsHost(folder ?? Directory.GetCurrentDirectory()).Start(port);
		}

		/// <summary>The document served when the host has no folder.</summary>
		public string Document
		{
			get { return document; }
			set { document = value; }
		}

		/// <summary>How many times the document was fetched.</summary>
		public int Fetches
		{
			get { return fetches; }
		}

		protected override HttpResponse Handle(HttpRequest request)
		{
			if (request.Method != "GET")
			{
				return new HttpResponse(405, "the document is fetched with GET");
			}
			string text = document;
			if (folder != null)
			{
				string file = Path.Combine(folder, FileName);
				if (!File.Exists(file))
				{
					return new HttpResponse(404, "no " + FileName + " in " + folder);
				}
				text = File.ReadAllText(file);
			}
			Interlocked.Increment(ref fetches);
			return new HttpResponse(200, text);
		}
	}
}
