using System;
using System.IO;
using System.Collections;

using BelbeTia.Core;
using BelbeTia.Core.Diagnostics;
using BelbeTia.ServiceSystem;

namespace BelbeTia.Services
{
	/// <summary>
	/// Lazily loaded on-disk cache of DetectInfo records keyed by ID.
	/// </summary>
	public class DetectData 
	{
		private string file;
		private Hashtable data;
		private bool changed;

		public DetectData(string f)
		{
			file = f;
			data = null;
			changed = false;
		}

		public Hashtable Items
		{
			get
			{
				// A failed load still leaves an empty table, so Items does not return null after
				// the first access.
				if(data==null)	Load();
				return data;
			}
		}

		public void ClearCache()
		{
			// Unsaved changes are written out before the cached table is dropped; a table that
			// could not be written stays, so that a later Save writes it.
			Save();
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
					// No record on disk, no loaded data either.
					return;
				}
				DetectInfo[] info = (DetectInfo[])Serializer.Deserialize(file,typeof(DetectInfo[]));
				if(info == null)	
				{
					// cannot load data, return
					return;
				}
				data = new Hashtable(info.Length);	// use size of data array
				foreach(DetectInfo di in info)
					data[di.ID] = di;
				status = true;
			}
			catch
			{
				Log.Warning("Unable to load detect service data from: "+file);
			} 
			finally
			{
				// Any failure, including a null result, resets to an empty table and deletes the
				// unreadable file so the next load starts clean.
				if(status == false)
				{
					try
					{
						data = new Hashtable();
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
				DetectInfo[] info = new DetectInfo[data.Count];
				data.Values.CopyTo(info,0);
				Serializer.Serialize(file,info);
				// Changed is cleared only after a successful write, so a failed save is retried on
				// the next call.
				changed = false;
			}
			catch
			{
				Log.Error("Unable to save detect service data to: "+file);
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
