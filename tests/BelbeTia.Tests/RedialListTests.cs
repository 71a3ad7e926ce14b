/*
 * Tests RedialList, which queues servers for querying through a ServerManager over VEngineInterop.
 * The Collection attribute runs these tests one at a time with others that set
 * Information.DataRoot. The constructor writes three server lines and points both DataRoot and the
 * engine's disk root at a fresh folder. It adds one list source, makes WindowThread the engine's
 * SynchronizingObject, and pumps until all three servers are listed. Run loops list.Think, then
 * runs the engine's queued callbacks, then sleeps 20 ms, until the time is up or the condition
 * holds.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BelbeTia.Core;
using BelbeTia.Servers;
using BelbeTia.VEngineNet;
using Xunit;

namespace BelbeTia.Tests
{
    // The engine stand-in (stubs/vengine) answers each server from its line in
    // <disk root>/game.servers: ip:port, ping (- = no answer), key=value...
    // Pausing traces through Log, which writes under the process-wide Information.DataRoot.
    [Collection("Information.DataRoot")]
    public class RedialListTests : IDisposable
    {
        /// <summary>
        /// Alpha answers with ping 40 and Bravo with 120. Dead's "-" means it never answers.
        /// </summary>
        const string Servers =
            "127.0.0.1:27001\t40\thostname=Alpha\n" +
            "127.0.0.2:27002\t120\thostname=Bravo\n" +
            "127.0.0.3:27003\t-\thostname=Dead\n";

        readonly string root = Path.Combine(Path.GetTempPath(), "redial-" + Guid.NewGuid().ToString("N"));
        readonly VEngineInterop engine = new VEngineInterop();
        readonly WindowThread window = new WindowThread();
        readonly ServerManager manager;
        readonly RedialList list;
        readonly List<string> changed = new List<string>();

        public RedialListTests()
        {
            Directory.CreateDirectory(root);
            // DataRoot is process-wide, which is why the class shares a test collection.
            Information.DataRoot = root;
            File.WriteAllText(Path.Combine(root, "game.servers"), Servers);
            engine.SetDiskRoot(root);
            engine.InitNewList(4);
            var source = new GM3ListSource();
            source.Init("game", ServerType.Internet, "client", "key", 1, null, false);
            engine.AddListSource(source);
            manager = new ServerManager(engine);
            list = new RedialList(manager);
            // From here on the engine's callbacks are queued in window and run only inside Run, on
            // the test thread.
            engine.SynchronizingObject = window;
            engine.StartBatchUpdate(BatchUpdateSteps.SourceUpdate, 0);
            // Up to five seconds for the source update to list all three servers.
            Run(5, () => engine.GetDisplayCount() == 3);
            // Subscribing only after the initial load means changed holds just what each test
            // causes.
            list.ServerDataChanged += (sender, server) => changed.Add(server.JoinIPAndPort);
        }

        public void Dispose()
        {
            engine.Dispose();
            Directory.Delete(root, true);
        }

        // Pumps the list and the engine's posted callbacks, as a window's timer and message loop would.
        void Run(double seconds, Func<bool> until = null)
        {
            var watch = Stopwatch.StartNew();
            // A null condition runs the full time; otherwise the loop stops at whichever comes
            // first, the condition or the time limit.
            while (watch.Elapsed.TotalSeconds < seconds && (until == null || !until()))
            {
                list.Think();
                window.Run();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void QueriesNewServersAtTheNextTickAndRelaysEachOnce()
        {
            var alpha = new ServerData("127.0.0.1:27001");
            var bravo = new ServerData("127.0.0.2:27002");
            var again = new ServerData("127.0.0.1:27001");
            list.Add(alpha);
            list.Add(bravo);
            list.Add(again);
            // The second object with Alpha's address is not added, so the list keeps the first
            // one.
            Assert.Equal(new[] { alpha, bravo }, list);
            Assert.True(alpha.ServerRedial);
            Assert.False(again.ServerRedial);

            // Waits for two changes, then pumps another half second to show no server is relayed
            // twice.
            Run(4, () => changed.Count == 2);
            Run(0.5);
            Assert.Equal(new[] { "127.0.0.1:27001", "127.0.0.2:27002" }, changed.OrderBy(s => s));
            Assert.Equal(40, alpha.Ping);
            Assert.Equal(120, bravo.Ping);
            // A successful query marks Alpha Pinged with both its basic and its full details.
            Assert.Equal(VEServerState.Pinged | VEServerState.HasTLD | VEServerState.HasFull, alpha.State);
            // The rejected duplicate object is never filled in.
            Assert.Equal((int)PingValues.NotPinged, again.Ping);
        }

        [Fact]
        public void PausedTwiceAndResumedOnceQueriesNothing()
        {
            var alpha = new ServerData("127.0.0.1:27001");
            list.Add(alpha);
            // Pausing is counted: two PauseOn calls need two PauseOff calls, so the list is still
            // paused after one.
            list.PauseOn();
            list.PauseOn();
            list.PauseOff();
            Run(2.5);
            Assert.Empty(changed);
            Assert.Equal(0, list.RedialCounter);
            Assert.Equal((int)PingValues.NotPinged, alpha.Ping);
            Assert.Equal(0, engine.GetState(0));
        }

        [Fact]
        public void RemovingAServerByAddressCancelsItsQuery()
        {
            var dead = new ServerData("127.0.0.3:27003");
            list.Add(new ServerData("127.0.0.1:27001"));
            list.Add(dead);
            // An address the engine never listed cannot be queried.
            Assert.False(manager.SingleServerQuery(new ServerData("127.0.0.9:27009"), true));

            // The server does not answer, so the engine keeps dialling it.
            Assert.True(manager.SingleServerQuery(dead, true));
            Run(0.3);
            // Dead never answers, so the engine still shows it as being queried.
            Assert.True(((VEServerState)engine.GetState(dead.Index)).HasFlag(VEServerState.Querying));
            // Removing by address drops the entry, clears its ServerRedial and stops the engine's
            // query.
            list.Remove("127.0.0.3:27003");
            Assert.Single(list);
            Assert.False(dead.ServerRedial);
            Assert.False(((VEServerState)engine.GetState(dead.Index)).HasFlag(VEServerState.Querying));

            // Once it would answer, nothing asks it any more.
            File.WriteAllText(Path.Combine(root, "game.servers"), Servers.Replace("27003\t-", "27003\t70"));
            Run(2);
            Assert.DoesNotContain("127.0.0.3:27003", changed);
            // The engine keeps NotResponding from the stopped query, and the object was never
            // updated.
            Assert.Equal((int)PingValues.NotResponding, engine.GetPing(dead.Index));
            Assert.Equal((int)PingValues.NotPinged, dead.Ping);
        }

        [Fact]
        public void KeyedCollectionsFindByKeyAndRefuseADuplicate()
        {
            // PlayerDataList is keyed by Index; a second entry with an existing key throws
            // ArgumentException.
            var players = new PlayerDataList { new PlayerData(0), new PlayerData(3) };
            Assert.Equal(3, players[3].Index);
            Assert.Throws<ArgumentException>(() => players.Add(new PlayerData(3)));

            var rules = new RuleDataHash { new RuleData("mapname", "dm1"), new RuleData("fraglimit", "20") };
            Assert.Equal("dm1", rules["mapname"].Value);
            Assert.Throws<ArgumentException>(() => rules.Add(new RuleData("mapname", "dm2")));

            // DictionaryHash is keyed by each entry's Key.
            var pairs = new DictionaryHash { new DictionaryEntry("hostname", "Alpha") };
            Assert.Equal("Alpha", pairs["hostname"].Value);
            Assert.Throws<ArgumentException>(() => pairs.Add(new DictionaryEntry("hostname", "Bravo")));
        }

        // Runs what the engine posts on the thread that pumps it, as a window does.
        sealed class WindowThread : ISynchronizeInvoke
        {
            readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
            readonly ThreadLocal<bool> pumping = new ThreadLocal<bool>();

            /// <summary>
            /// ThreadLocal makes this false only on the thread currently inside Run, so calls made
            /// during pumping run directly.
            /// </summary>
            public bool InvokeRequired { get { return !pumping.Value; } }
            /// <summary>
            /// Queues the call for the next Run instead of running it, and returns no async result.
            /// </summary>
            public IAsyncResult BeginInvoke(Delegate method, object[] args) { posted.Enqueue(() => method.DynamicInvoke(args)); return null; }
            public object EndInvoke(IAsyncResult result) { return null; }
            public object Invoke(Delegate method, object[] args) { throw new NotSupportedException(); }

            public void Run()
            {
                pumping.Value = true;
                // Draining until the queue is empty also runs callbacks posted during this same
                // pass.
                while (posted.TryDequeue(out Action action))
                    action();
                pumping.Value = false;
            }
        }
    }
}
