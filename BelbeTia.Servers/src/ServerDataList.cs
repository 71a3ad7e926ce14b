using System.Collections.ObjectModel;

namespace BelbeTia.Servers
{
    /// <summary>
    /// A list of servers that reports its changes, so it can be bound to a view.
    /// </summary>
    public class ServerDataList : ObservableCollection<ServerData>
    {
    }
}
