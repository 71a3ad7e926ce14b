/*
 * Tests the settings storage of Core against real files. Each test gets a fresh temporary folder,
 * set as Information.DataRoot in the constructor and deleted with everything under it in Dispose.
 * The tests check that XmlFileStorageHandler round-trips plain, escaped, object and encrypted
 * values, and that it keeps pending changes while the file is locked. They also check that
 * OptionsBase subclasses are notified only of changes made through themselves, and that Track adds
 * counts and durations into a per-path tracking.xml.
 */
using System;
using System.IO;
using System.Xml;
using BelbeTia.Core;
using BelbeTia.Core.Configuration;
using BelbeTia.Core.Diagnostics;
using Xunit;

namespace BelbeTia.Tests
{
    // Information.DataRoot is process-wide: tests that set it share this collection.
    [Collection("Information.DataRoot")]
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance has its own
        /// folder with a plain file name.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "cfg" + Guid.NewGuid().ToString("N"));

        public ConfigurationTests()
        {
            Directory.CreateDirectory(root);
            // Settings.Write and Track.Write place their files under this root, so the reads at
            // 711 and 724 only find them because of this line.
            Information.DataRoot = root;
        }

        public void Dispose() { Directory.Delete(root, true); }

        string Uri(string file) { return new Uri(Path.Combine(root, file)).AbsoluteUri; }

        public class Window { public int Width; public string Title; }

        /// <summary>
        /// Key and ProfileID are fixed; the settable Path chooses the subfolder, and 724 reads
        /// p2/tracking.xml for Path "p2".
        /// </summary>
        class Context : ISettingContext
        {
            public string Key { get { return "Chat"; } }
            public string Path { get; set; }
            public string ProfileID { get { return "7"; } }
        }

        /// <summary>
        /// The path is chosen per instance, so two instances with the same path share a file and
        /// one with another path does not; 701 reads the default 50 before any set.
        /// </summary>
        class ChatOptions : OptionsBase
        {
            public static readonly Setting VolumeSetting = new Setting("Chat.Sounds.Volume", 50);
            readonly string path;
            public ChatOptions(string path) { this.path = path; }
            public override string Key { get { return "Chat"; } }
            public override string Path { get { return path; } }
            public override string ProfileID { get { return "7"; } }
            public int Volume { get { return (int)GetSetting(VolumeSetting); } set { SetSetting(VolumeSetting, value); } }
        }

        [Fact]
        public void XmlFileStoreKeepsValuesOfEachKind()
        {
            var h = new XmlFileStorageHandler(Uri("settings.xml"));
            // The dotted name is expected to become nested sections Chat and Sounds holding data
            // with key Volume, as the XPath at 655 checks.
            h.Write("Chat.Sounds.Volume", typeof(int), 42, SettingSecurity.None);
            // Angle brackets, both quote kinds and an ampersand check escaping both when writing
            // and when reading back.
            h.Write("Chat.Name", typeof(string), "<b>\"Tom\" & 'Jo'</b>", SettingSecurity.None);
            h.Write("Main.Window", typeof(Window), new Window { Width = 640, Title = "a<b" }, SettingSecurity.None);
            // Two checks follow: 656 requires the plain text to appear nowhere in the file, and
            // 664 requires that reading with Encrypt gives it back.
            h.Write("Account.Password", typeof(string), "s3cret<&>", SettingSecurity.Encrypt);
            h.Flush();

            var doc = new XmlDocument();
            doc.Load(Path.Combine(root, "settings.xml"));
            Assert.Equal("42", doc.SelectSingleNode("/configuration/section[@name='Chat']/section[@name='Sounds']/data[@key='Volume']").InnerText);
            Assert.DoesNotContain("s3cret", doc.OuterXml);

            // A new handler reads only from the file, so these asserts test what Flush wrote, not
            // values held in memory.
            var r = new XmlFileStorageHandler(Uri("settings.xml"));
            Assert.Equal(42, r.Read("Chat.Sounds.Volume", typeof(int), SettingSecurity.None));
            Assert.Equal("<b>\"Tom\" & 'Jo'</b>", r.Read("Chat.Name", typeof(string), SettingSecurity.None));
            var w = (Window)r.Read("Main.Window", typeof(Window), SettingSecurity.None);
            Assert.Equal(640, w.Width);
            Assert.Equal("a<b", w.Title);
            Assert.Equal("s3cret<&>", r.Read("Account.Password", typeof(string), SettingSecurity.Encrypt));
        }

