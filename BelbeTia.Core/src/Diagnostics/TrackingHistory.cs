/*
 * Queues tracking history items in a FixedQueue whose size is given at construction.
 */
using BelbeTia.Core.Collections;
using BelbeTia.Core.Configuration;

namespace BelbeTia.Core.Diagnostics
{
    public class TrackingHistory : FixedQueue
    {
        public TrackingHistory(int size)
            : base(size)
        {
        }

        public void Add(TrackingHistoryItem thi)
        {
            Enqueue(thi);
        }
    }
}
