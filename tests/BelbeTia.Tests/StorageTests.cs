/*
 * Tests the storage web-service client, the remote settings handler that syncs a profile's
 * settings through it, and the subscription feature check, all against local hosts started for
 * each test. The constructor starts the storage, file and subscription hosts, writes their URLs
 * into the core library's settings object, routes web requests through a proxy at the file host
 * and points DataRoot at a fresh temp folder; Dispose undoes each of these. The settings object,
 * the default proxy and DataRoot are process-wide, so the xUnit collection keeps these tests from
 * running in parallel with others in it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using BelbeTia.Core;
using BelbeTia.Core.Configuration;
using BelbeTia.Core.Sake;
using BelbeTia.Core.UserFeatures;
using StandInServer;
using Xunit;

namespace BelbeTia.Tests
{
	/// <summary>
	/// The storage service client, remote profile settings and subscription checks against the
	/// stand-in hosts. The proxies' Urls are the application settings that an app.config sets (set
	/// here in the settings object itself), and the file server's constant address is reached
	/// through the default proxy, as a proxy setting would: both are process-wide, as is DataRoot.
	/// </summary>
	[Collection("Information.DataRoot")]
	public class StorageTests : IDisposable
	{
		const int GameID = 42;
		/// <summary>
		/// xUnit builds a new instance per test, so each test gets its own folder, which Dispose
		/// deletes.
		/// </summary>
		readonly string root = Path.Combine(Path.GetTempPath(), "storage" + Guid.NewGuid().ToString("N"));
		readonly StorageHost storage = new StorageHost();
		readonly SakeFileHost files = new SakeFileHost();
		readonly SubscriptionHost subscriptions = new SubscriptionHost();
		/// <summary>
		/// Captured before the constructor replaces the default proxy, so Dispose can put the
		/// previous one back.
		/// </summary>
		readonly IWebProxy oldProxy = WebRequest.DefaultWebProxy;

		public StorageTests()
		{
			storage.Start(0);
			files.Start(0);
			subscriptions.Start(0);
			// Reflection reaches the core assembly's internal Settings.Default, the same instance
			// the generated proxies read their Urls from, so writing these keys redirects the
			// clients built later in the tests.
			SettingsBase settings = (SettingsBase)typeof(StorageServer).Assembly.GetType("BelbeTia.Core.Properties.Settings").GetProperty("Default").GetValue(null);
			settings["BelbeTia_Core_Sake_StorageServer"] = storage.BaseUrl + "SakeStorageServer/StorageServer.asmx";
			settings["BelbeTia_Core_UserFeatures_BelbeTia_x0020_Subscription_x0020_Services"] = subscriptions.BaseUrl + "Users/Features.asmx";
			// With BypassProxyOnLocal set, requests to local addresses skip the proxy, while
			// requests to other addresses, such as the file server's fixed one, are sent to the
			// file host.
			WebRequest.DefaultWebProxy = new WebProxy(files.BaseUrl) { BypassProxyOnLocal = true };
			Information.DataRoot = root;
		}

		public void Dispose()
		{
			WebRequest.DefaultWebProxy = oldProxy;
			storage.Stop();
			files.Stop();
			subscriptions.Stop();
			if (Directory.Exists(root))
				Directory.Delete(root, true);
		}

		/// <summary>
		/// Returns the same fixed login ticket on every call; the tests use "ticket-a" and
		/// "ticket-b" as two different profiles.
		/// </summary>
		class Ticket : ILoginTicket
		{
			readonly string ticket;
			public Ticket(string ticket) { this.ticket = ticket; }
			public string GetLoginTicket() { return ticket; }
		}

		class Context : ISettingContext
		{
			public string Key { get { return "Profile"; } }
			public string Path { get; set; }
			/// <summary>
			/// ProfileID 7 matches the pid passed in the download URL further down.
			/// </summary>
			public string ProfileID { get { return "7"; } }
		}

		static RecordField Field(string name, RecordValue value) { return new RecordField { name = name, value = value }; }

		static RecordValue Int(int v) { return new RecordValue { intValue = new IntValue { value = v } }; }

		/// <summary>
		/// Two handlers built with the same ticket in different folders share the remote settings
		/// record but start with separate local files, which is how the tests check a round trip.
		/// </summary>
		RemoteStorageHandler Handler(string folder, ILoginTicket ticket)
		{
			Context context = new Context { Path = folder };
			Directory.CreateDirectory(Path.Combine(root, folder));
			RemoteStorageHandler handler = new RemoteStorageHandler(new Uri(Path.Combine(root, folder, "Remote.settings.xml")).AbsoluteUri);
			handler.Initialize(context, ticket, GameID);
			return handler;
		}

		[Fact]
		public void CreatedRecordComesBackWithItsFields()
		{
			using (StorageServer server = new StorageServer())
			{
				int id;
				Assert.Equal(Result.sr_noerror, server.CreateRecord(GameID, "ticket-a", "scores", new[] {
					Field("Level", Int(3)),
					Field("Name", new RecordValue { unicodeStringValue = new UnicodeStringValue { value = "Zoë" } }),
					Field("Won", new RecordValue { booleanValue = new BooleanValue { value = true } }) }, out id));

				RecordValue[][] rows;
				// Asking for "recordid" first makes row[0] carry the id CreateRecord returned,
				// followed by the created fields in the order asked.
				Assert.Equal(Result.sr_noerror, server.GetMyRecords(GameID, "ticket-a", "scores", new[] { "recordid", "Level", "Name", "Won" }, out rows));
				RecordValue[] row = Assert.Single(rows);
				Assert.Equal(id, row[0].intValue.value);
				Assert.Equal(3, row[1].intValue.value);
				Assert.Equal("Zoë", row[2].unicodeStringValue.value);
				Assert.True(row[3].booleanValue.value);
			}
		}

		[Fact]
		public void RefusalsAndAsyncAnswersReachTheCaller()
		{
			using (StorageServer server = new StorageServer())
			{
				int id;
				server.CreateRecord(GameID, "ticket-a", "scores", new[] { Field("Level", Int(1)) }, out id);
				// Another profile may not change the record; a missing ticket is refused.
				Assert.Equal(Result.sr_not_record_owner, server.UpdateRecord(GameID, "ticket-b", "scores", id, new[] { Field("Level", Int(9)) }));
				// This refused create adds no record, so numOwned below is still 1.
				Assert.Equal(Result.sr_login_ticket_invalid, server.CreateRecord(GameID, "", "scores", new RecordField[0], out id));

				GetRecordLimitCompletedEventArgs done = null;
				ManualResetEvent completed = new ManualResetEvent(false);
				// The handler stores the event args before signalling, so done is set once WaitOne
				// returns; the 20 second timeout fails the test instead of hanging.
				server.GetRecordLimitCompleted += (sender, e) => { done = e; completed.Set(); };
				server.GetRecordLimitAsync(GameID, "ticket-a", "scores");
				Assert.True(completed.WaitOne(TimeSpan.FromSeconds(20)));
				Assert.Equal(Result.sr_noerror, done.Result);
				Assert.Equal(1, done.numOwned);
			}
		}

		[Fact]
		public void FlushedSettingsAreReadBackIntoAnEmptyFolder()
		{
			RemoteStorageHandler first = Handler("pc1", new Ticket("ticket-a"));
			first.Write("Chat.Sounds.Volume", typeof(int), 35, SettingSecurity.None);
			first.Flush();
			Assert.False(first.IsDirty);

			// The settings record holds the id of the uploaded file, which is the compressed settings file.
			RecordValue[][] rows;
			using (StorageServer server = new StorageServer())
				server.GetMyRecords(GameID, "ticket-a", "settings", new[] { "ConfigVersion", "ConfigFileID" }, out rows);
			// ConfigVersion is 1 after the first flush; rows[0][1] is the file id used in the
			// download URL.
			Assert.Equal(1, Assert.Single(rows)[0].intValue.value);
			string download = Path.Combine(root, "download.gz");
			using (WebClient client = new WebClient())
				client.DownloadFile(files.BaseUrl + "SakeFileServer/download.aspx?fileid=" + rows[0][1].intValue.value + "&gameid=" + GameID + "&pid=7", download);
			// The downloaded file is decompressed and must match the local Remote.settings.xml as
			// text.
			Compression.Decompress(download, download + ".xml", false);
			Assert.Equal(File.ReadAllText(Path.Combine(root, "pc1", "Remote.settings.xml")), File.ReadAllText(download + ".xml"));

			// pc2 is a new, empty folder, so the 35 read back has to come from the remote record
			// and its file.
			RemoteStorageHandler second = Handler("pc2", new Ticket("ticket-a"));
			Assert.Equal(35, second.Read("Chat.Sounds.Volume", typeof(int), SettingSecurity.None));
		}

		[Fact]
		public void ASecondFlushUpdatesTheSameRecord()
		{
			RemoteStorageHandler handler = Handler("pc1", new Ticket("ticket-a"));
			handler.Write("Chat.Sounds.Volume", typeof(int), 35, SettingSecurity.None);
			handler.Flush();
			handler.Write("Chat.Sounds.Volume", typeof(int), 60, SettingSecurity.None);
			handler.Flush();

			// One settings record, so that a new handler takes its file.
			Assert.Equal(60, Handler("pc2", new Ticket("ticket-a")).Read("Chat.Sounds.Volume", typeof(int), SettingSecurity.None));
		}

		[Fact]
		public void AFeatureIsOnlyThereOnceGranted()
		{
			using (BelbeTiaSubscriptionServices service = new BelbeTiaSubscriptionServices())
			{
				// Grant adds the feature only for user 1001, so user 1002 still has none and
				// GetFeatures for 1001 returns exactly the one with id 5.
				Assert.False(service.UserHasFeature(1001, 5));
				subscriptions.Grant(1001, 5);
				Assert.True(service.UserHasFeature(1001, 5));
				Assert.False(service.UserHasFeature(1002, 5));
				Assert.Equal(5, Assert.Single(service.GetFeatures(1001)).FeatureID);
			}
		}
	}
}
