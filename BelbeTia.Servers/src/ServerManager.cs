using System;
using System.Collections.Generic;
using System.Net;
using BelbeTia.VEngineNet;

namespace BelbeTia.Servers
{
    /// <summary>
    /// Queries single servers through the server-list engine and hands each result to the
    /// ServerData that asked for it. The engine's list must already hold the servers (a batch
    /// update of its list sources loads them). The manager takes the engine's asynchronous
    /// callbacks, so PropertyChanged is raised on the thread they arrive on: the engine's thread,
    /// or the thread of the engine's SynchronizingObject when one is set.
    /// </summary>
    public class ServerManager : IVEngineAsyncCallbacks
    {
        /// <summary>
        /// How many more times a redialed server that does not answer is asked.
        /// </summary>
        private const int RedialRetries = 3;
        /// <summary>
        /// Milliseconds between the asks of a redialed server that does not answer.
        /// </summary>
        private const int RedialInterval = 1000;
        /// <summary>
        /// The extended value that briefly marks an address, so the engine shows its index.
        /// </summary>
        private const string FindKey = "ServerManager.Find";

        /// <summary>
        /// The engine that runs the queries.
        /// </summary>
        private VEngineInterop engine;
        /// <summary>
        /// The servers with a query running, by address.
        /// </summary>
        private Dictionary<string, ServerData> queries = new Dictionary<string, ServerData>();

        /// <summary>
        /// Instantiates a new instance of the ServerManager.
        /// </summary>
        /// <param name="engine">The engine whose list holds the servers to query.</param>
        public ServerManager(VEngineInterop engine)
        {
            this.engine = engine;
            engine.SetCallbackObject(null, this);
        }

        /// <summary>
        /// Starts a full query with ping of one server. When it ends, the server's Ping and State
        /// are filled in and its PropertyChanged is raised.
        /// </summary>
        /// <param name="server">The server to query.</param>
        /// <param name="redial">Whether to ask again a few times while the server does not answer.</param>
        /// <returns>False when the engine's list does not hold the server.</returns>
        public bool SingleServerQuery(ServerData server, bool redial)
        {
            int index = findIndex(server);
            if (index < 0)
                return false;
            // Registered before the start, so the engine's callback always finds the server.
            lock (queries)
            {
                server.Index = index;
                queries[server.JoinIPAndPort] = server;
            }
            engine.StartIndividualUpdate(index, QueryType.FullQueryAndPing, redial ? RedialRetries : 0, RedialInterval);
            return true;
        }
        /// <summary>
        /// Cancels the query of a server: the engine stops asking it, and a result that still
        /// arrives is not handed to the server.
        /// </summary>
        /// <param name="ipAndPort">The server's address, as "ip:port".</param>
        public void CancelQuery(string ipAndPort)
        {
            ServerData server;
            lock (queries)
            {
                if (!queries.TryGetValue(ipAndPort, out server))
                    return;
                queries.Remove(ipAndPort);
            }
            engine.CancelRedial(server.Index);
        }

        /// <summary>
        /// Finds the engine's index of a server: its address is marked with an extended value,
        /// which the engine then shows on that index. The last known index is tried first, then
        /// the servers on display.
        /// </summary>
        /// <param name="server">The server to find.</param>
        /// <returns>The index, or -1 when the engine's list does not hold the server.</returns>
        private int findIndex(ServerData server)
        {
            string address = server.JoinIPAndPort;
            int colon = address.LastIndexOf(':');
            // The engine takes the address in network byte order and the port in host order.
            uint ip = BitConverter.ToUInt32(IPAddress.Parse(address.Substring(0, colon)).GetAddressBytes(), 0);
            ushort port = ushort.Parse(address.Substring(colon + 1));
            engine.SetExtendedIntValue(ip, port, FindKey, 1);
            int index = -1;
            if (server.Index >= 0 && engine.GetExtendedIntValue(server.Index, FindKey, 0) == 1)
                index = server.Index;
            for (int i = 0; index < 0 && i < engine.GetDisplayCount(); i++)
            {
                int serverIndex = engine.GetServerIndexForDisplay(i);
                if (engine.GetExtendedIntValue(serverIndex, FindKey, 0) == 1)
                    index = serverIndex;
            }
            engine.RemoveExtendedValue(ip, port, FindKey);
            return index;
        }

        /// <summary>
        /// Called by the engine when a full query of a server has ended, answered or not.
        /// </summary>
        /// <param name="serverIndex">The engine's index of the server.</param>
        void IVEngineAsyncCallbacks.FullDataUpdated(int serverIndex)
        {
            ServerData server = null;
            lock (queries)
            {
                foreach (ServerData s in queries.Values)
                    if (s.Index == serverIndex)
                        server = s;
                if (server == null)
                    return;
                queries.Remove(server.JoinIPAndPort);
            }
            server.Update(engine.GetPing(serverIndex), (VEServerState)engine.GetState(serverIndex));
        }

        void IVEngineAsyncCallbacks.ItemCountUpdated(int newCount)
        {
        }

        void IVEngineAsyncCallbacks.VisibleItemUpdated(int firstUpdatedDisplayIndex, int lastUpdatedDisplayIndex)
        {
        }

        void IVEngineAsyncCallbacks.VisibleItemUpdated(int displayIndex)
        {
        }

        void IVEngineAsyncCallbacks.VisibleRangeUpdated(int firstItemVisible, int delta)
        {
        }

        void IVEngineAsyncCallbacks.SelectedItemUpdated(int selectedItemIndex)
        {
        }

        void IVEngineAsyncCallbacks.BatchUpdateProgress(BatchUpdateState currentStep, int curStepPercent)
        {
        }
    }
}
