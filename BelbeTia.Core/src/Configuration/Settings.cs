using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace BelbeTia.Core.Configuration
{
	/// <summary>
	/// Reads and writes settings by key for a context. Each context keeps its values in the file
	/// Information.DataRoot\context.Path\fileName; a value that was never stored reads as its
	/// Setting's default. Stores are opened on first use, shared by every Settings on the same file,
	/// and written by Write.
	/// </summary>
	public class Settings
	{
		private static Settings appSettings = new Settings(Information.SettingFileName);

		// Open stores by URI.
		private static Hashtable stores = new Hashtable();

		private string fileName;

		/// <summary>
		/// Raised after a value was set or added, on the thread that changed it.
		/// </summary>
		public event EventHandler<SettingChangedEventArgs> SettingChanged;

		public Settings(string fileName)
		{
			this.fileName = fileName;
		}

		/// <summary>
		/// The application's settings, kept in Information.SettingFileName.
		/// </summary>
		public static Settings AppSettings
		{
			get { return appSettings; }
		}

		/// <summary>
		/// The value of the setting registered under key, for the context. Throws ArgumentException
		/// when no Setting was made with that key.
		/// </summary>
		public object this[string key, ISettingContext context]
		{
			get
			{
				Setting s = find(key);
				StorageHandler h = storage(context);
				lock (h)
				{
					if (h.ContainsKey(key))
						return h.Read(key, s.Type, s.Security);
				}

				return s.Value;
			}
			set
			{
				Setting s = find(key);
				StorageHandler h = storage(context);
				lock (h)
				{
					h.Write(key, s.Type, value, s.Security);
				}

				OnSettingChanged(new SettingChangedEventArgs(s, context, value));
			}
		}

		/// <summary>
		/// Adds the setting's value to the value stored for the context (or stores it, when none is),
		/// so counts and durations accumulate.
		/// </summary>
		public void Add(Setting s, ISettingContext context)
		{
			object total = s.Value;
			StorageHandler h = storage(context);
			lock (h)
			{
				if (h.ContainsKey(s.Key))
					total = add(h.Read(s.Key, s.Type, s.Security), s.Value);

				h.Write(s.Key, s.Type, total, s.Security);
			}

			OnSettingChanged(new SettingChangedEventArgs(s, context, total));
		}

		/// <summary>
		/// Flushes every open store.
		/// </summary>
		public static void Write()
		{
			ArrayList open;
			lock (stores.SyncRoot)
			{
				open = new ArrayList(stores.Values);
			}

			foreach (StorageHandler h in open)
			{
				lock (h)
				{
					h.Flush();
				}
			}
		}

		protected virtual void OnSettingChanged(SettingChangedEventArgs e)
		{
			EventHandler<SettingChangedEventArgs> handler = SettingChanged;
			if (handler != null)
				handler(this, e);
		}

		private static Setting find(string key)
		{
			Setting s = Setting.Find(key);
			if (s == null)
				throw new ArgumentException("Unknown setting: " + key, "key");

			return s;
		}

		private StorageHandler storage(ISettingContext context)
		{
			string file = Path.Combine(Path.Combine(Information.DataRoot, context.Path), this.fileName);
			// A file:/// URI, which both Mono and .NET accept in WebRequest.Create.
			string uri = new Uri(file).AbsoluteUri;

			lock (stores.SyncRoot)
			{
				StorageHandler h = (StorageHandler)stores[uri];
				if (h == null)
				{
					h = new XmlFileStorageHandler(uri);
					stores[uri] = h;
				}

				return h;
			}
		}

		private static object add(object a, object b)
		{
			if (a is int)
				return (int)a + (int)b;
			if (a is long)
				return (long)a + (long)b;
			if (a is double)
				return (double)a + (double)b;
			if (a is TimeSpan)
				return (TimeSpan)a + (TimeSpan)b;

			throw new ArgumentException("Values of type " + a.GetType().Name + " cannot be added");
		}

		/// <summary>
		/// Delivers SettingChanged to listeners that it holds only weakly, so an options object can
		/// listen to AppSettings without being kept alive by it. Listeners get the event through
		/// IWeakEventListener.ReceiveWeakEvent with this type as the manager type. The listeners are
		/// kept in a list of its own rather than in WeakEventManager's tables, which Mono does not
		/// implement.
		/// </summary>
		public sealed class SettingChangedEventManager
		{
			private static List<Settings> sources = new List<Settings>();
			private static List<KeyValuePair<Settings, WeakReference>> listeners = new List<KeyValuePair<Settings, WeakReference>>();

			private SettingChangedEventManager()
			{
			}

			public static void AddListener(Settings source, IWeakEventListener listener)
			{
				lock (listeners)
				{
					if (!sources.Contains(source))
					{
						source.SettingChanged += deliver;
						sources.Add(source);
					}

					listeners.Add(new KeyValuePair<Settings, WeakReference>(source, new WeakReference(listener)));
				}
			}

			private static void deliver(object sender, SettingChangedEventArgs e)
			{
				List<IWeakEventListener> alive = new List<IWeakEventListener>();
				lock (listeners)
				{
					// Listeners that were collected are dropped here.
					listeners.RemoveAll(l => !l.Value.IsAlive);
					foreach (KeyValuePair<Settings, WeakReference> l in listeners)
					{
						IWeakEventListener target = l.Value.Target as IWeakEventListener;
						if (l.Key == sender && target != null)
							alive.Add(target);
					}
				}

				foreach (IWeakEventListener l in alive)
					l.ReceiveWeakEvent(typeof(SettingChangedEventManager), sender, e);
			}
		}
	}
}
