/*
 * Builds one shared setup of real folders, a registry value and served service data, and checks
 * ServiceManager, ServiceDetector and the rule, game-type, image, path-pattern and XML types
 * against it. ServicesFixture writes a game tree and a services.xml whose detect rules point into
 * it, starts a ServiceDataHost and a FileHost on the server folder, and syncs through
 * ServiceManager twice. The first sync learns the services; the second runs after _comrade and
 * game1 are marked installed, so their children, full data and files arrive. IClassFixture makes
 * xUnit share the one fixture across every test of ServicesTests. A test that changes files,
 * Installed flags or paths therefore restores or sets them itself. Dispose stops the hosts and
 * removes the registry key and the tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using BelbeTia.Services;
using Microsoft.Win32;
using StandInServer;
using Xunit;

namespace BelbeTia.Tests
{
    /// <summary>
    /// A game folder tree, a registry value and a stand-in service-data server whose services
    /// point at them; the services come to a ServiceManager through a synced ServiceDataManager.
    /// Folders have capitals: ServiceDetector keeps the case of the paths it finds.
    /// </summary>
    public sealed class ServicesFixture : IDisposable
    {
        /// <summary>
        /// A unique temp root that holds the game tree, the served server folder and the local
        /// cache.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "svc" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A unique key under HKEY_CURRENT_USER, removed in Dispose.
        /// </summary>
        public readonly string RegKey = @"Software\belbetiatests" + Guid.NewGuid().ToString("N");
        public readonly ServiceManager Manager;
        /// <summary>
        /// Every ServiceAdded event argument from the first sync on. The first test checks that ids
        /// 1 to 8 are all here.
        /// </summary>
        public readonly List<ServiceAddedEventArgs> Added = new List<ServiceAddedEventArgs>();
        readonly ServiceDataHost dataHost;
        readonly FileHost filesHost;

        /// <summary>
        /// The _comrade map. Its query context maps fl and pw to the common names fraglimit and
        /// password. Its "-" context gives titles and formats, with password as a YesNo value.
        /// </summary>
        const string ComradeMap = @"<TranslationMaps><MapsData>
<TranslationMap Name='-query'><Translations><Translation Name='fl' CommonName='fraglimit'/><Translation Name='pw' CommonName='password'/></Translations></TranslationMap>
<TranslationMap Name='-'><Translations><Translation Name='fraglimit' Title='Frag Limit' Format='{0} frags'/><Translation Name='password' Title='Password' Type='YesNo'/></Translations></TranslationMap>
</MapsData></TranslationMaps>";
        /// <summary>
        /// game1's own map, which overrides the fraglimit title and format. It adds mode as a
        /// Lookup whose "mode" map turns 2 into Hard.
        /// </summary>
        const string GameMap = @"<TranslationMaps><MapsData>
<TranslationMap Name='-'><Translations><Translation Name='fraglimit' Title='Kills' Format='{0} kills'/><Translation Name='mode' Title='Mode' Type='Lookup'/></Translations></TranslationMap>
<TranslationMap Name='mode'><Translations><Translation Name='2' Title='Hard'/></Translations></TranslationMap>
</MapsData></TranslationMaps>";
        /// <summary>
        /// game1's gametype.cfg. Under [gametypes], each line gives a description and extra
        /// arguments, ctf:pro is a subtype, and default covers unknown types. Under [Rules], the
        /// lines are read by GameTypeConfig; for example, timelimit gives the title Time Limit and
        /// turns 30 into "30 min".
        /// </summary>
        const string GameTypes = "[gametypes]\nctf=Capture the Flag\\-mode ctf\nctf:pro=Pro CTF\\-mode ctf -pro\ndefault=Deathmatch\\-mode dm\n" +
            "[Rules]\ntimelimit=05@Time Limit\\ min\nff=Friendly Fire\\\\YESNO\npassword=Password\\\\HASVAL\\None\\Set\nskill=Skill\\\\LOOKUP\\1\\Easy\\2\\Hard\n" +
            "maxping=Max Ping\\ ms\\HASVAL\\None\\#VAL#\nnodescription=\\ s\n";

        public ServicesFixture()
        {
            // Empty files laid out for the detect rules. Game1 has its MustHave data.pak and game2
            // its MustNotHave demo.txt. ModA has init.con and a level archive, ModC only init.con
            // and ModB only a readme. Apps/Found and Apps/Skip serve the deep scan.
            foreach (string f in new[] { "Games/Game1/game.exe", "Games/Game1/data.pak", "Games/game2/game.exe", "Games/game2/demo.txt",
                "Games/game3/game3.exe", "Games/Game1/Mods/ModA/init.con", "Games/Game1/Mods/ModA/Archives/bf1942/levels/Wake.rfa", "Games/Game1/Mods/ModC/init.con",
                "Games/Game1/Mods/ModB/readme.txt", "Apps/Found/deep.exe", "Apps/Skip/hidden.exe" })
                Write(f, "");
            // Points at Games/old, where no file exists. The addtoregpath rule of game3 rewrites
            // this to the game3 folder, as the quick-scan test expects.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(RegKey))
                k.SetValue("InstallPath", Root + "/Games/old/game3.exe");

            string games = Root + "/Games/";
            // Ids: _comrade is 1 (type 8, a Filter), game1 is 2, and moda is 7, nested inside
            // game1 with type 2. game2 to game6 are 3, 4, 5, 6 and 8. Only game1 and _comrade list
            // files, with filesets 7 and 1.
            Write("server/services.xml", "<services>" +
                Service(1, 8, "_comrade", "<files fileset='1'><file name='RuleMap.xml'/></files>") +
                Service(2, 1, "game1", Detect("installdir", games + "Game1/") + Detect("findexename", "game.exe") + Detect("musthave", "data.pak") +
                    Detect("moddetectmethod", "file") + Detect("moddetectdata", "Mods") + "<full name='fullname' value='Game One'/>" +
                    "<files fileset='7'><file name='RuleMap.xml'/><file name='gametype.cfg'/><file name='service_tab.png'/></files>" +
                    Service(7, 2, "moda", Detect("commonname", "Mod A"))) +
                Service(3, 1, "game2", Detect("installdir", games + "game2/") + Detect("findexename", "game.exe") + Detect("mustnothave", "demo.txt")) +
                Service(4, 1, "game3", Detect("findregkey", @"HKEY_CURRENT_USER\" + RegKey + @"\InstallPath") + Detect("addtoregpath", "::old::game3::")) +
                Service(5, 1, "game4", Detect("alwaysinstalled", "1")) +
                Service(6, 1, "game5", Detect("findexename", "deep.exe")) +
                Service(8, 1, "game6", Detect("findexename", "hidden.exe")) +
                "</services>");
            Write("server/files/_comrade/1/RuleMap.xml", ComradeMap);
            Write("server/files/game1/7/RuleMap.xml", GameMap);
            Write("server/files/game1/7/gametype.cfg", GameTypes);
            // An 80x120 tab image of three 40-pixel bands: red, lime and blue from the top. The
            // image test expects the Hover view to be the blue bottom band.
            using (var tab = new Bitmap(80, 120))
            using (Graphics g = Graphics.FromImage(tab))
            {
                g.FillRectangle(Brushes.Red, 0, 0, 80, 40);
                g.FillRectangle(Brushes.Lime, 0, 40, 80, 40);
                g.FillRectangle(Brushes.Blue, 0, 80, 80, 40);
                tab.Save(Path.Combine(Root, "server/files/game1/7/service_tab.png"));
            }

            // ServiceDataHost.Start takes a port, so a free one is found by binding port 0 and
            // releasing it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            dataHost = ServiceDataHost.Start(port, Path.Combine(Root, "server"));
            filesHost = new FileHost(Path.Combine(Root, "server"));
            int filesPort = filesHost.Start(0);

            var data = new ServiceDataManager();
            Directory.CreateDirectory(Path.Combine(Root, "local"));
            data.Init(1, Path.Combine(Root, "local"), "http://127.0.0.1:" + filesPort + "/files",
                "http://127.0.0.1:" + port + "/" + ServiceDataHost.ObjectUri, 5, 0, new int[0]);
            // ServiceAdded is subscribed before the first Sync so Added sees every service.
            Manager = new ServiceManager(data);
            Manager.ServiceAdded += (s, e) => Added.Add(e);
            Sync();
            // installed services get their children, full data and files in the next update
            Manager.GetFromScope("_comrade").Installed = true;
            // Upper case here, and "Game1:MODA" in a test, rely on scopes matching regardless of
            // case.
            Manager.GetFromScope("GAME1").Installed = true;
            Sync();
        }

        static string Service(int id, int type, string name, string inner)
        {
            // Values are joined without escaping, so names and values must not contain single
            // quotes. time is 100 plus the id.
            return "<service id='" + id + "' type='" + type + "' name='" + name + "' time='" + (100 + id) + "'>" + inner + "</service>";
        }

        static string Detect(string name, string value)
        {
            return "<detect name='" + name + "' value='" + value + "'/>";
        }

        /// <summary>
        /// Creates missing parent folders. Public so tests can restore a file they deleted.
        /// </summary>
        public void Write(string file, string text)
        {
            string path = Path.Combine(Root, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Starts an update and calls Think until the manager is Idle or 30 seconds pass, then
        /// asserts Idle.
        /// </summary>
        public void Sync()
        {
            ServiceDataManager m = Manager.DataManager;
            m.StartUpdate();
            DateTime until = DateTime.Now.AddSeconds(30);
            while (m.State != DataState.Idle && DateTime.Now < until)
            {
                m.Think();
                Thread.Sleep(5);
            }
            Assert.Equal(DataState.Idle, m.State);
        }

        /// <summary>
        /// Returns null for an unknown scope, as the first test checks.
        /// </summary>
        public Service this[string scope] => Manager.GetFromScope(scope);

        public void Dispose()
        {
            dataHost.Dispose();
            filesHost.Stop();
            // false means a key that is already gone does not throw.
            Registry.CurrentUser.DeleteSubKeyTree(RegKey, false);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    public class ServicesTests : IClassFixture<ServicesFixture>
    {
        readonly ServicesFixture fx;

        public ServicesTests(ServicesFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Builds an expected path under Root through Core's Util.FixPath, in the form the detector
        /// returns.
        /// </summary>
        string Found(string file) => BelbeTia.Core.Util.FixPath(fx.Root + "/" + file);

        [Fact]
        public void ServiceManagerBuildsTheServicesFromTheSyncedData()
        {
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, fx.Added.Select(e => e.ID).OrderBy(i => i));
            Service game1 = fx["game1"], moda = fx["Game1:MODA"];
            Assert.IsType<GameService>(game1);
            Assert.IsType<ModService>(moda);
            // The child found by unique name is the same object the manager holds for the scope.
            Assert.Same(moda, game1.GetChild("moda"));
            Assert.Equal("game1:moda", moda.Scope);
            Assert.Equal("Mod A", moda.CommonName);
            Assert.Equal("Game One", game1.FullName);
            Assert.True(game1.HasDetectData);
            Assert.False(fx["_comrade"].HasDetectData);
            Assert.Equal(ServiceType.Filter, fx["_comrade"].ServiceType);
            // game1's data id is 2, marked installed by the fixture before the second sync.
            Assert.True(fx.Manager.DataManager.GetServiceState(2).Installed);
            // game2 is not installed and has no fileset, so it has no file path.
            Assert.Null(fx["game2"].GetFilePath("gametype.cfg"));
            Assert.Null(fx["game1:nothing"]);
        }

        [Fact]
        public void QuickScanFindsServicesAndRegisterResultsSetsThem()
        {
            // QuickScan is given no start folders, so game5, which has only an executable name,
            // stays unfound until a deep scan.
            var detector = new ServiceDetector();
            var found = new List<string>();
            detector.ServicePathFound += (s, e) => found.Add(e.Scope);
            detector.Init(fx.Manager.Services);
            detector.QuickScan();

            Assert.Equal(Found("Games/Game1/game.exe"), detector.GetInstallPath("game1"));   // install folder and MustHave
            Assert.False(detector.IsInstalled("game2"));                                       // MustNotHave
            Assert.Equal(Found("Games/game3/game3.exe"), detector.GetInstallPath("game3"));   // registry, ::regex::replacement::
            Assert.True(detector.IsInstalled("game4"));                                        // AlwaysInstalled
            Assert.Null(detector.GetInstallPath("game4"));
            Assert.False(detector.IsInstalled("game5"));                                       // only a deep scan finds it
            Assert.Equal(new[] { "game1", "game3", "game4" }, found.OrderBy(s => s));

            // Copies the detector's results into the services' Installed flags and FullFilePath.
            detector.RegisterResults();
            Assert.True(fx["game3"].Installed);
            Assert.Equal(Found("Games/game3/game3.exe"), fx["game3"].FullFilePath);
            Assert.False(fx["game2"].Installed);
            Assert.True(fx["game4"].Installed);
        }

        [Fact]
        public void QuickScanRefusesAnExecutableWithoutItsMustHaveFile()
        {
            // Removes game1's MustHave file. finally writes it back because the fixture is shared.
            File.Delete(Path.Combine(fx.Root, "Games/Game1/data.pak"));
            try
            {
                var detector = new ServiceDetector();
                detector.Init(fx.Manager.Services);
                fx["game1"].Installed = false;
                detector.QuickScan(fx["game1"]);
                Assert.False(detector.IsInstalled("game1"));
            }
            finally
            {
                fx.Write("Games/Game1/data.pak", "");
            }
        }

        [Fact]
        public void DeepScanFindsAnExecutableBelowAStartFolderAndSkipsAnOmittedFolder()
        {
            // cancelled during its quick scan, a deep scan does not search the drive
            var cancelled = new ServiceDetector();
            bool once = false;
            // Cancels on the first progress event only. The flag stops repeated cancels from later
            // events.
            cancelled.ProgressEvent += (s, e) => { if (!once) { once = true; cancelled.Cancel(); } };
            cancelled.StartDirectories = new[] { fx.Root + "/Apps" };
            // No priority folders are given, so the scan starts only from the Apps tree.
            cancelled.PriorityDirectories = new string[0];
            cancelled.Init(fx.Manager.Services);
            cancelled.DeepScan();
            Assert.False(cancelled.IsInstalled("game5"));

            var detector = new ServiceDetector();
            var progress = new List<float>();
            detector.ProgressEvent += (s, e) => progress.Add(e.Percent);
            detector.StartDirectories = new[] { fx.Root + "/Apps" };
            detector.PriorityDirectories = new string[0];
            // Apps/Skip holds hidden.exe, game6's executable, which must stay undetected.
            detector.OmitDirectories = new[] { fx.Root + "/Apps/Skip" };
            detector.Init(fx.Manager.Services);
            detector.DeepScan();

            Assert.Equal(Found("Apps/Found/deep.exe"), detector.GetInstallPath("game5"));
            Assert.False(detector.IsInstalled("game6"));
            // The last progress report is 100 percent.
            Assert.Equal(100f, progress.Last());
        }

        [Fact]
        public void ModDetectionAddsAModForEachInitConFolderAndAMapForEachLevel()
        {
            Service game1 = fx["game1"];
            // Set here because the shared fixture's game1 may have been changed by another test.
            game1.FullFilePath = fx.Root + "/Games/Game1/game.exe";
            game1.Installed = true;
            var detector = new ServiceDetector();
            detector.Init(fx.Manager.Services);
            detector.QuickScan(game1);
            detector.QuickScan(game1);   // a second scan finds the same children again

            Assert.Equal(new[] { "moda", "modc" }, game1.Children.Select(c => c.UniqueName).OrderBy(n => n));   // ModC has no levels folder
            Service moda = game1.GetChild("moda");
            Service modc = game1.GetChild("modc");
            Assert.True(modc.Installed);
            // Runs the same method and data as game1's detect values directly on modc, which has
            // no level archive.
            ModDetector.Create("file", "Mods").Detect(modc);
            Assert.Empty(modc.Children);
            Assert.Same(fx["game1:moda"], moda);                  // the known mod, not a second one
            Assert.True(moda.Installed);
            Assert.Equal(new[] { "wake" }, moda.Children.Select(c => c.UniqueName));
            // The map's scope is its mod's scope plus the lower-case archive name.
            MapService wake = Assert.IsType<MapService>(fx["game1:moda:wake"]);
            Assert.True(wake.Installed);
            // Backslashes become slashes so GetFileName works whichever separator the path uses.
            Assert.Equal("Wake.rfa", Path.GetFileName(wake.FullFilePath.Replace('\\', '/')));
            // moda's path is its folder under Mods.
            Assert.Equal(fx.Root + "/Games/Game1/Mods", Path.GetDirectoryName(moda.FullFilePath));

            // a full rescan keeps the game's path as it is on disk and its mod installed
            detector.Init(fx.Manager.Services);
            detector.QuickScan();
            detector.RegisterResults();
            Assert.True(File.Exists(game1.FullFilePath));
            Assert.True(moda.Installed);
        }

        [Fact]
        public void RuleTranslatorUsesTheMergedRuleMapsAndFallsBackToTheGameTypeConfig()
        {
            // Built for game1, whose translations merge _comrade's map, its own map and its
            // gametype.cfg.
            var rt = new RuleTranslator(fx["game1"]);
            Assert.Equal("fraglimit", rt.RuleCommonName(RuleTranslator.QueryContext, "fl"));
            Assert.Equal("Kills", rt.RuleTitle(RuleTranslator.QueryContext, "fl"));            // the game's map wins
            Assert.Equal("20 kills", rt.RuleValueTitle(RuleTranslator.QueryContext, "fl", "20"));
            Assert.Equal("Yes", rt.RuleValueTitle(RuleTranslator.QueryContext, "pw", "1"));
            // password is a YesNo value in the _comrade map, so "0" reads No.
            Assert.Equal("No", rt.RuleValueTitle("-", "password", "0"));
            Assert.Equal("Hard", rt.RuleValueTitle("-", "mode", "2"));
            // A lookup with no entry for the value returns the value unchanged.
            Assert.Equal("7", rt.RuleValueTitle("-", "mode", "7"));
            Assert.Equal("Time Limit", rt.RuleTitle(RuleTranslator.ResultContext, "timelimit"));   // gametype.cfg
            Assert.Equal("30 min", rt.RuleValueTitle(RuleTranslator.ResultContext, "timelimit", "30"));
            Assert.Equal("unknown", rt.RuleTitle("-", "unknown"));

            var none = new RuleTranslator(null);   // no service: empty maps and no game type config
            Assert.Equal("fl", none.RuleTitle("-", "fl"));
            Assert.Equal("20", none.RuleValueTitle("-", "fl", "20"));
        }

        [Fact]
        public void GameTypeConfigGivesDescriptionsArgumentsAndRuleValues()
        {
            // Reads game1's gametype.cfg from its files.
            var cfg = new GameTypeConfig(fx["game1"]);
            Assert.Equal("Pro CTF", cfg.GetDescription("ctf", "pro"));
            Assert.Equal("-mode ctf -pro", cfg.GetExtraArgs("ctf", "pro"));
            // An unknown subtype falls back to the base type's arguments, and an unknown type uses
            // the default line.
            Assert.Equal("-mode ctf", cfg.GetExtraArgs("ctf", "x"));
            Assert.Equal("Deathmatch", cfg.GetDescription("tdm", null));
            Assert.Equal("Yes", cfg.TranslateRuleValue("ff", "1"));
            Assert.Equal("No", cfg.TranslateRuleValue("ff", "false"));
            Assert.Equal("None", cfg.TranslateRuleValue("password", ""));
            Assert.Equal("Set", cfg.TranslateRuleValue("password", "secret"));
            Assert.Equal("Hard", cfg.TranslateRuleValue("skill", "2"));
            // A lookup rule without the value gives the raw value.
            Assert.Equal("9", cfg.TranslateRuleValue("skill", "9"));
            Assert.Equal("Time Limit", cfg.TranslateRule("timelimit"));
            Assert.Equal("100 ms", cfg.TranslateRuleValue("maxping", "100"));
            Assert.Equal("None", cfg.TranslateRuleValue("maxping", ""));
            // An empty title falls back to the rule's name.
            Assert.Equal("nodescription", cfg.TranslateRule("nodescription"));
        }

        [Fact]
        public void ServiceImageCutsTheBandOfAViewOutOfTheTabImage()
        {
            // Hover cuts the bottom 80x40 band, so its middle pixel is blue.
            using (var hover = (Bitmap)ServiceImage.LoadImage(fx["game1"], ServiceImage.ServiceImageView.Hover))
            {
                Assert.Equal(new Size(80, 40), hover.Size);
                Assert.Equal(Color.Blue.ToArgb(), hover.GetPixel(40, 20).ToArgb());
            }
            // game2 has no tab image, so there is nothing to load.
            Assert.Null(ServiceImage.LoadImage(fx["game2"], ServiceImage.ServiceImageView.Normal));
        }

        [Fact]
        public void PathPatternBuildsTheModMapTreeAndPrunesTentativeNodes()
        {
            var pp = new PathPattern();
            // Three alternatives: a folder holding init.con is a mod, a folder holding only
            // readme.txt is a tentative mod, and an .rfa archive anywhere below a mod folder is a
            // map of it.
            pp.Init(fx.Root + "/Games/Game1/Mods",
                @"[/\\](?<mod>[^/\\]+)[/\\]init\.con$|[/\\](?<tmod>[^/\\]+)[/\\]readme\.txt$|[/\\](?<mod>[^/\\]+)[/\\].*[/\\](?<map>[^/\\]+)\.rfa$");
            pp.Find();

            Assert.Equal(new[] { "ModA", "ModC" }, pp.Nodes.Cast<PathNode>().Select(n => n.Name).OrderBy(n => n));   // ModB's tentative node is pruned
            PathNode mod = pp.Nodes.Cast<PathNode>().First(n => n.Name == "ModA");
            Assert.Equal("mod", mod.Type);
            PathNode map = Assert.Single(mod.Children);
            Assert.Equal("Wake", map.Name);
            Assert.Equal("map", map.Type);
            // ScanTime is set once Find has run.
            Assert.NotEqual(TimeSpan.MaxValue, pp.ScanTime);
        }

        [Fact]
        public void PatchInfoIsWrittenAsXmlAndReadBackAndFoundByService()
        {
            var ser = new XmlSerializer(typeof(PatchInfo));
            // The string "77" is read back as the number 77.
            var patch = new PatchInfo(fx["game1:moda"], "ab12", "3", "moda2", "Mod A 2", "77", "http://127.0.0.1/p.zip", null);
            var sw = new StringWriter();
            ser.Serialize(sw, patch);
            var back = (PatchInfo)ser.Deserialize(new StringReader(sw.ToString()));
            Assert.Equal("game1:moda", back.Scope);
            Assert.Equal(77, back.FilePlanetID);
            Assert.Equal("Mod A 2", back.NewVerName);
            ser.Serialize(new StringWriter(), back);   // empty fields, no service

            // back lost its service when read, so only patch matches game1:moda. game1 itself has
            // no patch.
            var patches = new PatchInfoCollection { back, patch };
            Assert.Same(patch, patches.Find(fx["game1:moda"]));
            Assert.Null(patches.Find(fx["game1"]));
        }

        [Fact]
        public void AGameRuleTreeIsWrittenAsXmlAndReadBackAndKeptByItsEditor()
        {
            // Arguments: name, control, origin and comparison.
            var rule = new GameRule("maps", GameRule.ControlType.Listbox, GameRule.RuleOrigin.GameSpecific, "=");
            rule.Children = new[] { new GameRule("ctf", GameRule.ControlType.Checkbox, GameRule.RuleOrigin.Common, "!=") { Value = "1" } };
            var ser = new XmlSerializer(typeof(GameRule));
            var sw = new StringWriter();
            ser.Serialize(sw, rule);
            var back = (GameRule)ser.Deserialize(new StringReader(sw.ToString()));

            Assert.Equal("maps", back.Name);
            Assert.Equal(GameRule.ControlType.Listbox, back.Control);
            GameRule child = Assert.Single(back.Children);
            Assert.Equal("!=", child.Compare);
            // "1" counts as true.
            Assert.True(GameRule.StringToBool(child.Value));
            // Children is read back empty, not null.
            Assert.Empty(child.Children);
            // without a property grid's editor service the editor gives the value back untouched
            Assert.Same(back.Children, new GameRuleArrayEditor(typeof(GameRule[])).EditValue(null, null, back.Children));
        }
    }
}
