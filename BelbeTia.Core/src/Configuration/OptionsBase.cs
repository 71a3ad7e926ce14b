using System;
using System.ComponentModel;
using System.Resources;
using System.Windows;
using BelbeTia.Core.Diagnostics;
using BelbeTia.Core.Properties;

namespace BelbeTia.Core.Configuration
{
	public abstract class OptionsBase : ISettingContext, INotifyPropertyChanged, IWeakEventListener
	{
		public OptionsBase()
		{
			// Registering through the weak event manager lets the shared AppSettings raise events
			// without keeping this instance alive.
			Settings.SettingChangedEventManager.AddListener(Settings.AppSettings, this);
		}

		#region Weak Event Handler
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(Settings.SettingChangedEventManager))
			{
				settings_SettingChangedEvent(sender, (SettingChangedEventArgs)e);
				return true;
			}

			// Events from other managers are reported as not handled.
			return false;
		}
		#endregion

		protected object GetSetting(Setting s)
		{
			return Settings.AppSettings[s.Key, this];
		}

		protected void SetSetting(Setting s, object value)
		{
			// Failures while storing are swallowed, so the caller gets no signal that the value
			// was not kept.
			try
			{
				Settings.AppSettings[s.Key, this] = value;
			}
			catch
			{
			}
		}

		public abstract string Key { get; }
		public abstract string Path { get; }
		public abstract string ProfileID { get; }

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnNotifyPropertyChanged(string property)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		private void settings_SettingChangedEvent(object sender, SettingChangedEventArgs e)
		{
			// This event will get raised for any new registered option class,
			// so we need to make sure we received the correct ISettingContext
			// for our class instance.
			if (e.Context.Key != this.Key || e.Context.Path != this.Path)
			{
				return;
			}

			// Raise event only if it was for this instance of OptionsBase.
			if (!object.ReferenceEquals(e.Context, this))
			{
				return;
			}

			// Notify listeners about any option setting (use only the last part of the setting key).
			string settingName = e.Setting.Key;
			// A key such as "Chat.Sounds.Volume" reports "Volume". A key with no dot, or ending in
			// a dot, is reported whole.
			int pos = settingName.LastIndexOf(".");
			if (pos >= 0 && pos + 1 < settingName.Length)
			{
				settingName = settingName.Substring(pos + 1);
			}

			OnNotifyPropertyChanged(settingName);
		}

		#endregion
	}
}
