/*
 * Runs Downloader, Download, Upload and Hasher against a local FileHost that serves a temp folder.
 * The constructor writes four text files for the host to serve. Hold and Release let a test stall
 * the first request, so later queue entries pile up behind it. host.Requests lists each request
 * line in arrival order, and the tests compare it to show fetch order and which downloads were
 * never requested.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BelbeTia.Core;
using BelbeTia.Core.Net;
using StandInServer;
using Xunit;

namespace BelbeTia.Tests
{
	/// <summary>Downloads, uploads and hash checks against the stand-in file host.</summary>
	public class NetTests : IDisposable
	{
		/// <summary>
		/// Each instance gets its own served and local folders, so files written by one test never
		/// reach another.
		/// </summary>
		readonly string served = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "net-served-" + Guid.NewGuid())).FullName;
		readonly string local = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "net-local-" + Guid.NewGuid())).FullName;
		readonly FileHost host;

		public NetTests()
		{
			foreach (string name in new[] { "first", "a", "b", "c" })
				File.WriteAllText(Path.Combine(served, name + ".txt"), "content of " + name);
			host = new FileHost(served);
			host.Start(0);
		}

		public void Dispose()
		{
			// Releases any request a test left held, then stops the host and removes both folders.
			host.Release();
			host.Stop();
			Directory.Delete(served, true);
			Directory.Delete(local, true);
		}

		/// <summary>
		/// The URL and the local path share the file name, so each download lands in local under
		/// the name it was served with.
		/// </summary>
		Download Make(string name, int priority) =>
			new Download(host.BaseUrl + name, Path.Combine(local, name), priority, priority);

		/// <summary>
		/// BitConverter yields upper-case hex pairs joined by dashes. The dashes are stripped here
		/// and callers lower-case the result where needed.
		/// </summary>
		static string Md5(byte[] data) =>
			BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "");

		/// <summary>
		/// Polls up to 20 seconds and fails the test instead of hanging when the condition never
		/// holds.
		/// </summary>
		static void WaitFor(Func<bool> done) =>
			Assert.True(SpinWait.SpinUntil(done, TimeSpan.FromSeconds(20)));

		[Fact]
		public void DownloaderFetchesByPriorityAndHasherChecksTheFiles()
		{
			// While the host holds the first download, three more are queued out of order.
			host.Hold();
			Download first = Make("first.txt", 9);
			Downloader.Default.Queue(first);
			// Waiting until the host has seen one request makes "first" the running download while
			// the next three are queued.
			WaitFor(() => host.Requests.Length == 1);
			// Queued with priorities 3, 1, 2 but fetched a, b, c: the lowest number runs first.
			Download c = Make("c.txt", 3), a = Make("a.txt", 1), b = Make("b.txt", 2);
			foreach (Download d in new[] { c, a, b })
				Downloader.Default.Queue(d);
			// A download that is only queued already reports IsBusy.
			Assert.True(a.IsBusy);
			host.Release();

			WaitFor(() => !new[] { first, a, b, c }.Any(d => d.IsBusy));
			Assert.All(new[] { first, a, b, c }, d => Assert.Equal(Transfer.TransferState.Complete, d.State));
			Assert.Equal(new[] { "GET /first.txt", "GET /a.txt", "GET /b.txt", "GET /c.txt" }, host.Requests);
			Assert.Equal("content of b", File.ReadAllText(b.File));

			// The expected hash is given in lower case and still matches.
			Assert.True(Hasher.MD5VerifyFileHash(b.File, Md5(Encoding.UTF8.GetBytes("content of b")).ToLowerInvariant()));
			Assert.False(Hasher.MD5VerifyFileHash(b.File, Md5(Encoding.UTF8.GetBytes("content of c"))));
			// A missing file yields false rather than an exception.
			Assert.False(Hasher.MD5VerifyFileHash(Path.Combine(local, "missing.txt"), Md5(new byte[0])));
		}

		[Fact]
		public void CancelTakesAQueuedDownloadOutAndStopsARunningOne()
		{
			host.Hold();
			Download running = Make("first.txt", 1), queued = Make("a.txt", 1);
			Downloader.Default.Queue(running);
			Downloader.Default.Queue(queued);
			WaitFor(() => host.Requests.Length == 1);

			// Cancels one download still in the queue and the one the host is holding.
			Downloader.Default.Cancel(queued);
			Downloader.Default.Cancel(running);
			// Both report Cancelled at once, before the held request is released.
			Assert.Equal(Transfer.TransferState.Cancelled, queued.State);
			Assert.Equal(Transfer.TransferState.Cancelled, running.State);
			host.Release();

			// The next download runs, and the cancelled one was never asked for.
			Download next = Make("b.txt", 1);
			Downloader.Default.Queue(next);
			WaitFor(() => !next.IsBusy);
			Assert.Equal(Transfer.TransferState.Complete, next.State);
			// a.txt never reached the host, and "running" stays Cancelled even after its held
			// response was let go.
			Assert.Equal(new[] { "GET /first.txt", "GET /b.txt" }, host.Requests);
			Assert.Equal(Transfer.TransferState.Cancelled, running.State);
		}

		[Fact]
		public void AMissingFileEndsInErrorWithTheReason()
		{
			using (Download d = new Download(host.BaseUrl + "nothing.txt", Path.Combine(local, "nothing.txt")))
			{
				// Transmit runs on this thread, so the outcome can be checked as soon as it
				// returns.
				d.Transmit();
				Assert.Equal(Transfer.TransferState.Error, d.State);
				// Error holds the WebException, and its response carries the host's 404 status.
				Assert.Equal(System.Net.HttpStatusCode.NotFound, ((System.Net.HttpWebResponse)((System.Net.WebException)d.Error).Response).StatusCode);
				Assert.False(d.IsBusy);
				// A failed download leaves no local file behind.
				Assert.False(File.Exists(d.File));
			}
		}

		[Fact]
		public void UploadPostsTheFileAndKeepsTheAnswerHeaders()
		{
			byte[] content = Encoding.UTF8.GetBytes("settings to keep");
			string file = Path.Combine(local, "up.bin");
			File.WriteAllBytes(file, content);

			using (Upload upload = new Upload(host.BaseUrl + "uploads/up.bin", file))
			{
				upload.Transmit();
				Assert.Equal(Transfer.TransferState.Complete, upload.State);
				// The host answers an upload with a File-MD5 header of lower-case hex, which
				// ResponseHeaders keeps.
				Assert.Equal(Md5(content).ToLowerInvariant(), upload.ResponseHeaders["File-MD5"]);
			}
			// The host stores the upload under served at the URL's path, uploads/up.bin.
			Assert.Equal(content, File.ReadAllBytes(Path.Combine(served, "uploads", "up.bin")));
		}
	}
}
