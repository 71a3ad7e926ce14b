/*
 * Keeps ServiceStatus records by ID in a file. The file is read on the first access to Items and
 * written back only when the table is loaded and marked changed. Callers that edit Items must set
 * Changed, or Save writes nothing. ClearCache writes pending edits and then drops the table, so
 * the next access reads the file again.
 */
using System;
using System.IO;
using System.Collections;

using BelbeTia.Core;
using BelbeTia.Core.Diagnostics;
using BelbeTia.ServiceSystem;

namespace BelbeTia.Services
{
	/// <summary>
	/// Lazily loaded on-disk cache of ServiceStatus records keyed by ID.
	/// </summary>
	public class StatusData 
	{
		private string file;
		private Hashtable data;
		private bool changed;

		public StatusData(string f)
		{
			file = f;
			data = null;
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

		public void ClearCache()
		{
			Save();
			data = null;
		}

		public void Load()
		{
			bool status = false;
			try
			{
				// A missing file still reaches the finally block, which starts an empty table.
				if(!File.Exists(file))
				{
					return;
				}
				ServiceStatus[] info = (ServiceStatus[])Serializer.Deserialize(file,typeof(ServiceStatus[]));
				if(info == null)	
				{
					return;
				}
				data = new Hashtable(info.Length);
				foreach(ServiceStatus ss in info)
					data[ss.ID] = ss;
				status = true;
			}
			catch
			{
				Log.Warning("Unable to load service status data from: "+file);
			} 
			finally
			{
				// Any failure resets to an empty table and deletes the unreadable file.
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
				ServiceStatus[] info = new ServiceStatus[data.Count];
				data.Values.CopyTo(info,0);
				Serializer.Serialize(file,info);
				// The flag is cleared only after a successful write, so after a failed save the
				// edits are still pending for the next call.
				changed = false;
			}
			catch
			{
				Log.Error("Unable to save service status data to: "+file);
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
