/*
 * Callback signature for WatchChanged: the collection that raised it, plus change details.
 */
namespace BelbeTia.Core.Collections
{
    public delegate void WatchChangedEventHandler(object sender, WatchChangedEventArgs e);
}
