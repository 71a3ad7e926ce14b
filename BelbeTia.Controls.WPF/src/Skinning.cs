/*
 * Manages skins, each a subdirectory of Data\Skins under the assets root, and applies the chosen
 * skin's XAML resources. Setting CurrentName checks that the directory exists, then UpdateSkin
 * reloads the "<scope>Resources.xaml" file into the application and every registered open window
 * before SkinChanged is raised. basecounts records, for the application and each window, how many
 * merged dictionaries it had before skinning, so each reload removes only the skin dictionaries
 * added after them. A window takes part only after RegisterWindow or CreateWindow. LoadImage looks
 * for files in the current skin, then in Default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Windows.Resources;
using BelbeTia.Core;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Controls.WPF
{
    public class Skinning
    {

        private static string current;
        private static EventHandler skinChangedHandler;
        /// <summary>
        /// Keys are the Application and the registered Windows; values are the merged-dictionary
        /// counts to keep. Entries for closed windows are removed.
        /// </summary>
        private static Hashtable basecounts = new Hashtable();

        public static event EventHandler SkinChanged
        {
            // Synchronized static accessors lock on the Skinning type while they change the
            // handler list.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                skinChangedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                skinChangedHandler -= value;
            }
        }

        static Skinning()
        {
            // Any exception here, such as from a null Application.Current, is swallowed, so the
            // type still initializes.
            try
            {
                // Starting from empty makes the first assignment differ from current, so it is
                // applied.
                current = "";
                string skin = ConfigurationSettings.AppSettings["Skinning.Default"];
                if (string.IsNullOrEmpty(skin))
                {
                    skin = "Default";
                }
                // Stored before CurrentName is set, because applying a skin reads this count in
                // UpdateSkin.
                basecounts[Application.Current] = Application.Current.Resources.MergedDictionaries.Count;
                CurrentName = skin;
                // If the configured skin directory is missing, the setter leaves current
                // unchanged, so Default is tried instead.
                if ((CurrentName != skin) || string.IsNullOrEmpty(CurrentName))
                {
                    CurrentName = "Default";
                }
            }
            catch
            {
            }
        }


        public static string CurrentName
        {
            get
            {
                return Skinning.current;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                if (value == Skinning.current)
                {
                    return;
                }

                Log.Info("Switching to Skin: " + value);
                string path = Path.Combine(Skinning.CurrentRoot, value);
                // Only an existing directory is accepted; an unknown name is ignored, leaving only
                // the log entry above.
                if (!Skinning.IsValidSkinDirectory(path))
                {
                    return;
                }
                // The crash handler and the resources get the new name first, and listeners are
                // told last.
                Skinning.current = value;
                BelbeTia.Core.CrashHandler.Skin = Skinning.current;
                Skinning.UpdateSkin();
                Skinning.OnSkinChanged();
            }
        }

        public static string CurrentRoot
        {
            get
            {
                return Path.Combine(BelbeTia.Core.Information.AssetsRoot, "Data\\Skins");
            }
        }

        public static string CurrentFullPath
        {
            get
            {
                return Path.Combine(Skinning.CurrentRoot, Skinning.current);
            }
        }

        public static string DefaultFullPath
        {
            get
            {
                return Path.Combine(Skinning.CurrentRoot, "Default");
            }
        }

        /// <summary>
        /// Names of all skin directories, in the order the file system returns them; a missing root
        /// throws DirectoryNotFoundException.
        /// </summary>
        public static List<string> SkinList
        {
            get
            {
                List<string> names = new List<string>();
                DirectoryInfo dirInfo = new DirectoryInfo(Skinning.CurrentRoot);
                DirectoryInfo[] dirs = dirInfo.GetDirectories();
                foreach (DirectoryInfo dir in dirs)
                {
                    names.Add(dir.Name);
                }

                return names;
            }
        }



        private static bool IsValidSkinDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                return false;
            }

            return true;
        }

        public static object LoadXamlObject(string file)
        {
            string path = Path.Combine(Skinning.CurrentFullPath, file);
            try
            {
                // A missing file returns null without logging, so a scope without its own
                // resources file just gets no skin dictionary.
                if (File.Exists(path))
                {
                    using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        ParserContext context = new ParserContext();
                        // The trailing backslash makes the skin directory the base, so relative
                        // URIs inside the XAML resolve to files in the skin.
                        context.BaseUri = new Uri(Skinning.CurrentFullPath + '\\');
                        return XamlReader.Load(stream, context);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Format("Error reading xaml file: {0}", path), e);
                Skinning.displayInnerMostException(path, e);
            }
            return null;
        }

        public static void NextSkin()
        {
            List<string> skinList = Skinning.SkinList;
            // IndexOf gives -1 when the current name isn't listed, so the first skin is chosen.
            // With skins Default and Dark and Dark current, index 2 wraps to 0. With no skin
            // directories, skinList[0] throws.
            int index = skinList.IndexOf(Skinning.CurrentName);
            index++;
            if(index >= skinList.Count)
                index = 0;
            Skinning.CurrentName = skinList[index];
        }

        public static void RegisterWindow(Window w)
        {
            if (w == null)
            {
                return;
            }
            w.Closed += w_Closed;
            // Counted before any skin dictionary is added, so the window's own dictionaries are
            // kept on every reload.
            basecounts[w] = w.Resources.MergedDictionaries.Count;
            Skinning.loadSkinResources(w.Resources, getScope(w), (int)basecounts[w]);
        }

        public static Window CreateWindow(Type t, object[] args)
        {
            // A null args array selects the parameterless constructor.
            Window window = (Window)Activator.CreateInstance(t, args);
            RegisterWindow(window);
            return window;
        }

        public static Window CreateWindow(Type t)
        {
            return CreateWindow(t, null);
        }

        public static BitmapImage LoadImage(string path)
        {
            return Skinning.LoadImage(path, false);
        }

        public static BitmapImage LoadImage(string path, bool assert)
        {
            string currentDirectory = Environment.CurrentDirectory;
            // Relative paths resolve against the current skin directory, or against Default when
            // the file isn't there. The process-wide working directory is restored before
            // returning.
            Environment.CurrentDirectory = CurrentFullPath;
            if (!File.Exists(path))
            {
                Environment.CurrentDirectory = DefaultFullPath;
            }

            BitmapImage img = null;
            if (!String.IsNullOrEmpty(path) && File.Exists(path))
            {
                try
                {
                    img = new BitmapImage();
                    img.BeginInit();
                    img.UriSource = new Uri(Path.GetFullPath(path));
                    img.EndInit();
                }
                catch { }
            }

            // Errors while setting up the bitmap are swallowed above; only a null result is
            // reported, and only when assert is set.
            if(assert && img == null)
            {
                Log.Warning("Unable to load image: " + Path.GetFullPath(path));
            }

            Environment.CurrentDirectory = currentDirectory;
            return img;
        }


        protected static void OnSkinChanged()
        {
            if (skinChangedHandler == null)
            {
                return;
            }
            // Raised with a null sender, since the event is static.
            skinChangedHandler(null, EventArgs.Empty);
        }

        private static string getScope(object o)
        {
            // Keeps the type name after the last dot: a window of type App.Views.MainWindow gets
            // scope MainWindow and loads MainWindowResources.xaml.
            string str = o.GetType().ToString();
            str = str.Remove(0, str.LastIndexOf('.') + 1);
            return str;
        }

        public static void UpdateSkin()
        {
            // The application always uses the scope Application, so its file is
            // ApplicationResources.xaml.
            Skinning.loadSkinResources(Application.Current.Resources, "Application", (int)basecounts[Application.Current]);
            foreach (Window window in Application.Current.Windows)
            {
                // Windows that were never registered have no entry and are left alone.
                if (basecounts.Contains(window))
                {
                    Skinning.loadSkinResources(window.Resources, getScope(window), (int)basecounts[window]);
                }
            }
        }

        private static void w_Closed(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window == null)
            {
                return;
            }
            // Dropping the entry keeps the table from holding on to closed windows.
            basecounts.Remove(window);
        }

        private static void loadSkinResources(ResourceDictionary rd, string scope, int start)
        {
            // BeginInit and EndInit batch the removals and the addition into one update.
            rd.BeginInit();
            // Removes every dictionary from index start onward, which are the previous skin's. A
            // window with two own dictionaries has start 2, so index 2 is cleared and removed
            // until the count is back to 2.
            while (rd.MergedDictionaries.Count != start)
            {
                rd.MergedDictionaries[start].Clear();
                rd.MergedDictionaries.RemoveAt(start);
            }
            // If the new skin has no such file or it fails to load, the scope keeps only its own
            // dictionaries.
            ResourceDictionary item = Skinning.LoadXamlObject(scope + "Resources.xaml") as ResourceDictionary;
            if (item != null)
            {
                rd.MergedDictionaries.Add(item);
            }
            rd.EndInit();
        }

        private static void displayInnerMostException(string path, Exception e)
        {
            string displayErrors = ConfigurationSettings.AppSettings["Skinning.DisplayErrors"];
            // The dialog is shown only when the setting is exactly "True", the text of
            // bool.TrueString; any other value or a missing setting stays silent.
            if (displayErrors != bool.TrueString)
            {
                return;
            }
            StringBuilder builder = new StringBuilder();
            StringCollection messages = new StringCollection();
            Exception exception = e;
            messages.Add(exception.Message);
            // Messages are gathered outermost first and appended in reverse, so the innermost
            // cause is listed first.
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
                messages.Add(exception.Message);
            }
            builder.Append(string.Format("Error loading file: {0}", path));
            builder.Append(Environment.NewLine);
            builder.Append(Environment.NewLine);
            for (int i = messages.Count - 1; i >= 0; i--)
            {
                builder.Append("- ");
                builder.Append(messages[i]);
                builder.Append(Environment.NewLine);
            }
            MessageBox.Show(builder.ToString(), "Error loading skin file", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
    }
}
