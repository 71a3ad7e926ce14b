using System;
using System.Collections.Generic;
using BelbeTia.ServiceSystem;
using System.Collections;
using BelbeTia.Core;
using System.IO;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Services
{
	#region FullData

	//---------------------------------------------------------
	// FullData
	//---------------------------------------------------------
	//
	// A pretty standard data/cache class. There are some things of note, as mentioned below:
	//		1. [see file name] Access to full services is done by file, not directory. Technically a service
	//			could exist without a service file (ie, we could generate "new ServiceFile")
	//		2. [see delayed set] Anything that changes the list of items, i.e. Removal, Adding, or Replacing
	//			services should set "changed" to true! When ClearCache is called (or IO discretion) the data will
	//			be saved for future use. This shields against excessive calls to Save() that would bog down
	//			the user's computer (i.e. Setup Wizard)
	//
	public class FullData
	{
		#region Variables

		/* [see file name] */
		private string					file;

		/* Loaded when needed */
		private Hashtable				data = null;
	
		#endregion
	
		#region Constructors

		/* [see file name] */
		public FullData(string f)
		{
			file	= f;
			data	= null;
			changed = false;
		}

		#endregion

		#region Properties
	
		public Hashtable Items
		{
			get
			{
				if(data == null)
					Load();
				return data;
			}
		}
	
		public void ClearCache()
		{
			// Save only logs its errors; items it could not write stay loaded, so that a later
			// Save or ClearCache writes them.
			Save();

			// Setting data null (this is our unloading cue)
			if(changed == false)
				data = null;
		}

		public void Load()
		{
			bool success = false;
			try
			{
				// [see file name]
				if(!File.Exists(file))
				{
					// Returning here still runs the finally block, so a missing file leaves data
					// as an empty table rather than null.
					return;
				}

				// Do our deserialize!
				FullInfo[] temp = (FullInfo[])Serializer.Deserialize(file, typeof(FullInfo[]));
				if(temp == null)
				{
					return;
				}
						
				// Move 'em over
				data = new Hashtable(temp.Length);
				// A duplicate ID replaces the earlier entry, so the table may hold fewer items
				// than the file.
				foreach(FullInfo fInfo in temp)
					data[fInfo.ID] = fInfo;

				success = true;
			}
			catch
			{
				Log.Warning("Unable to load full service data from: " + file);
			}
			finally
			{
				// In case of any kind of count-modifying exception
				if(success == false)
				{
					// On any failure the table is emptied and the file deleted; Changed keeps
					// whatever value it had.
					try
					{
						// Nix cache, clear file
						data = new Hashtable();

						if(File.Exists(file))
							File.Delete(file);
					}
					catch {}
				}
			}
		}

		public void Save()
		{
			// Could not have been loaded
			if(data == null)
				return;
			if(changed == false)
				return;

			try
			{
				// Hashtable order is not defined, so items are not written in any set order.
				FullInfo[] temp = new FullInfo[data.Count];
				data.Values.CopyTo(temp, 0);
				Serializer.Serialize(file, temp);

				// Cleared only after a successful write, so a failed save is tried again on the
				// next Save.
				changed = false;
			}
			catch
			{
				Log.Error("Unable to save full service data to: " + file);
			}
		}

		/// <summary>
		/// True from the first Items access or Load until ClearCache.
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				return (data != null);
			}
		}

		#region Delayed save information
		/* Set this to "true" to cue to a save */
		private bool			changed;
		public bool Changed
		{
			get { return changed; }
			set { changed = value; }
		}
		#endregion

		#endregion
	}

	//---------------------------------------------------------
	#endregion
}
