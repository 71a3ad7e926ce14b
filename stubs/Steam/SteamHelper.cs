// Stand-in for the folders of the third-party store client (its install folder and its
// per-account applications folder), which the real helper reads from that client's registry
// entries on Windows. Here they come from the application's settings (app.config appSettings
// "SteamHelper.SteamInstallDir" and "SteamHelper.SteamAppAccountDir"); null when unset.
using System.Configuration;

namespace BelbeTia.Core.Win32
{
	public static class SteamHelper
	{
		/// <summary>The store client's install folder, or null when unknown.</summary>
		public static string SteamInstallDir
		{
			get { return ConfigurationManager.AppSettings["SteamHelper.SteamInstallDir"]; }
		}

		/// <summary>The folder of the applications of the logged-in account, or null when unknown.</summary>
		public static string SteamAppAccountDir
		{
			get { return ConfigurationManager.AppSettings["SteamHelper.SteamAppAccountDir"]; }
		}
	}
}
