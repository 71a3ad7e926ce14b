using System;

namespace BelbeTia.Services
{
    /// <summary>
    /// When a service file is wanted, as the server numbers it (FileInfo.DownloadTimeInt):
    /// urgently before joining, before joining, or after joining.
    /// </summary>
    [Serializable()]
    public enum DownloadTime
    {
        PreJoinUrgent,
        PreJoin,
        PostJoin
    }
}
