namespace BelbeTia.Services 
{
	using System;
	using System.Collections;
	using System.IO;
	using BelbeTia.Core;
	using BelbeTia.Core.Diagnostics;
	using BelbeTia.ServiceSystem;
	/// <summary>
	/// The files data class represents a locally cached 
	/// information file about service files such as minidumps
	/// or log files.  Save must be called to write changes
	/// to disk.
	/// </summary>
	public class FilesData
	{
		private string file;
		private Hashtable data;
		private bool changed;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="f"></param>
		public FilesData(
			string f
			) 
		{
			file = f;
			data = null;
			changed = false;
		}
		
		/// <summary>
		/// Returns data as a Hashtable with lazy-loaded content.
		/// </summary>
		public Hashtable Items
		{
			get
			{
				// Lazy load: the first access reads the file from disk.
				if (data == null)
				{
					Load();
				}

				return data;
			}
		}

		/// <summary>
		/// Clears the cache in the event that
		/// another source has updated it.
		/// </summary>
		public void ClearCache()
		{
			// be nice and save any changes; a table that could not be written stays loaded
			Save();

			if (!changed)
				data = null;
		}

		/// <summary>
		/// Loads file data from disk.
		/// </summary>
		public void Load()
		{
			bool loaded = false;
			
			try
			{
				// Load from disk.
				if (File.Exists(file))
				{
					FilesInfo[] svcs = (FilesInfo[])Serializer.Deserialize(file, typeof(FilesInfo[]));

					if (svcs == null)
					{
						// Returns with loaded still false, so finally starts empty and deletes the
						// file.
						return;
					}

					data = new Hashtable(svcs.Length);
					// The items are stored as FilesInfo but read as ServiceKey and keyed by ID; a
					// later duplicate ID replaces an earlier one.
					foreach(ServiceKey si in svcs)
					{
						data[si.ID] = si;
					}
					loaded = true;
				}
			}
			catch
			{
				Log.Warning("Unable to load files service data from: " + this.file);
			}
			finally
			{
				// Any load failure leaves an empty table and removes the file, so cached data
				// there is lost.
				if (!loaded)
				{
					try
					{
						// start empty and remove the unreadable file
						data = new Hashtable();
						if (File.Exists(file))
						{
							File.Delete(file);
						}
					}
					catch{}
				}
			}
		}
		
		/// <summary>
		/// Saves file data to disk.
		/// </summary>
		public void Save()
		{
			if (data == null)
			{
				return;
			}

			// Only writes when Changed was set; editing Items does not set it.
			if (!changed)
			{
				return;
			}

			try
			{
				// Save to disk.
				FilesInfo[] svcs = new FilesInfo[data.Count];
				data.Values.CopyTo(svcs, 0);

				Serializer.Serialize(file, svcs);

				changed = false;
			}
			catch
			{
				// On failure Changed stays true, so a later Save retries.
				Log.Error("Unable to save file service data to: " + this.file);
			}
		}

		/// <summary>
		/// Returns true if data has been loaded.
		/// </summary>
		public bool IsLoaded
		{
			get { return (data != null); }
		}
		/// <summary>
		/// Gets or sets whether data has changed since last load or save.
		/// </summary>
		public bool Changed
		{
			get { return changed; }
			set	{ changed = value; }
		}
	}
}
