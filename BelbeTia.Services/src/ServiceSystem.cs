using System;

namespace BelbeTia.ServiceSystem
{
	#region Records

	//---------------------------------------------------------
	// Records of the service-data server
	//---------------------------------------------------------
	//
	// These are the types the client and the service-data server exchange over .NET Remoting, so
	// both sides must load them from the same assembly. They carry enum values as ints (service
	// type, download time, mandatory) because the server does not know the client's enums.
	//

	/// <summary>
	/// A record that belongs to one service, found by the service's ID.
	/// </summary>
	[Serializable]
	public class ServiceKey
	{
		public int				ID;

		public ServiceKey()
		{
			ID = 0;
		}
	}

	/// <summary>
	/// A service record with the time it was last changed on the server; times only grow, so a
	/// record is out of date when the server's time is greater than the one held.
	/// </summary>
	[Serializable]
	public class ServiceMod : ServiceKey
	{
		public uint				ModTime;

		public ServiceMod() : base()
		{
			ModTime = 0;
		}
	}

	/// <summary>
	/// One line of the server's list of changed services: who the service is, whether it was
	/// withdrawn, and when each of its records (detect, full, files, children) last changed.
	/// </summary>
	[Serializable]
	public class ModInfo : ServiceKey
	{
		public bool				Unpublished;
		public int				ServiceType;
		public string			UniqueName;
		public string			KnownName;
		public int				ParentID;

		public uint				DetectModTime;
		public uint				FullModTime;
		public uint				FileModTime;
		public uint				ChildModTime;

		public ModInfo() : base()
		{
			ParentID = -1;
		}
	}

	/// <summary>
	/// The detection parameters of one service, as name/value pairs (Names[i] goes with
	/// Values[i]).
	/// </summary>
	[Serializable]
	public class DetectInfo : ServiceMod
	{
		public string[]			Names;
		public string[]			Values;

		public DetectInfo() : base()
		{
			Names = new string[0];
			Values = new string[0];
		}
	}

	/// <summary>
	/// The descriptive parameters of one service, as name/value pairs (Names[i] goes with
	/// Values[i]).
	/// </summary>
	[Serializable]
	public class FullInfo : ServiceMod
	{
		public string[]			Names;
		public string[]			Values;

		public FullInfo() : base()
		{
			Names = new string[0];
			Values = new string[0];
		}
	}

	/// <summary>
	/// The service files of one service. The files are published together as one fileset; its
	/// version is part of each file's download address.
	/// </summary>
	[Serializable]
	public class FilesInfo : ServiceMod
	{
		public int				FilesetVersionID;
		public FileInfo[]		Files;

		public FilesInfo() : base()
		{
			FilesetVersionID = 0;
			Files = new FileInfo[0];
		}
	}

	/// <summary>
	/// One service file: its name, the MD5 hash of its content (hex), when it is wanted
	/// (DownloadTime as an int) and what it is needed for (Mandatory as an int).
	/// </summary>
	[Serializable]
	public class FileInfo
	{
		public string			Filename;
		public string			Filehash;
		public int				DownloadTimeInt;
		public int				MandatoryInt;

		public FileInfo()
		{
		}
	}

	//---------------------------------------------------------
	#endregion

	#region IServiceData

	/// <summary>
	/// The service-data server, reached through .NET Remoting at the service URL.
	/// </summary>
	public interface IServiceData
	{
		/// <summary>
		/// Lists the services of a product changed after <paramref name="since"/>, and every child
		/// of the services in <paramref name="parents"/>.
		/// </summary>
		ModInfo[] GetModifications(int productID, int distributionID, int[] featureIDs, uint since, int[] parents);

		/// <summary>
		/// Returns the detection parameters of the services with these IDs.
		/// </summary>
		DetectInfo[] GetDetection(int[] ids);

		/// <summary>
		/// Returns the descriptive parameters of the services with these IDs.
		/// </summary>
		FullInfo[] GetFull(int[] ids);

		/// <summary>
		/// Returns the service files of the services with these IDs.
		/// </summary>
		FilesInfo[] GetFiles(int[] ids);
	}

	#endregion
}
