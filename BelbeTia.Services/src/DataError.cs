using System;

namespace BelbeTia.Services
{
    /// <summary>
    /// What failed during a service data update: a call to the service-data server, or the
    /// download of a service file.
    /// </summary>
    public enum DataError
    {
        RemoteCall,
        FileDownload
    }
}
