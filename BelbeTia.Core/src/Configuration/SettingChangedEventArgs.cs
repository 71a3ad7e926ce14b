/*
 * Bundles a setting, a setting context and an object value as event data, assigned once in the
 * constructor and read-only afterwards.
 */
namespace BelbeTia.Core.Configuration
{
    using System;

    public class SettingChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Arguments are stored as given, without null checks.
        /// </summary>
        public SettingChangedEventArgs(Setting s, ISettingContext c, object o)
        {
            Setting = s;
            Context = c;
            Value = o;
        }

        public Setting Setting { get; }

        public ISettingContext Context { get; }

        public object Value { get; }
    }
}
