/*
 * Drives the engine wrapper over a five-server fixture list, written to game.servers in a temp
 * disk root created for each test. Updated builds an engine, adds a list source for "game", runs
 * an optional hook, starts a full batch update and waits for the Done callback. The Recorder logs
 * every callback along with its thread id and supplies the client filter and sort. Tests then
 * check pings, states, values, display order under sorts and filters, and saving and loading.
 * Names maps server indexes 0 to 4 to the letters A to E in fixture order, and Dispose frees every
 * engine before deleting the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using BelbeTia.VEngineNet;
using Xunit;

namespace BelbeTia.Tests
{
    // The engine stand-in (stubs/vengine) reads a list source's servers and their answers from
    // <disk root>/<gamename>.servers: ip:port, ping (- = no answer), key=value...
    public class VEngineTests : IDisposable
    {
        /// <summary>
        /// Server 2 (C) never answers, and only server 1 (B) has a password key; rewriting the file
        /// later changes what the next queries answer.
        /// </summary>
        const string Servers =
            "127.0.0.1:27001\t40\thostname=Alpha\tnumplayers=3\tgameid=7\n" +
            "127.0.0.2:27002\t120\thostname=Bravo\tnumplayers=8\tpassword=1\n" +
            "127.0.0.3:27003\t-\thostname=Dead\n" +
            "127.0.0.4:27004\t15\thostname=Delta\tnumplayers=1\n" +
            "127.0.0.5:27005\t80\thostname=Echo\tnumplayers=5\n";
        const BatchUpdateSteps AllSteps = BatchUpdateSteps.SourceUpdate | BatchUpdateSteps.Ping | BatchUpdateSteps.TopLevelQuery | BatchUpdateSteps.FullData;

        readonly string root = Path.Combine(Path.GetTempPath(), "vengine-" + Guid.NewGuid().ToString("N"));
        readonly List<VEngineInterop> engines = new List<VEngineInterop>();

        public VEngineTests()
        {
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "game.servers"), Servers);
        }

        public void Dispose()
        {
            engines.ForEach(e => e.Dispose());
            Directory.Delete(root, true);
        }

        VEngineInterop NewEngine(Recorder rec)
        {
            var engine = new VEngineInterop();
            engines.Add(engine);
            engine.SetCallbackObject(rec, rec);
            engine.SetDiskRoot(root);
            engine.InitNewList(16);
            return engine;
        }

        // A new engine over the fixture list, after a full batch update.
        VEngineInterop Updated(Recorder rec, Action<VEngineInterop> before = null, string filter = null)
        {
            var engine = NewEngine(rec);
            var source = new GM3ListSource();
            source.Init("game", ServerType.Internet, "client", "key", 1, filter, false);
            engine.AddListSource(source);
            // The hook runs after the source is added but before the batch starts, so rules, a
            // synchronizing object or loaded extended data are in place during the update.
            before?.Invoke(engine);
            engine.StartBatchUpdate(AllSteps, 1);
            // Done is set only when the Done step is reported, so this waits up to five seconds
            // for the whole batch.
            Assert.True(rec.Done.Wait(5000));
            return engine;
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls every 10 ms up to 500 times, about five seconds, then checks once more so a
            // timeout fails the test.
            for (int i = 0; i < 500 && !condition(); i++)
                Thread.Sleep(10);
            Assert.True(condition());
        }

        static string[] Names(VEngineInterop engine)
        {
            // Each display position is mapped to its server index and then to that server's
            // letter; an index past 4 would throw.
            return Enumerable.Range(0, engine.GetDisplayCount())
                .Select(d => engine.GetServerIndexForDisplay(d)).Select(i => "ABCDE"[i].ToString()).ToArray();
        }

        static uint Ip(string address)
        {
            // GetAddressBytes gives the bytes in network order, and BitConverter reads them in the
            // machine's byte order, the form the extended-value calls are given here.
            return BitConverter.ToUInt32(IPAddress.Parse(address).GetAddressBytes(), 0);
        }

        [Fact]
        public void BatchUpdateReportsStepsAndFillsServers()
        {
            var rec = new Recorder();
            var engine = Updated(rec);
            // Keeps entries whose first word names a BatchUpdateState and that report 0 percent,
            // plus the Done entry, so each step appears once in the order it began.
            var steps = rec.Log.Where(e => Enum.IsDefined(typeof(BatchUpdateState), e.Split(' ')[0]) && (e.EndsWith(" 0") || e.StartsWith("Done"))).ToArray();
            Assert.Equal(new[] { "Begin 0", "SourceUpdate 0", "Ping 0", "TopLevelQuery 0", "FullData 0", "Done 100" }, steps);
            // One FullDataUpdated per fixture server, server C included, though it ends without
            // full data.
            Assert.Equal(5, rec.Log.Count(e => e.StartsWith("full ")));
            Assert.DoesNotContain(Thread.CurrentThread.ManagedThreadId, rec.Threads);
            Assert.Equal(40, engine.GetPing(0));
            Assert.Equal((ushort)PingValues.NotResponding, engine.GetPing(2));
            Assert.Equal(VEServerState.Pinged | VEServerState.HasTLD | VEServerState.HasFull, (VEServerState)engine.GetState(0));
            Assert.True(((VEServerState)engine.GetState(2)).HasFlag(VEServerState.PingFailed | VEServerState.QueryFailed));
            Assert.True(engine.HasFullData(1));
            Assert.False(engine.HasFullData(2));
            Assert.Equal(8, engine.GetIntValue(1, "numplayers"));
            // The sum over the five servers is 3 + 8 + 0 + 1 + 5 = 17, since C has no numplayers.
            Assert.Equal(17, engine.GetSumIntValue(5, "numplayers"));
            Assert.Equal(7, engine.GetGameID(0));
            Assert.InRange(engine.GetUpdateAge(0), 0, 5);
            Assert.Equal(-1, engine.GetUpdateAge(2));
            engine.GetGamename(3, out string gamename, 32);
            Assert.Equal("game", gamename);
        }

        [Fact]
        public void SourceFilterChoosesTheServers()
        {
            // numplayers >= 3 keeps A (3), B (8) and E (5) and drops C, which has no value; the
            // hostname clause then drops E.
            var engine = Updated(new Recorder(), null, "numplayers >= 3 and hostname != 'Echo'");
            Assert.Equal(new[] { "A", "B" }, Names(engine));
        }

        [Fact]
        public void SynchronizingObjectReceivesTheCallbacks()
        {
            var rec = new Recorder();
            using (var pump = new Pump())
            {
                // The synchronizing object is set before the batch starts, so every callback is
                // posted to the pump thread.
                Updated(rec, e => e.SynchronizingObject = pump);
                Assert.Equal(new[] { pump.ThreadId }, rec.Threads.ToArray());
            }
        }

        [Fact]
        public void SingleServerUpdateAndRedial()
        {
            var rec = new Recorder();
            var engine = Updated(rec);
            File.WriteAllText(Path.Combine(root, "game.servers"), Servers.Replace("27001\t40\thostname=Alpha\tnumplayers=3", "27001\t33\thostname=Alpha\tnumplayers=6"));
            engine.StartIndividualUpdate(0, QueryType.FullQueryAndPing, 0, 0);
            // The first "full 0" came from the batch, so a second one marks this update as done.
            WaitFor(() => rec.Log.Count(e => e == "full 0") == 2);
            Assert.Equal(33, engine.GetPing(0));
            Assert.Equal(6, engine.GetIntValue(0, "numplayers"));
            Assert.Contains("item " + engine.GetDisplayIndexForServer(0), rec.Log);

            // A server that does not answer is dialled again until it does.
            engine.StartIndividualUpdate(2, QueryType.FullQueryAndPing, 50, 20);
            Thread.Sleep(100);
            Assert.True(((VEServerState)engine.GetState(2)).HasFlag(VEServerState.Querying));
            // Giving server C ping 70 lets a later redial succeed, which produces its second "full
            // 2" entry.
            File.WriteAllText(Path.Combine(root, "game.servers"), Servers.Replace("27003\t-", "27003\t70"));
            WaitFor(() => rec.Log.Count(e => e == "full 2") == 2);
            Assert.Equal(70, engine.GetPing(2));
            Assert.True(engine.HasFullData(2));
        }

        [Fact]
        public void DisplaySortsByKeysAndByTheClientSort()
        {
            var rec = new Recorder();
            var engine = Updated(rec);
            // Ascending numplayers: C without a value first, then D 1, A 3, E 5, B 8.
            engine.SetSortParameters(false, new[] { "numplayers" }, new[] { true }, 1);
            Assert.Equal(new[] { "C", "D", "A", "E", "B" }, Names(engine));
            // The dead server has no hostname, which sorts before any.
            engine.SetSortParameters(false, new[] { "hostname" }, new[] { false }, 1);
            // Descending, so C with no stored hostname falls last: E, D, B, A, C.
            Assert.Equal(new[] { "E", "D", "B", "A", "C" }, Names(engine));
            rec.Sort = (a, b) => engine.GetPing(a).CompareTo(engine.GetPing(b));
            // With the callback on, the ping comparison decides: D 15, A 40, E 80, B 120, then C,
            // not responding, last.
            engine.SetUseSortCallback(true);
            Assert.Equal(new[] { "D", "A", "E", "B", "C" }, Names(engine));
        }

        [Fact]
        public void SixtyFourSortKeysAreAllRead()
        {
            var rec = new Recorder();
            var engine = Updated(rec);
            // The first 63 keys are absent on every server, so all tie and only the 64th, ping
            // descending, separates them: C (not responding), B 120, E 80, A 40, D 15.
            var keys = Enumerable.Range(0, 63).Select(i => "missing" + i).Concat(new[] { "ping" }).ToArray();
            engine.SetSortParameters(false, keys, Enumerable.Repeat(false, 64).ToArray(), 64);
            Assert.Equal(new[] { "C", "B", "E", "A", "D" }, Names(engine));
        }

        [Fact]
        public void HardPingFilterAndClientFilterDropServers()
        {
            var rec = new Recorder();
            var engine = Updated(rec);
            // B at 120 and C, not responding, drop out, leaving A, D, E and a count callback of 3.
            engine.SetHardPingFilter(100);
            Assert.Equal(new[] { "A", "D", "E" }, Names(engine));
            Assert.Contains("count 3", rec.Log);
            // ResortDisplay applies the new filter; D with one player drops, and a server off the
            // display has index -1.
            rec.Filter = i => engine.GetIntValue(i, "numplayers") >= 3;
            engine.ResortDisplay();
            Assert.Equal(new[] { "A", "E" }, Names(engine));
            Assert.Equal(-1, engine.GetDisplayIndexForServer(3));
        }

        [Fact]
        public void ValuesAndExtendedValuesRoundTrip()
        {
            var rec = new Recorder();
            var engine = Updated(rec);
            engine.SetIntValue(0, "score", 12);
            engine.SetStringValue(1, "score", "34");
            Assert.Equal(12, engine.GetIntValue(0, "score"));
            Assert.Equal(34, engine.GetIntValue(1, "score"));

            engine.SetExtendedIntValue(0, "favorite", 1);
            engine.SetExtendedIntValue(Ip("127.0.0.2"), 27002, "rating", 5);
            engine.SetExtendedStringValue(Ip("127.0.0.9"), 1, "note", "9");
            Assert.Equal(5, engine.GetExtendedIntValue(1, "rating", -1));
            engine.RemoveExtendedValue(Ip("127.0.0.2"), 27002, "rating");
            Assert.Equal(-1, engine.GetExtendedIntValue(1, "rating", -1));
            Assert.True(engine.SaveExtendedData("extended.dat"));

            // Extended values follow the address, whatever list the engine holds.
            var other = Updated(new Recorder(), e => Assert.True(e.LoadExtendedData("extended.dat")));
            // The favorite set on server 0 comes back by address; server 1 never got one, so the
            // default 0 is returned.
            Assert.Equal(1, other.GetExtendedIntValue(0, "favorite", 0));
            Assert.Equal(0, other.GetExtendedIntValue(1, "favorite", 0));
            Assert.False(other.LoadExtendedData("missing.dat"));
        }

        [Fact]
        public void SaveToDiskThenLoadFromDiskGivesTheSameServers()
        {
            var engine = Updated(new Recorder());
            // E is the only server with a note, so sorting the loaded engine by note, descending,
            // shows whether the note survived.
            engine.SetStringValue(4, "note", "kept value");
            Assert.True(engine.SaveToDisk());

            var rec = new Recorder();
            // This engine gets no list source and no batch update; LoadFromDisk alone restores the
            // five servers and reports a count of 5.
            var loaded = NewEngine(rec);
            Assert.True(loaded.LoadFromDisk());
            Assert.Equal(5, loaded.GetDisplayCount());
            Assert.Contains("count 5", rec.Log);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(engine.GetPing(i), loaded.GetPing(i));
                Assert.Equal(engine.GetState(i), loaded.GetState(i));
                Assert.Equal(engine.GetIntValue(i, "numplayers"), loaded.GetIntValue(i, "numplayers"));
            }
            loaded.SetSortParameters(false, new[] { "note" }, new[] { false }, 1);
            Assert.Equal("E", Names(loaded)[0]);
            loaded.GetGamename(4, out string gamename, 32);
            Assert.Equal("game", gamename);
        }

        [Fact]
        public void TopLevelRuleDefaultAndCallbackApplyPerServer()
        {
            var seen = new ConcurrentBag<string>();
            var engine = Updated(new Recorder(), e =>
            {
                // password is an int rule from the server query with default 9, and the callback
                // adds the index plus the key each time it runs for a server.
                e.AddTopLevelRule("password", RuleStorageMethod.Int, TldObtainFrom.ServerQuery, 9, (i, key) => seen.Add(i + key));
                e.AddTopLevelRule("mapname", RuleStorageMethod.String, TldObtainFrom.MasterServer, 3);
            });
            // B's own password=1 is kept; A has none, so it gets the default 9.
            Assert.Equal(1, engine.GetIntValue(1, "password"));
            Assert.Equal(9, engine.GetIntValue(0, "password"));
            Assert.Equal(0, engine.GetIntValue(0, "mapname"));
            // Once per answering server in the top-level step and again in the full-data step.
            Assert.Equal(new[] { "0password", "1password", "3password", "4password" }, seen.Distinct().OrderBy(s => s));
            // A, B, D and E, twice each, give 8 entries.
            Assert.Equal(8, seen.Count);
        }

        /// <summary>
        /// Records each callback as a short text entry along with the id of the thread that ran it,
        /// one lock guarding both collections; Log and Threads return copies so readers don't race
        /// the engine's threads. A null Filter keeps every server and a null Sort treats all as
        /// equal.
        /// </summary>
        sealed unsafe class Recorder : IVEngineAsyncCallbacks, IVEngineSyncCallbacks
        {
            readonly List<string> log = new List<string>();
            readonly HashSet<int> threads = new HashSet<int>();
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public Func<int, bool> Filter;
            public Comparison<int> Sort;

            public string[] Log { get { lock (log) return log.ToArray(); } }
            public int[] Threads { get { lock (log) return threads.ToArray(); } }

            void Add(string entry)
            {
                lock (log)
                {
                    log.Add(entry);
                    threads.Add(Thread.CurrentThread.ManagedThreadId);
                }
            }

            public void ItemCountUpdated(int newCount) { Add("count " + newCount); }
            public void VisibleItemUpdated(int first, int last) { Add("items " + first + "-" + last); }
            public void VisibleItemUpdated(int displayIndex) { Add("item " + displayIndex); }
            public void VisibleRangeUpdated(int firstItemVisible, int delta) { Add("range " + firstItemVisible); }
            public void SelectedItemUpdated(int selectedItemIndex) { Add("selected " + selectedItemIndex); }
            public void FullDataUpdated(int serverIndex) { Add("full " + serverIndex); }

            public void BatchUpdateProgress(BatchUpdateState currentStep, int curStepPercent)
            {
                Add(currentStep + " " + curStepPercent);
                if (currentStep == BatchUpdateState.Done)
                    Done.Set();
            }

            public bool ClientFilter(VEngine* vEngine, int serverIndex) { return Filter == null || Filter(serverIndex); }
            public int ClientSort(VEngine* vEngine, int serverIndex1, int serverIndex2) { return Sort == null ? 0 : Sort(serverIndex1, serverIndex2); }
        }

        // A thread that runs what is posted to it, as a window's message loop would.
        sealed class Pump : ISynchronizeInvoke, IDisposable
        {
            readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
            readonly Thread thread;

            public Pump()
            {
                // A background thread runs the queued actions one at a time in the order posted,
                // and its loop ends once Dispose completes adding.
                thread = new Thread(() => { foreach (var action in queue.GetConsumingEnumerable()) action(); }) { IsBackground = true };
                thread.Start();
            }

            public int ThreadId { get { return thread.ManagedThreadId; } }
            public bool InvokeRequired { get { return Thread.CurrentThread != thread; } }
            public IAsyncResult BeginInvoke(Delegate method, object[] args) { queue.Add(() => method.DynamicInvoke(args)); return null; }
            public object EndInvoke(IAsyncResult result) { return null; }
            /// <summary>
            /// Synchronous invocation throws, so calls reach this object only through BeginInvoke,
            /// which returns null, as does EndInvoke.
            /// </summary>
            public object Invoke(Delegate method, object[] args) { throw new NotSupportedException(); }
            public void Dispose() { queue.CompleteAdding(); }
        }
    }
}
