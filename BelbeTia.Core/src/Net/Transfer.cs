using System;
using System.Net;

namespace BelbeTia.Core.Net
{
	/// <summary>
	/// One file moved over the network between a URL and a local file. Transmit runs the transfer
	/// on the calling thread; the Downloader runs downloads in the background. State and Error tell
	/// how it went.
	/// </summary>
	public abstract class Transfer : IDisposable
	{
		public enum TransferState
		{
			/// <summary>Not started.</summary>
			Pending,
			/// <summary>Waiting in the downloader's queue.</summary>
			Queued,
			/// <summary>Moving the file.</summary>
			Transferring,
			/// <summary>The whole file was moved.</summary>
			Complete,
			/// <summary>Cancelled before it ended; the file is not complete.</summary>
			Cancelled,
			/// <summary>It failed; Error holds the reason.</summary>
			Error
		}

		private readonly string url;
		private readonly string file;
		private volatile TransferState state = TransferState.Pending;
		private Exception error;
		private TransferClient client;

		protected Transfer(string url, string file)
		{
			this.url = url;
			this.file = file;
		}

		public string Url
		{
			get { return url; }
		}

		/// <summary>
		/// The local file: where a download is written, or what an upload sends.
		/// </summary>
		public string File
		{
			get { return file; }
		}

		public TransferState State
		{
			get { return state; }
		}

		/// <summary>
		/// Why the transfer failed, or null.
		/// </summary>
		public Exception Error
		{
			get { return error; }
		}

		/// <summary>
		/// True while the transfer is queued or running.
		/// </summary>
		public bool IsBusy
		{
			get
			{
				TransferState s = state;
				return s == TransferState.Queued || s == TransferState.Transferring;
			}
		}

		/// <summary>
		/// Runs the transfer on the calling thread and returns when it has ended. Failures are not
		/// thrown: they leave State at Error with the reason in Error. A transfer cancelled while
		/// queued does not run.
		/// </summary>
		public void Transmit()
		{
			TransferClient c;
			lock (this)
			{
				if (state == TransferState.Cancelled)
				{
					return;
				}
				state = TransferState.Transferring;
				error = null;
				client = c = new TransferClient();
			}

			Exception failure = null;
			try
			{
				Run(c);
			}
			catch (Exception ex)
			{
				failure = ex;
			}
			finally
			{
				c.Dispose();
			}

			lock (this)
			{
				client = null;
				if (state == TransferState.Transferring)
				{
					error = failure;
					state = failure == null ? TransferState.Complete : TransferState.Error;
				}
			}
		}

		/// <summary>
		/// Moves the file with the given client.
		/// </summary>
		protected abstract void Run(WebClient client);

		internal void SetQueued()
		{
			lock (this)
			{
				state = TransferState.Queued;
				error = null;
			}
		}

		/// <summary>
		/// Stops a queued or running transfer; one that has ended keeps its state.
		/// </summary>
		internal void Abort()
		{
			lock (this)
			{
				if (state == TransferState.Queued || state == TransferState.Transferring)
				{
					state = TransferState.Cancelled;
					if (client != null)
					{
						client.Abort();
					}
				}
			}
		}

		public void Dispose()
		{
			Abort();
		}

		/// <summary>
		/// A WebClient whose request can be aborted from another thread.
		/// </summary>
		private class TransferClient : WebClient
		{
			private WebRequest request;
			private bool aborted;

			protected override WebRequest GetWebRequest(Uri address)
			{
				lock (this)
				{
					if (aborted)
					{
						throw new WebException("The transfer was cancelled.", WebExceptionStatus.RequestCanceled);
					}
					request = base.GetWebRequest(address);
					return request;
				}
			}

			public void Abort()
			{
				lock (this)
				{
					aborted = true;
					if (request != null)
					{
						request.Abort();
					}
				}
			}
		}
	}
}
