using System;
using System.IO;
using System.Threading;

namespace BelbeTia.Core.Diagnostics
{
	/// <summary>
	/// Leveled trace of the client, appended with a timestamp to <see cref="Information.TraceLogFile"/>.
	/// Callable from any thread.
	/// </summary>
	public static class Log
	{
		private static readonly object sync = new object();

		public static void Info(string text)
		{
			write("INFO", text);
		}

		public static void Warning(string text)
		{
			write("WARNING", text);
		}

		public static void Warning(string text, Exception ex)
		{
			write("WARNING", text + ": " + ex);
		}

		public static void Error(string text)
		{
			write("ERROR", text);
		}

		public static void Verbose(string text)
		{
			write("VERBOSE", text);
		}

		private static void write(string level, string text)
		{
			string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}{4}",
				DateTime.Now, level, Thread.CurrentThread.ManagedThreadId, text, Environment.NewLine);

			lock (sync)
			{
				try
				{
					string file = Information.TraceLogFile;
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					File.AppendAllText(file, line);
				}
				catch (IOException)
				{
					// The trace is best effort: a locked or unwritable file never fails the caller.
				}
				catch (UnauthorizedAccessException)
				{
				}
			}
		}
	}
}
