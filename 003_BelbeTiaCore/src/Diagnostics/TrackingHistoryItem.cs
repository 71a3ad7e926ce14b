using System;

namespace BelbeTia.Core.Diagnostics
{
    /// <summary>
    /// Marked Serializable so items can go through binary serialization. Any field added here must
    /// be serializable as well.
    /// </summary>
    [Serializable]
    public class TrackingHistoryItem
    {
        private string arguments;

        public TrackingHistoryItem(DateTime when, string arguments)
            : base()
        {
            this.arguments = arguments;
        }

        public DateTime When
        {
            get
            {
                return DateTime.MinValue;
            }
            set
            {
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
