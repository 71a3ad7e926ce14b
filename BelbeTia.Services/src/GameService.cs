using System.IO;
using BelbeTia.Core;

namespace BelbeTia.Services
{
	/// <summary>
	/// Service that represents a game. Its detect data says where to look for it (registry key,
	/// install folder, executable name, store-client folder) and how to find its mods.
	/// </summary>
	public class GameService : Service
	{
		public GameService(ServiceManager sm) : this(null, sm)
		{
		}

		public GameService(string uniqueName, ServiceManager sm) : base(uniqueName, sm)
		{
			SetServiceType(ServiceType.Game);
		}

		/// <summary>
		/// Factory method, as every class derived from Service has.
		/// </summary>
		public static GameService Create(string uniqueName, ServiceManager sm)
		{
			return new GameService(uniqueName, sm);
		}

		/// <summary>
		/// The folder of the game's executable, or null while it has not been found.
		/// </summary>
		public override string GetTopPath()
		{
			if (Util.IsEmpty(FullFilePath))
			{
				return null;
			}
			return Path.GetDirectoryName(FullFilePath);
		}
	}
}