        /// <summary>
        /// FileShare.None makes any other open fail while the stream lives; FileMode.Open needs the
        /// file, which the flush at 674 creates.
        /// </summary>
        FileStream Lock(string file) { return new FileStream(Path.Combine(root, file), FileMode.Open, FileAccess.ReadWrite, FileShare.None); }

        [Fact]
        public void ALockedFileIsNeitherReplacedNorLeftWithoutThePendingChanges()
        {
            var h = new XmlFileStorageHandler(Uri("locked.xml"));
            h.Write("a", typeof(int), 1, SettingSecurity.None);
            h.Flush();

            // This handler's first Write happens while the file is locked, before it has read
            // anything.
            var later = new XmlFileStorageHandler(Uri("locked.xml"));
            using (Lock("locked.xml"))
                later.Write("b", typeof(int), 2, SettingSecurity.None);
            later.Flush();   // not yet read: nothing written
            // The file still holds a=1, so the flush at 679 did not replace it with a file holding
            // only b.
            Assert.Equal(1, new XmlFileStorageHandler(Uri("locked.xml")).Read("a", typeof(int), SettingSecurity.None));

            later.Write("c", typeof(int), 3, SettingSecurity.None);   // read now, and kept with b
            using (Lock("locked.xml"))
                later.Flush();   // cannot write: the changes stay pending
            // Once the lock is released, this flush writes a, b and c together; 687 to 689 check
            // that a from the file survived beside both pending values.
            later.Flush();
            var r = new XmlFileStorageHandler(Uri("locked.xml"));
            Assert.Equal(1, r.Read("a", typeof(int), SettingSecurity.None));
            Assert.Equal(2, r.Read("b", typeof(int), SettingSecurity.None));
            Assert.Equal(3, r.Read("c", typeof(int), SettingSecurity.None));
        }

        [Fact]
        public void OptionsAreToldOfTheirOwnChangesOnly()
        {
            // mine and other share path p1 while elsewhere uses p3, so a set through other must
            // not raise mine's PropertyChanged even on the same file.
            var mine = new ChatOptions("p1");
            var other = new ChatOptions("p1");
            var elsewhere = new ChatOptions("p3");
            var changed = new System.Collections.Generic.List<string>();
            mine.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.Equal(50, mine.Volume);
            other.Volume = 70;
            elsewhere.Volume = 60;
            Assert.Empty(changed);
            mine.Volume = 80;
            Assert.Equal(new[] { "Volume" }, changed);
            Assert.Equal(80, mine.Volume);
            Assert.Equal(60, elsewhere.Volume);

            // A new handler then reads 80 from p1's file: mine's set at 705 came after other's 70.
            Settings.Write();
            var r = new XmlFileStorageHandler(Uri(Path.Combine("p1", Information.SettingFileName)));
            Assert.Equal(80, r.Read("Chat.Sounds.Volume", typeof(int), SettingSecurity.None));
        }

        [Fact]
        public void TrackAccumulatesCountsAndDurations()
        {
            var c = new Context { Path = "p2" };
            // Two Counts and a Duration on one name give COUNT 3 at 725, so the test expects a
            // Duration to add one to the count too (1 + 1 + 1), and TOTAL to hold the 90 seconds.
            Track.Count("Chat.Open", c);
            Track.Count("Chat.Open", c);
            Track.Duration("Chat.Open", TimeSpan.FromSeconds(90), c);
            Track.Write();

            var r = new XmlFileStorageHandler(Uri(Path.Combine("p2", "tracking.xml")));
            Assert.Equal(3, r.Read("Chat.Open COUNT", typeof(int), SettingSecurity.None));
            Assert.Equal(TimeSpan.FromSeconds(90), r.Read("Chat.Open TOTAL", typeof(TimeSpan), SettingSecurity.None));
        }
    }
}
