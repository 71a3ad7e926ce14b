// The README's start: sets the parts going against the stand-ins in stubs/ and prints what they
// computed. Usage: mono Example.exe [folder to scan] [--forms]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using BelbeTia.Controls;
using BelbeTia.Core;
using BelbeTia.Core.Configuration;
using BelbeTia.GOA;
using BelbeTia.Presence;
using BelbeTia.Servers;
using BelbeTia.Services;
using BelbeTia.VEngineNet;
using StandInServer;

namespace Example
{
	/// <summary>
	/// Options group for the example with one string setting whose default is nobody; Nick reads
	/// and writes that setting through OptionsBase.
	/// </summary>
	class ExampleOptions : OptionsBase
	{
		public static readonly Setting NickSetting = new Setting("Example.Nick", "nobody");
		public override string Key { get { return "Example"; } }
		public override string Path { get { return "Example"; } }
		public override string ProfileID { get { return "1"; } }
		public string Nick { get { return (string)GetSetting(NickSetting); } set { SetSetting(NickSetting, value); } }
	}

	static class Program
	{
		/// <summary>
		/// Binding to port 0 lets the OS choose a free loopback port. The listener is stopped at
		/// once so that the number can be handed to the data host.
		/// </summary>
		static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		static int Main(string[] args)
		{
			string here = Path.GetDirectoryName(typeof(Program).Assembly.Location);
			// The first argument is the folder to scan unless it starts with --. So both
			// "Example.exe --forms" and no arguments scan sample/games beside the assembly.
			string games = Path.GetFullPath(args.Length > 0 && !args[0].StartsWith("--") ? args[0] : Path.Combine(here, "sample/games"));
			// Each run gets a new folder under the temp path, named with a GUID, which holds the
			// data, the server copy, the local files and the engine files.
			string work = Path.Combine(Path.GetTempPath(), "belbetia-example-" + Guid.NewGuid().ToString("N"));
			Information.DataRoot = Path.Combine(work, "data");

			// The stand-in server: service data over .NET Remoting and its files over HTTP, from a
			// copy of the sample server folder that points the services at the folder to scan.
			string server = Path.Combine(work, "server");
			foreach (string file in Directory.GetFiles(Path.Combine(here, "sample/server"), "*", SearchOption.AllDirectories))
			{
				// Keeps the path relative to sample/server, so here/sample/server/x/y.xml becomes
				// work/server/x/y.xml. The %GAMES% placeholder in the copied text is replaced with
				// the scan folder, written with forward slashes.
				string target = server + file.Substring(Path.Combine(here, "sample/server").Length);
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.WriteAllText(target, File.ReadAllText(file).Replace("%GAMES%", games.Replace('\\', '/')));
			}
			int dataPort = FreePort();
			ServiceDataHost.Start(dataPort, server);
			int filesPort = new FileHost(server).Start(0);

			// Service data in sync, the services built from it, and a quick scan of the folder.
			ServiceDataManager data = new ServiceDataManager();
			Directory.CreateDirectory(Path.Combine(work, "local"));
			data.Init(1, Path.Combine(work, "local"), "http://127.0.0.1:" + filesPort + "/files",
				"http://127.0.0.1:" + dataPort + "/" + ServiceDataHost.ObjectUri, 1, 0, new int[0]);
			ServiceManager services = new ServiceManager(data);
			// Sync runs one update to completion before the services are listed, and again after
			// the scan results are registered.
			Sync(data);
			Console.WriteLine("Known services: " + string.Join(", ", services.Services.Cast<Service>().Select(s => s.Scope)));

			ServiceDetector detector = new ServiceDetector();
			detector.Init(services.Services);
			detector.QuickScan();
			detector.RegisterResults();
			Sync(data);
			Console.WriteLine("Quick scan of " + games + ":");
			foreach (Service s in services.Services)
				Console.WriteLine("  " + s.Scope + (s.Installed ? " found at " + s.FullFilePath : " not installed"));

			// A rule and its value, translated for a found service.
			Service game1 = services.GetFromScope("game1");
			// game1 may be absent from the services or not installed in the scanned folder; in
			// that case the rule lookup is skipped.
			if (game1 != null && game1.Installed)
			{
				RuleTranslator rules = new RuleTranslator(game1);
				Console.WriteLine("Rule fl=20 of game1: " + rules.RuleTitle(RuleTranslator.QueryContext, "fl") + " = " + rules.RuleValueTitle(RuleTranslator.QueryContext, "fl", "20"));
			}

			// An option stored and read back through Settings.
			ExampleOptions options = new ExampleOptions();
			// The seconds suffix, from 0 to 59, usually makes the stored value differ from an
			// earlier run's, so the printout is seldom just a leftover.
			options.Nick = "Example" + DateTime.Now.Second;
			Settings.Write();
			Console.WriteLine("Option Example.Nick stored and read back: " + new ExampleOptions().Nick);

			// Presence against the presence stand-in.
			Connection conn = new Connection();
			conn.Connect("example", "example@presence.test");
			// Each check runs twice with the same argument, so the second email check and the
			// second nick registration can give a different answer from the first.
			foreach (Operation op in new Operation[] {
				new OperationIsValidEmail(conn, "newcomer@presence.test"), new OperationIsValidEmail(conn, "example@presence.test"),
				new OperationRegisterUniqueNick(conn, "ExampleNick"), new OperationRegisterUniqueNick(conn, "ExampleNick") })
			{
				op.Execute();
				// Delivers any answer that has arrived before State and Message are printed.
				conn.Think();
				Console.WriteLine("Presence: " + op.State + ": " + op.Message);
			}

			// A batch update on the engine stand-in, its display sorted by players, then one server
			// redialled by the redial list (at the first one-second tick of Think).
			string engineRoot = Path.Combine(work, "engine");
			Directory.CreateDirectory(engineRoot);
			// Each line holds one server: the address, a tab, a ping or "-", a tab, then key=value
			// pairs. Dead has "-" and no numplayers.
			File.WriteAllText(Path.Combine(engineRoot, "example.servers"),
				"127.0.0.1:27001\t40\thostname=Alpha\tnumplayers=3\n127.0.0.2:27002\t120\thostname=Bravo\tnumplayers=8\n" +
				"127.0.0.3:27003\t-\thostname=Dead\n127.0.0.4:27004\t15\thostname=Delta\tnumplayers=5\n");
			VEngineInterop engine = new VEngineInterop();
			engine.SetDiskRoot(engineRoot);
			engine.InitNewList(8);
			GM3ListSource source = new GM3ListSource();
			source.Init("example", ServerType.Internet, "client", "key", 1, null, false);
			engine.AddListSource(source);
			ServerManager serverManager = new ServerManager(engine);
			// One key, numplayers, with false in the ascending array, gives descending order. With
			// this file, Bravo (8) would come before Delta (5) and Alpha (3).
			engine.SetSortParameters(false, new[] { "numplayers" }, new[] { false }, 1);
			engine.StartBatchUpdate(BatchUpdateSteps.SourceUpdate | BatchUpdateSteps.Ping | BatchUpdateSteps.FullData, 0);
			// Waits until four servers are shown and each has full data or is marked not
			// responding. After 30 s it carries on with whatever is there.
			WaitFor(() => engine.GetDisplayCount() == 4 && Enumerable.Range(0, 4).All(i => engine.HasFullData(i) || engine.GetPing(i) == (ushort)PingValues.NotResponding));
			// Resorts now that values are in, since the sort keys were set before any server had
			// numplayers.
			engine.ResortDisplay();
			Console.WriteLine("Server list, most players first:");
			for (int d = 0; d < engine.GetDisplayCount(); d++)
			{
				int i = engine.GetServerIndexForDisplay(d);
				Console.WriteLine("  server " + i + ": " + engine.GetIntValue(i, "numplayers") + " players, ping " + engine.GetPing(i));
			}

			// Replaces the file with only Delta, now at ping 22 and 6 players, so that the redial
			// can pick up changed data.
			File.WriteAllText(Path.Combine(engineRoot, "example.servers"), "127.0.0.4:27004\t22\thostname=Delta\tnumplayers=6\n");
			RedialList redial = new RedialList(serverManager);
			ServerData delta = new ServerData("127.0.0.4:27004");
			bool redialled = false;
			redial.ServerDataChanged += delegate { redialled = true; };
			redial.Add(delta);
			// Think runs inside the condition, once every 20 ms, until ServerDataChanged sets
			// redialled or 30 s pass.
			WaitFor(() => { redial.Think(); return redialled; });
			Console.WriteLine("Redialled " + delta.JoinIPAndPort + ": ping " + delta.Ping + ", state " + delta.State);
			engine.Dispose();

			if (args.Contains("--forms"))
				ShowForms();

			Console.WriteLine("Done.");
			return 0;
		}

