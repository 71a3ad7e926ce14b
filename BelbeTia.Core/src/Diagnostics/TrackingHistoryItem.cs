/*
 * A serializable record pairing a time with an argument string, used as the entry type for
 * TrackingHistory. Both values are set by the constructor and can be changed afterwards through
 * their properties.
 */
using System;

namespace BelbeTia.Core.Diagnostics
{
    /// <summary>
    /// Lets instances pass through the runtime's serialization formatters, both fields included.
    /// </summary>
    [Serializable]
    public class TrackingHistoryItem
    {
        private string arguments;
        private DateTime when;

        public TrackingHistoryItem(DateTime when, string arguments)
        {
            this.when = when;
            this.arguments = arguments;
        }

        public DateTime When
        {
            get
            {
                return when;
            }
            set
            {
                when = value;
            }
        }

        public string Arguments
        {
            get
            {
                return arguments;
            }
            set
            {
                arguments = value;
            }
        }
    }
}
