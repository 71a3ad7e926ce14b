/*
 * Tests ServiceDataManager's update cycle against a ServiceDataHost for service data and a
 * FileHost for service files, both serving the ServiceData fixture folder. Each test gets a fresh
 * cache folder and fresh hosts. NewManager points a manager at them, and ThinkUntil drives it by
 * calling Think repeatedly until a condition holds. Synced runs one update to learn the services,
 * marks service 1 installed, and runs a second update that brings its child, full data and files.
 * The other tests start from that synced cache, damage it, stop the server or aim at a dead port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BelbeTia.Services;
using BelbeTia.ServiceSystem;
using StandInServer;
using Xunit;

namespace BelbeTia.Tests
{
    /// <summary>
    /// ServiceDataManager against the stand-in service-data and service-files hosts, with the
    /// fixture in ServiceData/ (game1 with child moda, and game2).
    /// </summary>
    public class ServiceDataTests : IDisposable
    {
        /// <summary>
        /// The fixture folder is read from the test output folder.
        /// </summary>
        static readonly string Fixture = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceData");
        readonly string dir = Path.Combine(Path.GetTempPath(), "servicedata-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The data host is started on a port chosen here, while the files host picks its own and
        /// returns it from Start.
        /// </summary>
        readonly int dataPort = FreePort();
        readonly int filesPort;
        ServiceDataHost dataHost;
        FileHost filesHost;

        public ServiceDataTests()
        {
            Directory.CreateDirectory(dir);
            dataHost = ServiceDataHost.Start(dataPort, Fixture);
            filesHost = new FileHost(Fixture);
            filesPort = filesHost.Start(0);
        }

        public void Dispose()
        {
            StopServer();
            // An IOException while deleting is ignored, so a file still held open does not fail
            // the test.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Also called by a test to take the servers away. Setting the fields to null makes the
        /// later call from Dispose do nothing.
        /// </summary>
        void StopServer()
        {
            dataHost?.Dispose();
            filesHost?.Stop();
            dataHost = null;
            filesHost = null;
        }

        /// <summary>
        /// Binding port 0 lets the system pick a free loopback port, which is read and released.
        /// The failing-call test uses such a port with nothing listening.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        ServiceDataManager NewManager(int servicePort)
        {
            var m = new ServiceDataManager();
            // Every manager of a test uses dir as its cache folder, which is what lets a second
            // manager load what the first stored.
            m.Init(1, dir, "http://127.0.0.1:" + filesPort + "/files", "http://127.0.0.1:" + servicePort + "/" + ServiceDataHost.ObjectUri, 5, 0, new int[0]);
            // Needed for StateChanged, which Synced records.
            m.EnableChangeEvents = true;
            return m;
        }

        static void ThinkUntil(ServiceDataManager m, Func<bool> done)
        {
            // Think runs at least once because of do-while. After 30 seconds the assert fails and
            // names the state the manager was stuck in.
            DateTime until = DateTime.Now.AddSeconds(30);
            do
            {
                m.Think();
                Thread.Sleep(5);
            } while (!done() && DateTime.Now < until);
            Assert.True(done(), "timed out in state " + m.State);
        }

        /// <summary>One update, then game1 installed and a second update for its child and files.</summary>
        ServiceDataManager Synced(List<DataState> states = null)
        {
            var m = NewManager(dataPort);
            if (states != null) m.StateChanged += (s, e) => states.Add(e.State);
            Assert.True(m.StartUpdate());
            ThinkUntil(m, () => m.State == DataState.Idle);
            // After the first update only ids 1 and 3 are known. The child 2 arrives in the second
            // update, after service 1 is installed.
            if (states != null) Assert.Equal(new[] { 1, 3 }, m.GetKnownServices().Cast<KnownService>().Select(k => k.ID).OrderBy(i => i));
            m.SetServiceInstalled(1, true);
            ThinkUntil(m, () => m.State == DataState.Idle);
            return m;
        }

        /// <summary>
        /// The local copy of game1's file in the cache, compared against the copy served from
        /// fileset 7.
        /// </summary>
        string LocalFile => Path.Combine(dir, "game1", "gametype.cfg");
        static string FixtureFile => File.ReadAllText(Path.Combine(Fixture, "files", "game1", "7", "gametype.cfg"));

        [Fact]
        public void SyncsServicesTheirDataAndFilesFromTheServer()
        {
            var states = new List<DataState>();
            var m = Synced(states);

            // The state sequence of one full update, ending in Idle.
            var oneUpdate = new[] { DataState.GetModify, DataState.GetModifyDone, DataState.GetDetect, DataState.GetDetectDone,
                DataState.GetFull, DataState.GetFullDone, DataState.GetFile, DataState.GetFileDone, DataState.GetServiceFiles,
                DataState.GetServiceFilesDone, DataState.UpdateComplete, DataState.Idle };
            // Both updates go through the same states, so the list is the sequence twice.
            Assert.Equal(oneUpdate.Concat(oneUpdate), states);
            Assert.Equal("game1:moda", m.GetServiceScope(2));
            Assert.Equal(2, m.GetServiceID("game1:moda"));
            Assert.Equal("game2.exe", m.GetDetectData(3).Values[0]);   // detect data also for services not installed
            Assert.Equal("Game One Deluxe", m.GetFullData(1).Values[0]);
            // Service 3 is not installed, so it has detect data but no full data.
            Assert.Null(m.GetFullData(3));
            Assert.Equal(FileState.HaveAll, m.GetServiceState(1).FileState);
            Assert.Equal(FixtureFile, File.ReadAllText(LocalFile));
            Assert.True(File.Exists(Path.Combine(dir, "game1", "RuleMap.xml")));
        }

        [Fact]
        public void ASecondManagerLoadsTheCacheWithTheServerStopped()
        {
            Synced();
            StopServer();

            // No StartUpdate runs here, so everything checked below comes from the cache the first
            // manager wrote.
            var m = NewManager(dataPort);
            Assert.Equal("game1:moda", m.GetServiceScope(2));
            Assert.True(m.GetServiceState(1).Installed);
            Assert.Equal("Game One Deluxe", m.GetFullData(1).Values[0]);
            string path = null;
            // The path is passed by ref and filled with the local file's full path.
            Assert.True(m.ServiceFileExists(1, "gametype.cfg", true, ref path));
            Assert.Equal(LocalFile, path);
        }

        [Fact]
        public void AServiceFileWithAWrongHashIsDeletedAndFetchedAgain()
        {
            var m = Synced();
            // Gives the local file content whose hash no longer matches, which the following Think
            // calls must detect.
            File.WriteAllText(LocalFile, "damaged");

            // read the file only while no download is writing it
            ThinkUntil(m, () => m.State == DataState.Idle && File.Exists(LocalFile) && File.ReadAllText(LocalFile) != "damaged");
            Assert.Equal(FixtureFile, File.ReadAllText(LocalFile));
            Assert.Equal(FileState.HaveAll, m.GetServiceState(1).FileState);
        }

        [Fact]
        public void AFailingRemoteCallRaisesServiceDataErrorWithTheCallName()
        {
            Synced();   // a manager of this process has already registered the remoting channel
            // Nothing listens on a freshly released port, so the first remote call fails.
            var m = NewManager(FreePort());
            ServiceDataErrorEventArgs error = null;
            m.ServiceDataError += (s, e) => error = e;

            Assert.True(m.StartUpdate());
            ThinkUntil(m, () => error != null);
            Assert.Equal(DataError.RemoteCall, error.Error);
            Assert.Equal("GetModifications", error.Info);
            // The manager stays in the state of the call that failed.
            Assert.Equal(DataState.GetModify, m.State);
        }
    }
}
