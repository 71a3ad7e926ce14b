using System;
using System.Net;

namespace BelbeTia.Core.Net
{
	/// <summary>
	/// Fetches a URL into a local file. Downloads sort by priority, most urgent (lowest number)
	/// first, and two downloads of the same URL to the same file are equal.
	/// </summary>
	public class Download : Transfer, IComparable
	{
		private readonly int priority;
		private readonly object data;

		public Download(string url, string file)
			: this(url, file, 0, null)
		{
		}

		/// <param name="priority">Lower numbers are fetched first.</param>
		/// <param name="data">Anything the caller wants back with the download.</param>
		public Download(string url, string file, int priority, object data)
			: base(url, file)
		{
			this.priority = priority;
			this.data = data;
		}

		public int Priority
		{
			get { return priority; }
		}

		public object Data
		{
			get { return data; }
		}

		protected override void Run(WebClient client)
		{
			client.DownloadFile(Url, File);
		}

		public int CompareTo(object obj)
		{
			return priority.CompareTo(((Download)obj).priority);
		}

		public override bool Equals(object obj)
		{
			Download other = obj as Download;
			return other != null && other.Url == Url && other.File == File;
		}

		public override int GetHashCode()
		{
			return (Url ?? string.Empty).GetHashCode() ^ (File ?? string.Empty).GetHashCode();
		}
	}
}
