/*
 * Tests Core's remote settings, metrics reporting, usage tracking, command-line option reading and
 * file lookup against local HTTP hosts. For the remote-settings tests, StartProbe writes a config
 * that points RemoteSettings at the RemoteSettingsHost document with a one-second refresh, and
 * loads RemoteSettingsProbe into a new AppDomain that reads it. The test then edits
 * settings.Document and uses WaitFor until the probe has seen the change. The constructor starts
 * the host, and Dispose unloads the domain, stops the host and deletes the temp folder, so each
 * test gets its own of all three. The other tests run in the test's own domain and restore any
 * global they change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using BelbeTia.Core;
using BelbeTia.Core.Configuration;
using BelbeTia.Core.Diagnostics;
using StandInServer;
using Xunit;

namespace BelbeTia.Tests
{
	/// <summary>
	/// Runs Core's remote-settings users in an application domain of their own, whose app.config
	/// points RemoteSettings at the stand-in (fetched every second), so that each test starts from
	/// fresh statics.
	/// </summary>
	public class RemoteSettingsProbe : MarshalByRefObject
	{
		/// <summary>
		/// Filled by the RemoteSettingChanged handler on the refresh thread and read by the test
		/// through Changes, so both sides lock it. Each entry is "key=value", and a removed key
		/// gives an empty value, as in "Information.ComradeSupport=".
		/// </summary>
		readonly List<string> changes = new List<string>();

		public void Start(string dataRoot)
		{
			// This runs inside the probe's domain, so these statics are that domain's copies and
			// the test domain's Information and Metrics stay as they were.
			Information.DataRoot = dataRoot;
			Metrics.Version = "2.0";
			Metrics.Enabled = true;
			RemoteSettings.Default.RemoteSettingChanged += (s, e) => { lock (changes) changes.Add(e.Key + "=" + e.Value); };
		}

		/// <summary>
		/// Returns an array copy, which crosses the domain boundary by value, so the test never
		/// holds the live list.
		/// </summary>
		public string[] Changes() { lock (changes) return changes.ToArray(); }

		/// <summary>
		/// Reads the named DynamicInformation property of Information.Dynamic by reflection, so the
		/// test can name any property as a string.
		/// </summary>
		public string Dynamic(string name) => (string)typeof(DynamicInformation).GetProperty(name).GetValue(Information.Dynamic, null);

		/// <summary>
		/// Reads the default from the metadata of the static field named name plus "Property": for
		/// example, "ComradeSupport" looks up ComradeSupportProperty.
		/// </summary>
		public string DynamicDefault(string name) => (string)((System.Windows.DependencyProperty)typeof(DynamicInformation).GetField(name + "Property").GetValue(null)).DefaultMetadata.DefaultValue;

		public void TrackPage(string page, params string[] metrics) => Metrics.TrackPage(page, metrics);
	}

	public class RemoteSettingsMetricsTests : IDisposable
	{
		/// <summary>
		/// A unique temp folder per test instance, holding the probe config and its data root.
		/// Dispose deletes it.
		/// </summary>
		readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rs-" + Guid.NewGuid())).FullName;
		/// <summary>
		/// Started in the constructor and stopped in Dispose. Its BaseUrl goes into the probe's
		/// config.
		/// </summary>
		readonly RemoteSettingsHost settings = new RemoteSettingsHost(null);
		AppDomain domain;

		public RemoteSettingsMetricsTests()
		{
			settings.Start(0);
		}

		public void Dispose()
		{
			// domain is null when a test never called StartProbe. Unloading it ends the probe's
			// refresh thread before the host it fetches from is stopped.
			if (domain != null)
				AppDomain.Unload(domain);
			settings.Stop();
			Directory.Delete(dir, true);
		}

		RemoteSettingsProbe StartProbe()
		{
			string config = Path.Combine(dir, "probe.config");
			File.WriteAllText(config, "<configuration><appSettings>" +
				"<add key=\"RemoteSettings.Url\" value=\"" + settings.BaseUrl + "remote-settings.txt\"/>" +
				"<add key=\"RemoteSettings.RefreshSeconds\" value=\"1\"/>" +
				"</appSettings></configuration>");
			// ApplicationBase is the test assembly's folder so the new domain can load this
			// assembly and Core. ConfigurationFile makes the written file that domain's
			// app.config.
			domain = AppDomain.CreateDomain("remote-settings", null, new AppDomainSetup
			{
				ApplicationBase = Path.GetDirectoryName(typeof(RemoteSettingsProbe).Assembly.Location),
				ConfigurationFile = config,
			});
			// RemoteSettingsProbe derives from MarshalByRefObject, so this returns a proxy and
			// every call on it runs in the new domain.
			var probe = (RemoteSettingsProbe)domain.CreateInstanceAndUnwrap(typeof(RemoteSettingsProbe).Assembly.FullName, typeof(RemoteSettingsProbe).FullName);
			probe.Start(Path.Combine(dir, "data"));
			return probe;
		}

		/// <summary>
		/// Polls the condition for up to 20 seconds and fails the test if it never holds.
		/// </summary>
		static void WaitFor(Func<bool> done) =>
			Assert.True(SpinWait.SpinUntil(done, TimeSpan.FromSeconds(20)));

		[Fact]
		public void AChangedDocumentRaisesTheEventAndReachesInformationDynamic()
		{
			// Dynamic is read only once the change event of that refresh has come: the timer thread writes it.
			settings.Document = "# links\nInformation.ComradeSupport = http://127.0.0.1/support-a\nOther.Key=1\n";
			RemoteSettingsProbe probe = StartProbe();
			// More than two fetches means the first document has been read and its changes raised
			// before seen counts them.
			WaitFor(() => settings.Fetches > 2);
			// Skip(seen) below then keeps only the entries raised by the second document.
			int seen = probe.Changes().Length;

			// Only ComradeSupport changes here. Other.Key stays 1, so it must not show up among
			// the new entries.
			settings.Document = "Information.ComradeSupport=http://127.0.0.1/support-b\nOther.Key=1\n";
			WaitFor(() => probe.Changes().Contains("Information.ComradeSupport=http://127.0.0.1/support-b"));
			Assert.Equal("http://127.0.0.1/support-b", probe.Dynamic("ComradeSupport"));
			// An unchanged key is not raised again.
			Assert.Equal(new[] { "Information.ComradeSupport=http://127.0.0.1/support-b" }, probe.Changes().Skip(seen));

			// A removed key brings the property back to its default, and the program goes on.
			settings.Document = "Other.Key=1\n";
			// A removed key is raised with an empty value.
			WaitFor(() => probe.Changes().Contains("Information.ComradeSupport="));
			Assert.Equal(probe.DynamicDefault("ComradeSupport"), probe.Dynamic("ComradeSupport"));
		}

		[Fact]
		public void MetricsPostReportsOnlyWhileRemoteSettingsEnableThem()
		{
			// Collects the reports that Metrics posts to the ReportUrl given in the document.
			var collector = new MetricsHost(null);
			collector.Start(0);
			try
			{
				// PropMap maps the page metric Game to eVar3 and Mode to prop2.
				string document = "Metrics.ReportSuite=suite-1\nMetrics.ReportUrl=" + collector.BaseUrl + "b/ss\n" +
					"Metrics.PropMap=Game=eVar3;Mode=prop2\n";
				// Starts disabled. The test then waits for two more fetches so the false value has
				// surely been read before the first TrackPage.
				settings.Document = document + "Metrics.Enabled=false\n";
				RemoteSettingsProbe probe = StartProbe();
				int fetched = settings.Fetches;
				WaitFor(() => settings.Fetches > fetched + 1);
				// Sent while disabled, so it must leave no report.
				probe.TrackPage("Lobby", "Game", "Chess");

				settings.Document = document + "Metrics.Enabled=true\n";
				// Tracks only once the change event for the enabled flag has come.
				WaitFor(() => probe.Changes().Contains("Metrics.Enabled=true"));
				// The ampersand checks XML escaping of the page name. Unmapped has no PropMap
				// entry and must be dropped.
				probe.TrackPage("Home & Away", "Game", "Chess", "Mode", "Duel", "Unmapped", "x");

				WaitFor(() => collector.Reports.Length > 0);
				// Gives a late second report time to arrive, so Assert.Single would also catch the
				// disabled Lobby page.
				Thread.Sleep(200);
				string report = Assert.Single(collector.Reports);
				Assert.Contains("<reportSuiteID>suite-1</reportSuiteID>", report);
				Assert.Contains("<pageName>Home &amp; Away</pageName>", report);
				Assert.Contains("<eVar3>Chess</eVar3>", report);
				Assert.Contains("<prop2>Duel</prop2>", report);
				Assert.DoesNotContain("Unmapped", report);
			}
			finally
			{
				collector.Stop();
			}
		}

		[Fact]
		public void TrackUsageAsyncLeavesAHitWithItsFiveValues()
		{
			var usage = new UsageCheckHost(null);
			usage.Start(0);
			IWebProxy before = WebRequest.DefaultWebProxy;
			// Sends every WebRequest through the UsageCheckHost as a proxy, so the tracking
			// request reaches it whatever host it names.
			WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", usage.Port);
			try
			{
				// The space and ampersand check that the values arrive intact after encoding.
				Tracking.TrackUsageAsync(12, "3.1 beta&2", 4, 9001, "id=7");
				WaitFor(() => usage.Hits.Length == 1);
				var hit = usage.Hits[0];
				Assert.Equal(new[] { "12", "3.1 beta&2", "4", "9001", "id=7" },
					new[] { "productID", "versionUniqueID", "distributionID", "userID", "uniqueID" }.Select(n => hit[n]));
			}
			finally
			{
				// The default proxy is process-wide, so it is restored even when the test fails.
				WebRequest.DefaultWebProxy = before;
				usage.Stop();
			}
		}

		[Fact]
		public void CommandLineOptionParameterReadsTheValueAfterColonOrEquals()
		{
			// A small program started with a command line of its own prints what Information finds.
			int exitCode;
			// Runs the given source as a separate program in dir with its own command line, so
			// Information reads that process's arguments and not the test runner's. /profile
			// appears twice and the first value, abc, is expected. -server keeps the colon that
			// follows its equals sign. /log: gives an empty value, and the absent /none also gives
			// an empty value.
			string output = ChildProgram.Run(dir,
				"class P { static void Main() { foreach (string o in new[] { \"/profile\", \"-server\", \"/log\", \"/none\" }) " +
				"System.Console.WriteLine(o + \"=[\" + BelbeTia.Core.Information.CommandLineOptionParameter(o) + \"]\"); } }",
				"/profile:abc -server=lobby:7777 /log: /profile:second", out exitCode);
			Assert.Equal(new[] { "/profile=[abc]", "-server=[lobby:7777]", "/log=[]", "/none=[]" },
				output.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
		}

		[Fact]
		public void FilesFindLooksInTheDataRootThenTheAssetsRoot()
		{
			// Parent of the created Skins folder, so data is the root that Find searches under.
			string data = Directory.CreateDirectory(Path.Combine(dir, "data", "Skins")).Parent.FullName;
			string assets = Directory.CreateDirectory(Path.Combine(dir, "assets", "Skins")).Parent.FullName;
			File.WriteAllText(Path.Combine(data, "Skins", "both.xml"), "data");
			File.WriteAllText(Path.Combine(assets, "Skins", "both.xml"), "assets");
			File.WriteAllText(Path.Combine(assets, "Skins", "assets-only.xml"), "assets");

			// Saves both roots, which are process-wide, for restoring in finally.
			string dataRoot = Information.DataRoot, assetsRoot = Information.AssetsRoot;
			Information.DataRoot = data;
			Information.AssetsRoot = assets;
			try
			{
				// both.xml exists under both roots and the data root's copy is returned. A file
				// found in neither gives an empty string, not null.
				Assert.Equal(Path.Combine(data, "Skins", "both.xml"), Files.Find(Path.Combine("Skins", "both.xml")));
				Assert.Equal(Path.Combine(assets, "Skins", "assets-only.xml"), Files.Find(Path.Combine("Skins", "assets-only.xml")));
				Assert.Equal(string.Empty, Files.Find(Path.Combine("Skins", "none.xml")));
			}
			finally
			{
				Information.DataRoot = dataRoot;
				Information.AssetsRoot = assetsRoot;
			}
		}
	}
}
