using System;

namespace BelbeTia.Core.Configuration
{
    /// <summary>
    /// Event data for a setting change. Deriving from EventArgs lets it be used with
    /// EventHandler&lt;SettingChangedEventArgs&gt;.
    /// </summary>
    public class SettingChangedEventArgs : EventArgs
    {
        public SettingChangedEventArgs(Setting s, ISettingContext c, object o)
            : base()
        {
        }

        public Setting Setting
        {
            get
            {
                return null;
            }
        }

        public ISettingContext Context
        {
            get
            {
                return null;
            }
        }

        public object Value
        {
            get
            {
                return null;
            }
        }
    }
}
