using System;
using System.Collections;

namespace BelbeTia.Core.Configuration
{
	/// <summary>
	/// Defines a setting: its full dotted key and its default value, whose type is the type the
	/// value is stored as. Every new Setting is registered under its key, replacing any earlier one,
	/// so that Settings can find it from the key alone.
	/// </summary>
	public class Setting
	{
		private static Hashtable registry = new Hashtable();

		private string key;
		private object value;
		private SettingSecurity security;

		public Setting(string key, object value)
			: this(key, value, SettingSecurity.None)
		{
		}

		public Setting(string key, object value, SettingSecurity security)
		{
			this.key = key;
			this.value = value;
			this.security = security;

			lock (registry.SyncRoot)
			{
				registry[key] = this;
			}
		}

		public string Key
		{
			get { return this.key; }
		}

		/// <summary>
		/// The default value, returned while nothing is stored; for Settings.Add, the amount added.
		/// </summary>
		public object Value
		{
			get { return this.value; }
		}

		/// <summary>
		/// The type the value is stored as: the type of the default value.
		/// </summary>
		public Type Type
		{
			get { return this.value.GetType(); }
		}

		public SettingSecurity Security
		{
			get { return this.security; }
		}

		/// <summary>
		/// Returns the setting last made with this key, or null.
		/// </summary>
		public static Setting Find(string key)
		{
			lock (registry.SyncRoot)
			{
				return (Setting)registry[key];
			}
		}
	}
}
