/*
 * Resolves a relative path to an existing file, checking the data root before the assets root, so
 * a data-root copy takes precedence.
 */
using System.IO;

namespace BelbeTia.Core
{
    /// <summary>
    /// Helper class for finding location of files
    /// </summary>
    public class Files
    {
        public Files()
        { }

        public static string Find(string path)
        {
            string fullPath = Path.Combine(Information.DataRoot, path);

            if (File.Exists(fullPath))
            {
                return fullPath;
            }

            fullPath = Path.Combine(Information.AssetsRoot, path);

            if (File.Exists(fullPath))
            {
                return fullPath;
            }

            // A missing file yields an empty string, not null.
            return string.Empty;
        }
    }
}
