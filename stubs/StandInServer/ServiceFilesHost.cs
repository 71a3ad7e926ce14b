// Part of the stand-in server (see Program.cs). Stands for the web server of the service files:
// plain HTTP GET on a loopback port, answering http://127.0.0.1:PORT/PATH with FOLDER/PATH
// (404 when there is no such file). With the service-data fixture folder, the client's files
// root is http://127.0.0.1:PORT/files.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace StandInServer
{
	public class ServiceFilesHost : IDisposable
	{
		private readonly string folder;
		private readonly HttpListener listener = new HttpListener();

		private ServiceFilesHost(string folder)
		{
			this.folder = Path.GetFullPath(folder);
		}

		/// <summary>Serves the folder's files on 127.0.0.1:port until disposed.</summary>
		public static ServiceFilesHost Start(int port, string folder)
		{
			ServiceFilesHost host = new ServiceFilesHost(folder);
			host.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			host.listener.Start();
			Thread thread = new Thread(host.Serve);
			thread.IsBackground = true;
			thread.Start();
			return host;
		}

		public void Dispose()
		{
			listener.Close();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return; // closed
				}
				using (HttpListenerResponse response = context.Response)
				{
					string file = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
					if (context.Request.HttpMethod != "GET" || !file.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(file))
					{
						response.StatusCode = 404;
						continue;
					}
					byte[] content = File.ReadAllBytes(file);
					response.ContentLength64 = content.Length;
					response.OutputStream.Write(content, 0, content.Length);
				}
			}
		}
	}
}
