using System;
using System.IO;
using System.Collections;

using BelbeTia.Core;
using BelbeTia.Core.Diagnostics;
using BelbeTia.ServiceSystem;

namespace BelbeTia.Services
{
	/// <summary>
	/// Lazily loaded on-disk cache of the known services (KnownService records keyed by ID),
	/// saved together with the time of the newest change the server has listed.
	/// </summary>
	public class KnownData 
	{
		/// <summary>
		/// What the cache file holds.
		/// </summary>
		[Serializable]
		public class Contents
		{
			public uint				LastUpdateTime;
			public KnownService[]	Services;
		}

		private string file;
		private Hashtable data;
		private uint lastUpdateTime;
		private bool changed;

		public KnownData(string f)
		{
			file = f;
			data = null;
			lastUpdateTime = 0;
			changed = false;
		}

		public Hashtable Items
		{
			get
			{
				if(data==null)	Load();
				return data;
			}
		}

		/// <summary>
		/// The newest mod time the server has listed; the next request asks for changes after it.
		/// </summary>
		public uint LastUpdateTime
		{
			get
			{
				if(data==null)	Load();
				return lastUpdateTime;
			}
			set
			{
				if(data==null)	Load();
				if(lastUpdateTime != value)	changed = true;
				lastUpdateTime = value;
			}
		}

		public void ClearCache()
		{
			Save();
			// a table that could not be written stays loaded
			if(!changed)
				data = null;
		}

		public void Load()
		{
			bool status = false;
			try
			{
				if(!File.Exists(file))
				{
					return;
				}
				Contents contents = (Contents)Serializer.Deserialize(file,typeof(Contents));
				if(contents == null || contents.Services == null)	
				{
					return;
				}
				data = new Hashtable(contents.Services.Length);
				foreach(KnownService ks in contents.Services)
					data[ks.ID] = ks;
				lastUpdateTime = contents.LastUpdateTime;
				status = true;
			}
			catch
			{
				Log.Warning("Unable to load known service data from: "+file);
			} 
			finally
			{
				// Any failure resets to an empty table from time 0 and deletes the unreadable file.
				if(status == false)
				{
					try
					{
						data = new Hashtable();
						lastUpdateTime = 0;
						if(File.Exists(file))
							File.Delete(file);
					}
					catch
					{}
				}
			}
		}

		public void Save()
		{
			if(data == null)		
				return;	// nothing loaded, nothing to save
			if(!changed)			
				return;	// only save if changed
			try
			{
				Contents contents = new Contents();
				contents.LastUpdateTime = lastUpdateTime;
				contents.Services = new KnownService[data.Count];
				data.Values.CopyTo(contents.Services,0);
				Serializer.Serialize(file,contents);
				changed = false;
			}
			catch
			{
				Log.Error("Unable to save known service data to: "+file);
			}
		}

		public bool IsLoaded
		{
			get { return !(data==null); }
		}

		public bool Changed
		{
			get { return changed; }
			set { changed = value; }
		}
	}
}
