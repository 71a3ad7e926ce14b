/*
 * Builds XML tracking reports for page views, clicks and links, queues them, and posts each one
 * over HTTP to a configured server on a pool thread. Every public Track call first checks CanSend,
 * which needs the remote switch, the local Enabled flag, a live network and non-empty server,
 * version and report suite. A report carries a visitor ID, the page, optional link data, the
 * caller's metrics and any values staged through Stage. Those values are mapped to XML element
 * names by Configure or by the remote prop map. startProcessing hands the whole queue to transmit,
 * and when that send completes it runs again to pick up reports queued in the meantime; network
 * and remote-setting changes also call it.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.IO;
using BelbeTia.Core.Configuration;

namespace BelbeTia.Core.Diagnostics
{
	public sealed class Metrics
	{
		const int MaxQueueSize = 20;

		/// <summary>
		/// Maps a metric name to the element that carries the name (NameVar) and the element that
		/// carries the value (ValueVar); Prefix puts the name and an underscore in front of the
		/// value.
		/// </summary>
		private class MetricMap
		{
			public string Name;
			public string NameVar;
			public string ValueVar;
			public bool Prefix;
			
			public MetricMap(string name, string nameVar, string valueVar, bool prefix)
			{
				Name = name;
				NameVar = nameVar;
				ValueVar = valueVar;
				Prefix = prefix;
			}
		}

		/// <summary>
		/// Keyed by metric name, and a later Configure with the same name replaces the entry; a
		/// metric whose name has no entry here is left out of reports.
		/// </summary>
		static Dictionary<string, MetricMap> config = new Dictionary<string, MetricMap>();
		/// <summary>
		/// Zero means no user is set; in that case IsConnected derives the visitor ID from network
		/// hardware and the user name, and it does not reuse the cached connectivity.
		/// </summary>
		static int userID;
		static int visitorID;
		static string server;
		static string version;
		static string reportSuite;
		/// <summary>
		/// Null until IsConnected first probes; after that it is set by probes and by network
		/// availability events.
		/// </summary>
		static bool? connected = null;
		static ISynchronizeInvoke synchronizingObject = null;

		// data members
		private static Queue queue = new Queue();
		/// <summary>
		/// True while a send is in flight, so startProcessing starts at most one transmit at a
		/// time.
		/// </summary>
		private static bool processing = false;
		private static bool enabled = false;
		private static bool remoteEnabled = false;
		private delegate void SendMetricDelegate(Queue queue);

		#region Configuration functions

		private static void Configure(MetricMap map)
		{
			config[map.Name] = map;
		}

		public static void Configure(string name, string nameVar, string valueVar, bool prefix)
		{
			Configure(new MetricMap(name, nameVar, valueVar, prefix));
		}

		#endregion
		#region Logging functions

		/// <summary>
		/// A report is built as head, page, caller metrics, then staged values with the application
		/// version added, then footer. The staged values are consumed here, so each one goes out
		/// with a single report.
		/// </summary>
		public static void TrackPage(string page, params string[] metrics)
		{
			if (!CanSend)
			{
				return;
			}

			StringBuilder report = new StringBuilder();
			AddReportHead(report);
			AddReportPage(report, page);
			AddReportAggregates(report, metrics);
			Stage("ApplicationVersion", Version);
			AddReportAggregates(report, getStaged());
			AddReportFooter(report);

			// The same lock guards queue in startProcessing, which swaps it for a fresh one.
			lock (typeof(Metrics))
			{
				queue.Enqueue(report.ToString());
			}
			startProcessing();
		}

		public static void TrackAction(string page, string uri, params string[] metrics)
		{
			if (!CanSend)
			{
				return;
			}

			StringBuilder report = new StringBuilder();
			AddReportHead(report);
			AddReportPage(report, page);
			// Writes link type o, where TrackLink writes type e.
			AddReportClick(report, uri);
			AddReportAggregates(report, metrics);
			Stage("ApplicationVersion", Version);
			AddReportAggregates(report, getStaged());
			AddReportFooter(report);

			lock (typeof(Metrics))
			{
				queue.Enqueue(report.ToString());
			}
			startProcessing();
		}

		public static void TrackLink(string page, string url, params string[] metrics)
		{
			if (!CanSend)
			{
				return;
			}

			StringBuilder report = new StringBuilder();
			AddReportHead(report);
			AddReportPage(report, page);
			AddReportLink(report, url);
			AddReportAggregates(report, metrics);
			Stage("ApplicationVersion", Version);
			AddReportAggregates(report, getStaged());
			AddReportFooter(report);

			lock (typeof(Metrics))
			{
				queue.Enqueue(report.ToString());
			}
			startProcessing();
		}

		/// <summary>
		/// Passes no page or URI, so the report gets the default page name and link URL.
		/// </summary>
		public static void Track(params string[] metrics)
		{
			TrackAction(null, null, metrics);
		}

		public static void Track()
		{
			TrackAction(null, null, null);
		}

		static Dictionary<string, string> staged = null;
		/// <summary>
		/// Keeps the latest value for each name until the next report takes them all; nothing is
		/// staged while CanSend is false.
		/// </summary>
		public static void Stage(string name, string value)
		{
			if (!CanSend)
			{
				return;
			}

			if (staged == null)
			{
				staged = new Dictionary<string, string>();
			}
			staged[name] = value;
		}
		#endregion
		#region Properties

		private static bool CanSend
		{
			get
			{
				// The switches are checked first, so IsConnected, which may list the network
				// interfaces, runs only when both are on.
				return remoteEnabled && Enabled && IsConnected() &&
					!string.IsNullOrEmpty(server) &&
					!string.IsNullOrEmpty(version) &&
					!string.IsNullOrEmpty(reportSuite);
			}
		}

		public static bool Enabled 
		{ 
			get { return enabled; }
			set 
			{ 
				enabled = value;
				startProcessing();
			}
		}
		public static ISynchronizeInvoke SynchronizationObject
		{
			get { return synchronizingObject; }
			set { synchronizingObject = value; }
		}
		public static string Server 
		{ 
			get { return server; }
			set { server = value; } 
		}
		public static int UserID
		{
			get { return userID; }
			// With a user set, the visitor ID is the first number from a Random seeded by the user
			// ID, so a given user ID gives the same visitor ID each time. With zero, IsConnected
			// derives the ID from hardware instead.
			set 
			{
				userID = value;
				if (userID == 0)
				{
					IsConnected();
				}
				else
				{
					Random r = new Random(userID);
					visitorID = r.Next();
				}
			}
		}
		public static string Version 
		{ 
			get { return version; }
			set { version = value; } 
		}
		public static string ReportSuite
		{
			get { return reportSuite; }
			set { reportSuite = value; }
		}

		#endregion
		#region Private Functions

		private static bool IsConnected()
		{
			// The cached answer is used only once a user is set; while userID is 0, every call
			// probes again and recomputes the visitor ID.
			if (connected.HasValue &&
				userID != 0)
			{
				return connected.Value;
			}

			connected = false;
			NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
			foreach (NetworkInterface ni in interfaces)
			{
				if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				{
					if (userID == 0)
					{
						// Each non-loopback interface, up to the first one that is up, overwrites
						// visitorID, so the last one checked decides it.
						int macHashCode = Math.Abs(ni.GetPhysicalAddress().GetHashCode());
						int userNameHashCode = Math.Abs(Environment.UserName.GetHashCode());
						visitorID = macHashCode ^ userNameHashCode;
					}

					if (ni.OperationalStatus == OperationalStatus.Up)
					{
						connected = true;
						break;
					}
				}
			}

			return connected.Value;
		}

		/// <summary>
		/// Setting UserID to 0 runs the first probe and sets the visitor ID. Both events are then
		/// hooked and the remote settings are read once, so the switches hold values before any
		/// Track call.
		/// </summary>
		static Metrics()
		{
			UserID = 0;

			NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);

			RemoteSettings.Default.RemoteSettingChanged += new RemoteSettingChangedEventHandler(Default_RemoteSettingChanged);
			updateFromRemoteSettings();
		}

		static void updateFromRemoteSettings()
		{
			remoteEnabled = RemoteSettings.Default.GetBool("Metrics.Enabled", false);
			ReportSuite = RemoteSettings.Default.GetString("Metrics.ReportSuite", ReportSuite);
			Server = RemoteSettings.Default.GetString("Metrics.ReportUrl", Server);
			updatePropMap();
		}

		static void updatePropMap()
		{
			try
			{
				string propstr = RemoteSettings.Default.GetString("Metrics.PropMap", string.Empty);
				// Splits on both ; and =, so "a=x;b=y" gives [a, x, b, y] and the pairs (a, x) and
				// (b, y) become metrics with only a value element. A trailing odd item is ignored,
				// and an empty string gives one item and no pairs.
				string[] map = propstr.Split(new char[] { ';', '=' });
				for (int i = 1; i < map.Length; i+=2)
				{
					Configure(map[i - 1], null, map[i], false);
				}
			}
			catch (Exception ex)
			{
				Log.Warning("Error parsing prop map", ex);
			}
		}

		/// <summary>
		/// Keys are compared without case. Each handled setting re-reads its value and calls
		/// startProcessing, since the change may make CanSend true for reports already queued.
		/// </summary>
		static void Default_RemoteSettingChanged(object sender, RemoteSettingChangedEventArgs e)
		{
			// Enabled Setting
			if (string.Compare(e.Key, "Metrics.Enabled", true) == 0)
			{
				remoteEnabled = RemoteSettings.Default.GetBool("Metrics.Enabled", false);
				startProcessing();
			}

			// Report Suite Setting
			if (string.Compare(e.Key, "Metrics.ReportSuite", true) == 0)
			{
				ReportSuite = RemoteSettings.Default.GetString("Metrics.ReportSuite", ReportSuite);
				startProcessing();
			}

			// Report server
			if (string.Compare(e.Key, "Metrics.ReportUrl", true) == 0)
			{
				Server = RemoteSettings.Default.GetString("Metrics.ReportUrl", Server);
				startProcessing();
			}

			// Prop map
			if (string.Compare(e.Key, "Metrics.PropMap", true) == 0)
			{
				updatePropMap();
				startProcessing();
			}
		}

		static void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
		{
			// Overrides the probed result; with a user set, IsConnected returns this value until
			// the next event.
			connected = e.IsAvailable;

			startProcessing();
		}

		static void startProcessing()
		{
			// Callers and the completion of a send, on a pool thread, swap the queue one at a time.
			lock (typeof(Metrics))
			{
				if (!processing && queue.Count > 0 && CanSend)
				{
					processing = true;
					// Takes the whole queue for this send and gives callers a new one, so reports
					// added later never touch the batch being sent.
					Queue sendQueue  = queue;
					queue = new Queue();

					SendMetricDelegate del = new SendMetricDelegate(transmit);
					// BeginInvoke runs transmit on a thread-pool thread and calls sendCompleted
					// when it returns.
					del.BeginInvoke(sendQueue, sendCompleted, null);
				}
			}
		}

		/// <summary>
		/// Posts each queued report as a UTF-8 body in its own request, then reads and discards the
		/// response. The first exception is logged and ends the loop, so the remaining reports of
		/// that batch are not sent.
		/// </summary>
		private static void transmit(Queue queue)
		{
			try
			{
				while (queue.Count > 0)
				{
					string metrics = (string)queue.Dequeue();
					
					// send the report
                    byte[] data = Encoding.UTF8.GetBytes(metrics);

					HttpWebRequest request = (HttpWebRequest)WebRequest.Create(server);
					request.Method = "POST";
					request.ContentLength = data.Length;

					using (Stream dataStream = request.GetRequestStream())
					{
						dataStream.Write(data, 0, data.Length);
						dataStream.Flush();
						dataStream.Close();
					}

					using (WebResponse response = request.GetResponse())
					{
						using (StreamReader responseStream = new StreamReader(response.GetResponseStream()))
						{
							responseStream.ReadToEnd();
						}
					}
				}
			}
			catch (WebException we)
			{
				Log.Warning("Unable to track metrics", we);
			}
			catch (Exception ex)
			{
				Log.Warning("Unable to track metrics", ex);
			}

			processing = false;
		}

		/// <summary>
		/// When the synchronizing object needs it, this callback runs itself again on that object's
		/// thread. There EndInvoke is called, and startProcessing sends any reports queued during
		/// the send.
		/// </summary>
		private static void sendCompleted(IAsyncResult ar)
		{
			// Retrieve the delegate.
			SendMetricDelegate del = (SendMetricDelegate)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;

			// if requested, marshal the call back to the main'ish thread
			if (synchronizingObject != null && synchronizingObject.InvokeRequired)
			{
				synchronizingObject.Invoke(new AsyncCallback(sendCompleted), new object[] { ar });
			}
			else
			{
				// Call EndInvoke to to process any return values
				del.EndInvoke(ar);
				startProcessing();
			}
		}

		/// <summary>
		/// Flattens staged into name, value pairs, so {A: x} gives [A, x], and clears it so the
		/// next report starts empty; returns null when nothing was staged.
		/// </summary>
		static string[] getStaged()
		{
			if (staged == null)
			{
				return null;
			}

			string[] result = new string[staged.Keys.Count * 2];

			int i = 0;
			foreach (string name in staged.Keys)
			{
				result[i] = name;
				result[i + 1] = staged[name];
				i += 2;
			}

			staged = null;
			return result;
		}

		private static void AddReportHead(StringBuilder sb)
		{
			sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + Environment.NewLine);
			sb.Append("<request>" + Environment.NewLine);
			sb.Append("\t<scXmlVer>1.0</scXmlVer>" + Environment.NewLine);
			sb.Append(string.Format("\t<reportSuiteID>{0}</reportSuiteID>", reportSuite) + Environment.NewLine);
			sb.Append(string.Format("\t<visitorID>{0}</visitorID>", Util.XmlEscape(visitorID.ToString())) + Environment.NewLine);
			sb.Append("\t<cookiesEnabled>N</cookiesEnabled>" + Environment.NewLine);
		}

		/// <summary>
		/// metrics holds name, value pairs. For example, with a map of (size, null, prop2, prefix
		/// true), the pair [size, 10] writes &lt;prop2&gt;size_10&lt;/prop2&gt;. Unknown names,
		/// empty values and a trailing odd item are skipped.
		/// </summary>
		private static void AddReportAggregates(StringBuilder sb, string[] metrics)
		{
			if (metrics == null)
			{
				return;
			}

			string value = string.Empty;

			for (int i = 1; i < metrics.Length; i+=2)
			{
				if (config.ContainsKey(metrics[i - 1]))
				{
					MetricMap map = config[metrics[i - 1]];

					if (!string.IsNullOrEmpty(metrics[i]))
					{
						if (map.Prefix)
						{
							value = string.Format("{0}_{1}", map.Name, metrics[i]);
						}
						else
						{
							value = metrics[i];
						}

						value = Util.XmlEscape(value);

						if (!string.IsNullOrEmpty(map.NameVar))
						{
							sb.Append(string.Format("\t<{0}>{1}</{0}>", map.NameVar, map.Name, map.NameVar) + Environment.NewLine);
						}
						if (!string.IsNullOrEmpty(map.ValueVar))
						{
							sb.Append(string.Format("\t<{0}>{1}</{0}>", map.ValueVar, value, map.ValueVar) + Environment.NewLine);
						}
					}
				}
			}
		}

		private static void AddReportPage(StringBuilder sb, string page)
		{
			if (string.IsNullOrEmpty(page))
			{
				page = "Unknown";
			}

			sb.Append(string.Format("\t<pageName>{0}</pageName>", Util.XmlEscape(page)) + Environment.NewLine);
		}

		private static void AddReportClick(StringBuilder sb, string uri)
		{
			if (string.IsNullOrEmpty(uri))
			{
				uri = "comrade://Unknown";
			}

			sb.Append(string.Format("\t<linkURL>{0}</linkURL>", Util.XmlEscape(uri)) + Environment.NewLine);
			sb.Append("\t<linkType>o</linkType>" + Environment.NewLine);
		}

		private static void AddReportLink(StringBuilder sb, string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				url = "comrade://Unknown";
			}

			sb.Append(string.Format("\t<linkURL>{0}</linkURL>", Util.XmlEscape(url)) + Environment.NewLine);
			sb.Append("\t<linkType>e</linkType>" + Environment.NewLine);
		}

		private static void AddReportFooter(StringBuilder sb)
		{
			sb.Append("</request>" + Environment.NewLine);
		}

		#endregion
	}
}
