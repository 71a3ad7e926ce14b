/*
 * Contract for collections whose change events can be switched off and on.
 */
namespace BelbeTia.Core.Collections
{
    public interface IWatchableCollection
    {
        bool EventsEnabled
        {
            get;
        }

        void EnableEvents(bool enable);

        event WatchChangedEventHandler WatchChanged;
    }
}
