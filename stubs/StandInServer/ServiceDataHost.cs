// Part of the stand-in server (see Program.cs). Stands for the service-data server: it answers
// IServiceData (BelbeTia.ServiceSystem) over .NET Remoting, HTTP channel with the binary formatter,
// on a loopback port, at http://127.0.0.1:PORT/ServiceData.rem. The answers are computed from a
// fixture folder: FOLDER/services.xml lists the services (children nested in their parents) with
// their detect and full name/value pairs and their files; the files themselves are in
// FOLDER/files/SERVICE PATH/FILESET/NAME (served by FileHost on FOLDER), and their MD5 hashes are
// computed from them at each call.
//
// <services>
//   <service id="1" type="1" name="game1" known="Game One" time="100">   (type: ServiceType as int)
//     <detect name="findexename" value="game.exe"/>  <full name="fullname" value="..."/>
//     <files fileset="7"><file name="gametype.cfg" downloadtime="1" mandatory="1"/></files>
//     <service id="2" type="2" name="moda" known="Mod A" time="120"/>
//   </service>
// </services>
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Security.Cryptography;
using System.Xml;
using BelbeTia.ServiceSystem;

namespace StandInServer
{
	public class ServiceDataHost : MarshalByRefObject, IServiceData, IDisposable
	{
		public const string ObjectUri = "ServiceData.rem";

		private readonly string folder;
		private HttpServerChannel channel;

		private ServiceDataHost(string folder)
		{
			this.folder = folder;
		}

		/// <summary>Serves the fixture folder's service data on 127.0.0.1:port until disposed.</summary>
		public static ServiceDataHost Start(int port, string folder)
		{
			ServiceDataHost host = new ServiceDataHost(folder);
			Hashtable properties = new Hashtable();
			properties["name"] = "servicedata-" + port;
			properties["port"] = port;
			properties["bindTo"] = "127.0.0.1";
			properties["machineName"] = "127.0.0.1";
			host.channel = new HttpServerChannel(properties, new BinaryServerFormatterSinkProvider());
			ChannelServices.RegisterChannel(host.channel, false);
			RemotingServices.Marshal(host, ObjectUri);
			return host;
		}

		/// <summary>The host lives as long as it is served.</summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public void Dispose()
		{
			RemotingServices.Disconnect(this);
			channel.StopListening(null);
			ChannelServices.UnregisterChannel(channel);
		}

		public ModInfo[] GetModifications(int productID, int distributionID, int[] featureIDs, uint since, int[] parents)
		{
			List<ModInfo> list = new List<ModInfo>();
			foreach (XmlElement e in Services())
			{
				XmlElement parent = e.ParentNode as XmlElement;
				bool isChild = parent != null && parent.Name == "service";
				ModInfo mi = new ModInfo();
				mi.ID = Int(e, "id");
				mi.Unpublished = e.GetAttribute("unpublished") == "1";
				mi.ServiceType = Int(e, "type");
				mi.UniqueName = e.GetAttribute("name");
				mi.KnownName = e.GetAttribute("known");
				mi.ParentID = isChild ? Int(parent, "id") : -1;
				mi.DetectModTime = mi.FullModTime = mi.FileModTime = (uint)Int(e, "time");
				foreach (XmlElement child in e.SelectNodes("service"))
				{
					mi.ChildModTime = Math.Max(mi.ChildModTime, (uint)Int(child, "time"));
				}
				// Top-level services when changed after since; all the children of the parents asked for.
				bool wanted = isChild ? Array.IndexOf(parents, mi.ParentID) >= 0 : Math.Max(mi.DetectModTime, mi.ChildModTime) > since;
				if (wanted)
				{
					list.Add(mi);
				}
			}
			return list.ToArray();
		}

		public DetectInfo[] GetDetection(int[] ids)
		{
			List<DetectInfo> list = new List<DetectInfo>();
			foreach (XmlElement e in Wanted(ids))
			{
				DetectInfo di = new DetectInfo();
				di.ID = Int(e, "id");
				di.ModTime = (uint)Int(e, "time");
				Pairs(e, "detect", out di.Names, out di.Values);
				list.Add(di);
			}
			return list.ToArray();
		}

		public FullInfo[] GetFull(int[] ids)
		{
			List<FullInfo> list = new List<FullInfo>();
			foreach (XmlElement e in Wanted(ids))
			{
				FullInfo fi = new FullInfo();
				fi.ID = Int(e, "id");
				fi.ModTime = (uint)Int(e, "time");
				Pairs(e, "full", out fi.Names, out fi.Values);
				list.Add(fi);
			}
			return list.ToArray();
		}

		public FilesInfo[] GetFiles(int[] ids)
		{
			List<FilesInfo> list = new List<FilesInfo>();
			foreach (XmlElement e in Wanted(ids))
			{
				XmlElement files = e["files"];
				FilesInfo fsi = new FilesInfo();
				fsi.ID = Int(e, "id");
				fsi.ModTime = (uint)Int(e, "time");
				fsi.FilesetVersionID = files == null ? 0 : Int(files, "fileset");
				List<BelbeTia.ServiceSystem.FileInfo> entries = new List<BelbeTia.ServiceSystem.FileInfo>();
				if (files != null)
				{
					foreach (XmlElement f in files.SelectNodes("file"))
					{
						BelbeTia.ServiceSystem.FileInfo fi = new BelbeTia.ServiceSystem.FileInfo();
						fi.Filename = f.GetAttribute("name");
						fi.DownloadTimeInt = Int(f, "downloadtime");
						fi.MandatoryInt = Int(f, "mandatory");
						fi.Filehash = Md5(Path.Combine(Path.Combine(Path.Combine(folder, "files"), ServicePath(e)), fsi.FilesetVersionID + "/" + fi.Filename));
						entries.Add(fi);
					}
				}
				fsi.Files = entries.ToArray();
				list.Add(fsi);
			}
			return list.ToArray();
		}

		private IEnumerable<XmlElement> Services()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(folder, "services.xml"));
			foreach (XmlElement e in doc.SelectNodes("//service"))
			{
				yield return e;
			}
		}

		private IEnumerable<XmlElement> Wanted(int[] ids)
		{
			foreach (XmlElement e in Services())
			{
				if (Array.IndexOf(ids, Int(e, "id")) >= 0)
				{
					yield return e;
				}
			}
		}

		/// <summary>The unique names from the top-level service down, joined by '/'.</summary>
		private static string ServicePath(XmlElement e)
		{
			string path = e.GetAttribute("name");
			for (XmlElement p = e.ParentNode as XmlElement; p != null && p.Name == "service"; p = p.ParentNode as XmlElement)
			{
				path = p.GetAttribute("name") + "/" + path;
			}
			return path;
		}

		private static void Pairs(XmlElement e, string name, out string[] names, out string[] values)
		{
			XmlNodeList pairs = e.SelectNodes(name);
			names = new string[pairs.Count];
			values = new string[pairs.Count];
			for (int i = 0; i < pairs.Count; i++)
			{
				names[i] = ((XmlElement)pairs[i]).GetAttribute("name");
				values[i] = ((XmlElement)pairs[i]).GetAttribute("value");
			}
		}

		private static string Md5(string file)
		{
			if (!File.Exists(file))
			{
				return "";
			}
			using (MD5 md5 = MD5.Create())
			using (FileStream stream = File.OpenRead(file))
			{
				return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
			}
		}

		private static int Int(XmlElement e, string attribute)
		{
			string value = e.GetAttribute(attribute);
			return value.Length == 0 ? 0 : int.Parse(value);
		}
	}
}
