using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Servers
{
    /// <summary>
    /// A ServerDataList that cyclically redials servers.
    /// </summary>
    public class RedialList : ServerDataList
    {
        /// <summary>
        /// A delegate used to signify a change within the list.
        /// </summary>
        /// <param name="sender">The object calling the event.</param>
        /// <param name="serverData">The server data that was changed.</param>
        public delegate void EventHandler(object sender, ServerData serverData);
        /// <summary>
        /// Event that is called when the server data changes.
        /// </summary>
        public event EventHandler ServerDataChanged;
        
        /// <summary>
        /// A set time to next redial all the servers in the list.
        /// </summary>
        private const int RedialTime = 10;
        /// <summary>
        /// A variable that controls the counter that counts down to redialing all servers.
        /// </summary>
        private int redialCounter;
        /// <summary>
        /// The next redial time.
        /// </summary>
        private DateTime nextRedialTime = DateTime.Now;
        /// <summary>
        /// The server changed list.
        /// </summary>
        private ServerDataList serverChangedList = new ServerDataList();
        /// <summary>
        /// A variable that ensures that a pause will work if pausing
        /// functionality is called multiple times.
        /// </summary>
        private int pause;
        /// <summary>
        /// Reference to the server manager.
        /// </summary>
        private ServerManager serverManager;
        
        /// <summary>
        /// Instantiates a new instance of the RedialList.
        /// </summary>
        /// <param name="serverManager">A server manager.</param>
        public RedialList(ServerManager serverManager)
        {
            this.serverManager = serverManager;
        }
        /// <summary>
        /// Inserts an ServerData instance into the RedialList instance.
        /// </summary>
        /// <param name="index">The index in which to insert the ServerData.</param>
        /// <param name="item">The ServerData to be inserted at the index.</param>
        protected override void InsertItem(int index, ServerData item)
        {
            // make sure the item isn't already in the queue
            if (this.Find(item.JoinIPAndPort) != null)
                return;

            // indicate that the server is being redialed
            item.ServerRedial = true;
            // Subscribed here and unsubscribed in RemoveItem and ClearItems, so a server removed
            // from the list stops raising ServerDataChanged.
            item.PropertyChanged += new PropertyChangedEventHandler(serverData_PropertyChanged);

            // trigger redialing of all servers at the next one-second tick
            nextRedialTime = DateTime.Now.AddSeconds(1);
            redialCounter = 0;

            // insert the item like usual
            base.InsertItem(index, item);
        }
        /// <summary>
        /// Removes a server from the RedialList by finding the server with that IPAndPort
        /// and removing it.
        /// </summary>
        /// <param name="ipAndPort">The ip and port to remove.</param>
        public void Remove(string ipAndPort)
        {
            // loop through the list to find the item
            foreach (ServerData s in this)
                if (s.JoinIPAndPort.Equals(ipAndPort))
                {
                    // when we find the item inside of the list, remove it
                    Remove(s);
                    // Returning at once keeps the foreach from continuing over a list that Remove
                    // has just changed.
                    return;
                }
        }
        /// <summary>
        /// Removes an item from the RedialList instance.
        /// </summary>
        /// <param name="index">The index in which to pull the ServerData.</param>
        protected override void RemoveItem(int index)
        {
            // validate that the index is valid
            if (index < 0 || index >= this.Count)
                return;

            // detach the server and cancel its query
            ServerData p = this.Items[index];
            // The base removal runs first so that Contains(p) is false if an event fires while the
            // server is being detached.
            base.RemoveItem(index);
            if (serverChangedList.Contains(p))
                serverChangedList.Remove(p);
            p.PropertyChanged -= new PropertyChangedEventHandler(serverData_PropertyChanged);
            // Cancelling by address stops any query still running for a server that is no longer
            // watched.
            this.serverManager.CancelQuery(p.JoinIPAndPort);
            p.ServerRedial = false;
        }
        /// <summary>
        /// Clears the items from the RedialList.
        /// </summary>
        protected override void ClearItems()
        {
            // detach all servers
            serverChangedList.Clear();
            // Handlers are detached before the base clear, because after it the items can no
            // longer be enumerated.
            foreach (ServerData s in this.Items)
            {
                s.PropertyChanged -= new PropertyChangedEventHandler(serverData_PropertyChanged);
                s.ServerRedial = false;
            }
            base.ClearItems();
        }

        /// <summary>
        /// Determines if a server exists in this collection.
        /// </summary>
        /// <param name="IPAndPort">The IP address and port that can identify this server on a query list.</param>
        /// <returns>The ServerData object if it exists, otherwise null.</returns>
        private ServerData Find(string IPAndPort)
        {
            // Compares addresses with ==, so two server objects with the same address count as one
            // and the second is not inserted.
            foreach (ServerData s in this.Items)
                if (s.JoinIPAndPort == IPAndPort)
                    return s;
            return null;
        }

        /// <summary>
        /// Gets or sets the redial counter.
        /// </summary>
        public int RedialCounter
        {
            get
            {
                return redialCounter;
            }

            set
            {
                if (redialCounter != value)
                {
                    redialCounter = value;
                    // Raised only on a real change, so binding to the counter does not fire on
                    // every tick when the value stays the same.
                    OnPropertyChanged(new PropertyChangedEventArgs("RedialCounter"));
                }
            }
        }
        /// <summary>
        /// Pauses redialing servers.
        /// </summary>
        public void PauseOn()
        {
            // Pausing is counted: each PauseOn needs a matching PauseOff before redialing starts
            // again.
            pause++;
            Log.Verbose("RedialQueryList PauseOn - pause is " + pause);
        }
        /// <summary>
        /// Unpauses redialing servers.
        /// </summary>
        public void PauseOff()
        {
            // The counter never goes below zero, so an extra PauseOff cannot cancel a later
            // PauseOn.
            if (pause > 0)
                pause--;
            Log.Verbose("RedialQueryList PauseOff - pause is " + pause);
        }
        /// <summary>
        /// Checks for a redial by seeing if the time completed
        /// and then redials all the servers.
        /// </summary>
        public void Think()
        {
            // don't run the think method if there are no items or we're pausing.
            if (this.Count == 0 || pause > 0)
                return;

            // Holding a pause while running makes a reentrant Think call during the redial return
            // at once.
            pause++;

            // if the redial time passed.
            if (nextRedialTime < DateTime.Now)
            {
                // Post-decrement compares the old value: from 10 it takes eleven one-second ticks
                // before the counter reaches 0 and redial runs.
                if (RedialCounter-- <= 0)
                {
                    // redial
                    redial();

                    // tick the counter again
                    RedialCounter = RedialTime;
                }
                // Ticks are spaced at least one second apart however often Think is called.
                nextRedialTime = DateTime.Now.AddSeconds(1);
            }
            pause--;
        }
        /// <summary>
        /// Redials all of the servers in the list.
        /// </summary>
        private void redial()
        {
            // Items are read by index with Count checked on each pass, so servers removed during a
            // query are not visited.
            for (int i = 0; i < this.Count; i++)
                serverManager.SingleServerQuery(Items[i], true);
        }
        /// <summary>
        /// Called when a property of a server in the list changes.
        /// </summary>
        /// <param name="sender">The server data that changed.</param>
        /// <param name="e">The event arguments.</param>
        private void serverData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // don't put it in if it's already present
            if (serverChangedList.Contains(sender as ServerData))
                return;
            // The pending list lets a change raised by a handler be queued and handled in this
            // loop instead of recursing.
            serverChangedList.Add(sender as ServerData);
            while (serverChangedList.Count > 0)
            {
                ServerData s = serverChangedList[0];
                // A server removed from the list between queuing and delivery is dropped without
                // raising the event.
                if (this.Contains(s) && ServerDataChanged != null)
                    ServerDataChanged(this, s);
                serverChangedList.Remove(s);
            }
        }
    }
}
