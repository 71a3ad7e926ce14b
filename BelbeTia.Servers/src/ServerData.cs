using System.ComponentModel;
using BelbeTia.VEngineNet;

namespace BelbeTia.Servers
{
    /// <summary>
    /// One game server, known by its address, with what the last query of it found.
    /// </summary>
    public class ServerData : INotifyPropertyChanged
    {
        /// <summary>
        /// Event that is called when a query of the server has ended and its data changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The address that identifies the server, as "ip:port".
        /// </summary>
        private string joinIPAndPort;
        /// <summary>
        /// Whether the server is being redialed.
        /// </summary>
        private bool serverRedial;
        /// <summary>
        /// The server's index in the engine's list, -1 until a query has found it.
        /// </summary>
        private int index = -1;
        /// <summary>
        /// The round trip of the last query in milliseconds, or a PingValues value.
        /// </summary>
        private int ping = (int)PingValues.NotPinged;
        /// <summary>
        /// The engine's state of the server after the last query.
        /// </summary>
        private VEServerState state;

        /// <summary>
        /// Instantiates a new instance of the ServerData.
        /// </summary>
        /// <param name="joinIPAndPort">The server's address, as "ip:port".</param>
        public ServerData(string joinIPAndPort)
        {
            this.joinIPAndPort = joinIPAndPort;
        }

        /// <summary>
        /// Gets the address that identifies the server, as "ip:port".
        /// </summary>
        public string JoinIPAndPort
        {
            get
            {
                return joinIPAndPort;
            }
        }
        /// <summary>
        /// Gets or sets whether the server is being redialed.
        /// </summary>
        public bool ServerRedial
        {
            get
            {
                return serverRedial;
            }
            set
            {
                serverRedial = value;
            }
        }
        /// <summary>
        /// Gets the server's index in the engine's list, -1 until a query has found it.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            internal set
            {
                index = value;
            }
        }
        /// <summary>
        /// Gets the round trip of the last query in milliseconds, or PingValues.NotResponding
        /// when the server did not answer and PingValues.NotPinged before any query.
        /// </summary>
        public int Ping
        {
            get
            {
                return ping;
            }
        }
        /// <summary>
        /// Gets the engine's state of the server after the last query.
        /// </summary>
        public VEServerState State
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// Takes the result of a query and reports it as one change of all properties.
        /// </summary>
        /// <param name="ping">The round trip in milliseconds, or a PingValues value.</param>
        /// <param name="state">The engine's state of the server.</param>
        internal void Update(int ping, VEServerState state)
        {
            this.ping = ping;
            this.state = state;
            OnPropertyChanged(new PropertyChangedEventArgs(string.Empty));
        }
        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