		static void Sync(ServiceDataManager data)
		{
			// Starts an update, then pumps Think every 5 ms on this thread until the state is
			// Idle. After 30 s it returns silently even if the update is not done.
			data.StartUpdate();
			DateTime until = DateTime.Now.AddSeconds(30);
			while (data.State != DataState.Idle && DateTime.Now < until)
			{
				data.Think();
				Thread.Sleep(5);
			}
		}

		static void WaitFor(Func<bool> condition)
		{
			// Tests the condition before each 20 ms sleep, so a condition that is already true
			// returns at once; a timeout is not reported.
			DateTime until = DateTime.Now.AddSeconds(30);
			while (!condition() && DateTime.Now < until)
				Thread.Sleep(20);
		}

		// The crash dialog and a form with a scroll panel, each shown for two seconds.
		static void ShowForms()
		{
			CrashNotifyForm crash = new CrashNotifyForm("The example stopped on purpose.", "Extra information", "Stack dump");
			Form panelForm = new Form { Text = "VScrollPanel", Height = 300 };
			VScrollPanel panel = new VScrollPanel { Dock = DockStyle.Right, Width = 20, Maximum = 100, LargeChange = 10 };
			panelForm.Controls.Add(panel);
			foreach (Form form in new[] { crash, panelForm })
			{
				// Each form runs its own message loop. The timer closes the form after 2000 ms and
				// stops itself so that Tick fires only once.
				System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = 2000 };
				close.Tick += delegate { close.Stop(); form.Close(); };
				close.Start();
				Application.Run(form);
				Console.WriteLine("Shown: " + form.Text + " (" + form.Width + "x" + form.Height + ")");
			}
		}
	}
}
