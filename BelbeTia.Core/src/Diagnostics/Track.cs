/*
 * Records feature usage as entries in one shared static Settings store, keyed by the feature name
 * plus a suffix, and writes settings out on request. Count adds a " COUNT" entry of 1; Duration
 * adds the span under " TOTAL" and a count alongside it, so totals and counts can be paired.
 */
using System;
using BelbeTia.Core.Configuration;

namespace BelbeTia.Core.Diagnostics
{
    public sealed class Track
    {
        // The usage counters are kept in a file of their own, beside each context's settings file.
        private static Settings tracking = new Settings("tracking.xml");

        public Track()
        {
        }

        static public void Count(string featureKey, ISettingContext c)
        {
            // For example, Count("Print", c) adds a Setting named "Print COUNT" with value 1.
            tracking.Add(new Setting(featureKey + " COUNT", 1), c);
        }

        static public void Duration(string featureKey, TimeSpan duration, ISettingContext c)
        {
            tracking.Add(new Setting(featureKey + " TOTAL", duration), c);
            tracking.Add(new Setting(featureKey + " COUNT", 1), c);
        }

        static public void Log(string featureKey, ISettingContext c)
        {
            // Appends the current GamePackage.Mode to the key, then counts it.
            Count(featureKey + GamePackage.Mode, c);
        }

        static public void Write()
        {
            Settings.Write();
        }
    }
}
