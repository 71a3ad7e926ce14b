/*
 * Checks sound playback, the sound action, the single-instance handshake and the crash dialog. The
 * constructor points WINMM_TRACE at a file in a fresh temp folder. Wave writes small wave files
 * into that folder. Played reads the paths listed in the trace file and then deletes it, so each
 * assertion sees only the sounds played since the previous call. The handshake test pairs two
 * SingleProgramInstance objects in this process and then starts a child program. The dialog test
 * clicks the expand and collapse buttons and measures the form's height.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BelbeTia.Core;
using BelbeTia.Core.Reactions;
using Xunit;

namespace BelbeTia.Tests
{
    /// <summary>
    /// Sounds, the sound reaction, the single running instance and the crash dialog. Sounds reach the
    /// winmm stand-in (stubs/winmm), which lists each sound it played in the file named by WINMM_TRACE.
    /// </summary>
    public class DesktopTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's files apart, because xUnit builds a new
        /// instance of the class for every test.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "desktop-" + Guid.NewGuid().ToString("N"));
        private readonly string trace;

        public DesktopTests()
        {
            Directory.CreateDirectory(dir);
            trace = Path.Combine(dir, "played.txt");
            // The variable is process-wide, so any sound played in the process during the test is
            // listed in this test's trace file.
            Environment.SetEnvironmentVariable("WINMM_TRACE", trace);
        }

        public void Dispose()
        {
            // Undoes the process-wide setting made in the constructor before the folder that held
            // the trace file is removed.
            Environment.SetEnvironmentVariable("WINMM_TRACE", null);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Creates any subfolders in the relative path, such as "Default" in "Default/Login.wav",
        /// and returns the full path, which is the form the trace file lists.
        /// </summary>
        private string Wave(string relative)
        {
            string file = Path.Combine(dir, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var w = new BinaryWriter(File.Create(file));
            // Tags are written as char arrays, not strings, because BinaryWriter puts a length
            // prefix before a string. Ints and shorts are written little-endian.
            w.Write("RIFF".ToCharArray()); w.Write(36); w.Write("WAVEfmt ".ToCharArray());
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            // The data chunk has length zero, so the file holds a header and no samples.
            w.Write("data".ToCharArray()); w.Write(0);
            // Closing flushes the header and releases the file so the player can open it.
            w.Close();
            return file;
        }

        private string[] Played()
        {
            // A missing trace file means nothing was played since the last read.
            string[] played = File.Exists(trace) ? File.ReadAllLines(trace) : new string[0];
            // File.Delete does not throw when the file is absent, so the next call starts from an
            // empty list either way.
            File.Delete(trace);
            return played;
        }

        [Fact]
        public void SoundsPlayByThemeAndLocationUnlessMuted()
        {
            string login = Wave("Default/Login.wav");
            Wave("Default/Alert.wav");
            string alert = Wave("alert.wav");
            var sounds = new Sounds { ThemeRoot = dir };
            sounds.Add("Login", "Logging in", null, false);
            sounds.Add("Alert", "An alert", alert, false);
            sounds.Add("Quiet", "A muted sound", null, true);
            // Quiet's file is created only after Quiet is added, and Preview below still plays it.
            Wave("Default/Quiet.wav");

            // Login has no location, so it is found as Default/Login.wav under ThemeRoot. Alert's
            // own location wins over Default/Alert.wav. Quiet is muted by itself and Unknown was
            // never added, so only two paths are traced, in play order.
            sounds.Play("Login");
            sounds.Play("Alert");
            sounds.Play("Quiet");
            sounds.Play("Unknown");
            Assert.Equal(new[] { login, alert }, Played());

            // The list-wide mute silences Play, but Preview below still plays Quiet even though
            // Quiet is also muted by itself.
            sounds.Muted = true;
            sounds.Play("Login");
            Assert.Empty(Played());
            sounds.Preview("Quiet");
            Assert.Equal(new[] { Path.Combine(dir, "Default/Quiet.wav") }, Played());
        }

        [Fact]
        public void SavedSoundConfigurationLoadsIntoRegisteredSoundsOnly()
        {
            string file = Path.Combine(dir, "sounds.xml");
            var saved = new Sounds { Theme = "Night", Muted = true };
            saved.Add("Login", "Logging in", "login.wav", true);
            saved.Add("Extra", "Not registered where it is loaded", "extra.wav", false);
            // The saved file carries the theme, the list-wide mute, and each sound's location and
            // mute flag.
            saved.Save(file);

            var loaded = new Sounds();
            loaded.Add("Login", "Logging in", null, false);
            // Load fills in only sounds already added here, so the saved "Extra" entry is ignored
            // rather than created.
            loaded.Load(file);

            Assert.Equal("Night", loaded.Theme);
            Assert.True(loaded.Muted);
            // The file's location and mute flag replace the null location and false passed to Add.
            Assert.Equal("login.wav", loaded["Login"].Location);
            Assert.True(loaded["Login"].Muted);
            Assert.False(loaded.Contains("Extra"));
        }

        [Fact]
        public void ActionSoundPlaysItsFileUnlessSoundsAreSuppressed()
        {
            var action = new ActionSound { SoundFile = Wave("ding.wav") };
            action.Execute(new Event());
            Assert.Equal(new[] { action.SoundFile }, Played());

            // SuppressSounds is static, so the finally block restores it even when an assertion
            // fails, leaving other tests able to play.
            ActionSound.SuppressSounds = true;
            try
            {
                action.Execute(new Event());
                Assert.Empty(Played());
            }
            finally
            {
                ActionSound.SuppressSounds = false;
            }

            // actions of the same file, in any case, are one in a set
            var set = new System.Collections.Generic.HashSet<ActionSound> { action, new ActionSound { SoundFile = action.SoundFile.ToUpperInvariant() } };
            // The upper-cased path counts as the same action, so SoundFile equality ignores case.
            Assert.Single(set);
            // Two actions with no SoundFile give the same hash, so a missing file still hashes
            // consistently.
            Assert.Equal(new ActionSound().GetHashCode(), new ActionSound().GetHashCode());
        }

        [Fact]
        public void SecondInstanceHandsItsCommandLineToTheFirst()
        {
            // A fresh id per run keeps this test clear of any other instance using the same name.
            string id = "desktop" + Guid.NewGuid().ToString("N");
            using (var window = new Form())
            using (var first = new SingleProgramInstance())
            {
                string received = null;
                Assert.True(first.SetFirstInstance(id));
                first.DataReceived += (sender, e) => received = e.Data;
                // The handle overload records which window the first instance reports to later
                // instances.
                first.SetFirstInstance(window.Handle);

                using (var second = new SingleProgramInstance())
                {
                    Assert.False(second.SetFirstInstance(id));
                    Assert.Equal(window.Handle, second.RaiseOtherProcess("cmd"));
                }
                Assert.Equal("cmd", received);
            }

            // A program whose first instance is disposed right after it starts keeps running (the
            // listener may be going into its wait or already waiting: tried several times).
            int exitCode;
            // The child program claims and disposes 20 instances with ids id+0 to id+19, sleeps
            // 500 ms, then prints "running". That exact output with exit code 0 shows the process
            // was not brought down in the meantime.
            string output = ChildProgram.Run(dir, "class P { static void Main() { for (int i = 0; i < 20; i++) " +
                "using (var early = new BelbeTia.Core.SingleProgramInstance()) early.SetFirstInstance(\"" + id + "\" + i); " +
                "System.Threading.Thread.Sleep(500); System.Console.Write(\"running\"); } }", "", out exitCode);
            Assert.Equal("running", output);
            Assert.Equal(0, exitCode);
        }

        [Fact]
        public void CrashNotifyFormShowsAndHidesItsDetails()
        {
            using (var form = new CrashNotifyForm("It stopped.", "More about it.", "the dump"))
            {
                form.Show();
                // Controls are looked up by their names in the form's top-level collection.
                Control status = form.Controls["richTextBoxStatus"];
                Control details = form.Controls["richTextBoxCrashDetails"];
                // The status box holds both the message and the extra text. The third argument
                // goes only to the details box.
                Assert.Contains("It stopped.", status.Text);
                Assert.Contains("More about it.", status.Text);
                Assert.Equal("the dump", details.Text);
                Assert.False(details.Visible);
                int collapsed = form.Height;

                ((Button)form.Controls["buttonShowDetails"]).PerformClick();
                Assert.True(details.Visible);
                // Showing the details grows the form by exactly 400 pixels, and hiding them
                // restores the height measured while collapsed.
                Assert.Equal(collapsed + 400, form.Height);

                ((Button)form.Controls["buttonHideDetails"]).PerformClick();
                Assert.False(details.Visible);
                Assert.Equal(collapsed, form.Height);
            }
        }
    }
}
