// Stand-in for the game client's servers (service data, storage and its file server, subscription
// service, metrics collector, remote-settings document, usage-check page). It is not the real
// servers: it answers on loopback ports from a fixture folder and keeps what it is sent.
//
// Usage: mono StandInServer.exe NAME=PORT[:FOLDER] ...   (one argument for each host to start)
using System;
using System.Collections.Generic;
using System.Threading;

namespace StandInServer
{
	public static class Program
	{
		/// <summary>The hosts this program can start, by the name given on its command line.</summary>
		public static readonly Dictionary<string, Action<int, string>> Hosts = new Dictionary<string, Action<int, string>>(StringComparer.OrdinalIgnoreCase)
		{
			{ "files", FileHost.Start },
			{ "storage", StorageHost.Start },
			{ "sakefiles", SakeFileHost.Start },
			{ "subscription", SubscriptionHost.Start },
			{ "metrics", MetricsHost.Start },
			{ "remotesettings", RemoteSettingsHost.Start },
			{ "usagecheck", UsageCheckHost.Start },
			{ "servicedata", (port, folder) => ServiceDataHost.Start(port, folder) },
		};

		public static int Main(string[] args)
		{
			foreach (string arg in args)
			{
				string[] nameValue = arg.Split(new[] { '=' }, 2);
				string[] portFolder = nameValue.Length == 2 ? nameValue[1].Split(new[] { ':' }, 2) : new string[0];
				Action<int, string> start;
				if (portFolder.Length == 0 || !Hosts.TryGetValue(nameValue[0], out start))
				{
					Console.Error.WriteLine("unknown host or missing port: " + arg);
					return 2;
				}
				start(int.Parse(portFolder[0]), portFolder.Length > 1 ? portFolder[1] : null);
				Console.WriteLine(nameValue[0] + " listening on 127.0.0.1:" + portFolder[0]);
			}
			Console.WriteLine("ready");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
