using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Core.Configuration
{
	public delegate void RemoteSettingChangedEventHandler(object sender, RemoteSettingChangedEventArgs e);

	/// <summary>A remote setting whose value changed; Value is null when the key was removed.</summary>
	public class RemoteSettingChangedEventArgs : EventArgs
	{
		private readonly string key;
		private readonly object value;

		public RemoteSettingChangedEventArgs(string key, object value)
		{
			this.key = key;
			this.value = value;
		}

		public string Key
		{
			get { return key; }
		}

		public object Value
		{
			get { return value; }
		}
	}

	/// <summary>
	/// Centrally configured values. They come from a key/value document ("key=value" lines, '#'
	/// starts a comment) at the URL of the application setting "RemoteSettings.Url", fetched in the
	/// background when Default is first used and again every "RemoteSettings.RefreshSeconds"
	/// seconds (600 when unset). Until a document has arrived, and with no URL at all, every call
	/// answers its default. RemoteSettingChanged is raised for each key whose value changed, on the
	/// synchronization context that first used Default, if it had one.
	/// </summary>
	public class RemoteSettings
	{
		private static readonly RemoteSettings defaultInstance = new RemoteSettings(
			ConfigurationManager.AppSettings["RemoteSettings.Url"],
			ConfigurationManager.AppSettings["RemoteSettings.RefreshSeconds"]);

		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly string url;
		private readonly SynchronizationContext context;
		private readonly Timer timer;

		public event RemoteSettingChangedEventHandler RemoteSettingChanged;

		private RemoteSettings(string url, string refreshSeconds)
		{
			this.url = url;
			context = SynchronizationContext.Current;
			if (!Util.IsEmpty(url))
			{
				int seconds;
				if (!int.TryParse(refreshSeconds, out seconds) || seconds <= 0)
					seconds = 600;
				timer = new Timer(delegate { refresh(); }, null, 0, seconds * 1000);
			}
		}

		public static RemoteSettings Default
		{
			get { return defaultInstance; }
		}

		public string GetString(string key, string defaultValue)
		{
			lock (values)
			{
				string value;
				return values.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public bool GetBool(string key, bool defaultValue)
		{
			string value = GetString(key, null);
			bool result;
			if (value == "1")
				return true;
			if (value == "0")
				return false;
			return bool.TryParse(value, out result) ? result : defaultValue;
		}

		private void refresh()
		{
			string document;
			try
			{
				using (WebClient client = new WebClient())
				{
					document = client.DownloadString(url);
				}
			}
			catch (WebException ex)
			{
				Log.Warning("Remote settings could not be fetched from " + url, ex);
				return;
			}

			Dictionary<string, string> fetched = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string raw in document.Split('\n'))
			{
				string line = raw.Trim();
				int eq = line.IndexOf('=');
				if (line.StartsWith("#") || eq <= 0)
					continue;
				fetched[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}

			List<RemoteSettingChangedEventArgs> changes = new List<RemoteSettingChangedEventArgs>();
			lock (values)
			{
				foreach (KeyValuePair<string, string> pair in fetched)
				{
					string old;
					if (!values.TryGetValue(pair.Key, out old) || old != pair.Value)
						changes.Add(new RemoteSettingChangedEventArgs(pair.Key, pair.Value));
				}
				foreach (string key in values.Keys)
				{
					if (!fetched.ContainsKey(key))
						changes.Add(new RemoteSettingChangedEventArgs(key, null));
				}
				values.Clear();
				foreach (KeyValuePair<string, string> pair in fetched)
					values.Add(pair.Key, pair.Value);
			}

			foreach (RemoteSettingChangedEventArgs change in changes)
			{
				if (context != null)
					context.Post(delegate(object state) { raise((RemoteSettingChangedEventArgs)state); }, change);
				else
					raise(change);
			}
		}

		private void raise(RemoteSettingChangedEventArgs e)
		{
			RemoteSettingChangedEventHandler handler = RemoteSettingChanged;
			if (handler != null)
				handler(this, e);
		}
	}
}
