using System.Configuration;

namespace BelbeTia.Core
{
	/// <summary>
	/// The package of the running client. Its mode is read from the application's settings
	/// (appSettings key "GamePackage.Mode"); the usage counters are kept per mode.
	/// </summary>
	public static class GamePackage
	{
		public static string Mode
		{
			get { return ConfigurationManager.AppSettings["GamePackage.Mode"] ?? string.Empty; }
		}
	}
}
