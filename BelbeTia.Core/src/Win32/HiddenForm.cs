using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows.Forms;

namespace BelbeTia.Core.Win32
{
	/// <summary>
	/// An invisible window, known by its window name, through which another instance of the program
	/// hands over text such as its command line.
	/// </summary>
	/// <remarks>
	/// A named pipe of the same name carries what window messages carry on Windows: the window listens
	/// on it, and <see cref="Send"/> reaches the window of that name, in this process or another one.
	/// Only one window listens under a name; a later window of the same name does not listen.
	/// <see cref="DataReceived"/> is raised on the window's listening thread, and <see cref="Send"/>
	/// returns once the handlers have run.
	/// </remarks>
	public class HiddenForm : Form
	{
		// How long Send looks for a window of its name, in milliseconds.
		private const int SendTimeout = 1000;

		private string windowName;
		private NamedPipeServerStream pipe;
		private volatile bool closed;

		public event DataReceivedEventHandler DataReceived;

		public HiddenForm(string windowName)
		{
			this.windowName = windowName;
			Text = windowName;
			ShowInTaskbar = false;

			try
			{
				pipe = new NamedPipeServerStream(windowName, PipeDirection.InOut, 1);
			}
			catch (IOException)
			{
				// A window of this name is already listening.
				return;
			}

			Thread listener = new Thread(Listen);
			listener.IsBackground = true;
			listener.Name = windowName;
			listener.Start(pipe);
		}

		/// <summary>
		/// Sends text to the window of this name. Nothing is sent when no such window exists.
		/// </summary>
		public void Send(string data)
		{
			using (NamedPipeClientStream client = new NamedPipeClientStream(".", windowName, PipeDirection.InOut))
			{
				try
				{
					client.Connect(SendTimeout);
				}
				catch (TimeoutException)
				{
					return;
				}
				BinaryWriter writer = new BinaryWriter(client);
				writer.Write(data ?? string.Empty);
				writer.Flush();
				// Wait until the window has handled the text.
				client.ReadByte();
			}
		}

		private void Listen(object state)
		{
			NamedPipeServerStream server = (NamedPipeServerStream)state;
			try
			{
				while (!closed)
				{
					server.WaitForConnection();
					if (closed)
					{
						// Woken by Dispose: the window was closed.
						break;
					}
					try
					{
						string data = new BinaryReader(server).ReadString();
						if (DataReceived != null)
						{
							DataReceived(this, new DataReceivedEventArgs(data));
						}
						server.WriteByte(1);
						server.Flush();
					}
					catch (IOException)
					{
						// The sender went away before the text was handed over.
					}
					server.Disconnect();
				}
			}
			catch (IOException)
			{
				// The pipe broke.
			}
			finally
			{
				server.Dispose();
			}
		}

		/// <summary>
		/// Marks the window closed and wakes its listener with a connection of its own; the
		/// listener closes the pipe (disposing it under a waiting listener ends the process
		/// under Mono).
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && pipe != null)
			{
				closed = true;
				pipe = null;
				using (NamedPipeClientStream wake = new NamedPipeClientStream(".", windowName, PipeDirection.InOut))
				{
					try
					{
						wake.Connect(SendTimeout);
					}
					catch (TimeoutException)
					{
						// The listener is busy; it sees the window closed when it is done.
					}
				}
			}
			base.Dispose(disposing);
		}
	}
}
