using System.Collections.Generic;
using System.Threading;

namespace BelbeTia.Core.Net
{
	/// <summary>
	/// Runs queued downloads one after another on a background thread, the most urgent first
	/// (downloads of equal priority in the order they were queued). Callers watch each download's
	/// IsBusy and State.
	/// </summary>
	public sealed class Downloader
	{
		private static readonly Downloader defaultDownloader = new Downloader();

		private readonly List<Download> queue = new List<Download>();
		private Thread worker;

		public static Downloader Default
		{
			get { return defaultDownloader; }
		}

		/// <summary>
		/// Adds a download to the queue; it is busy from now until it ends.
		/// </summary>
		public void Queue(Download download)
		{
			lock (queue)
			{
				download.SetQueued();
				int i = 0;
				while (i < queue.Count && queue[i].CompareTo(download) <= 0)
				{
					i++;
				}
				queue.Insert(i, download);

				if (worker == null)
				{
					worker = new Thread(work);
					worker.IsBackground = true;
					worker.Name = "Downloader";
					worker.Start();
				}
				Monitor.Pulse(queue);
			}
		}

		/// <summary>
		/// Takes a download out of the queue, or stops it if it is running.
		/// </summary>
		public void Cancel(Download download)
		{
			lock (queue)
			{
				queue.RemoveAll(d => ReferenceEquals(d, download));
			}
			download.Abort();
		}

		private void work()
		{
			while (true)
			{
				Download next;
				lock (queue)
				{
					while (queue.Count == 0)
					{
						Monitor.Wait(queue);
					}
					next = queue[0];
					queue.RemoveAt(0);
				}
				next.Transmit();
			}
		}
	}
}
