/*
 * Keeps a profile's settings in a local XML file and mirrors that file to a remote storage server.
 * Initialize looks up the profile's "settings" record and downloads the stored file when its
 * ConfigVersion matches, unless the local copy already carries the same FileID. Read, Write,
 * ContainsKey and RemoveKey go straight to the local store, and Write and RemoveKey mark the
 * handler dirty. Flush saves locally and, when dirty, compresses and uploads the file, takes the
 * new file ID from the response headers, and creates or updates the record with it. Flush uploads
 * nothing until Initialize has set the context, ticket and game ID.
 */
using System;
using System.IO;
using BelbeTia.Core.Diagnostics;
using BelbeTia.Core.Net;

namespace BelbeTia.Core.Configuration
{
	public class RemoteStorageHandler : StorageHandler
	{
		/// <summary>
		/// Every read and write goes through this local store; the remote copy only mirrors its
		/// file.
		/// </summary>
		private XmlFileStorageHandler fileStorage;

		private ISettingContext context;
		private ILoginTicket ticket;
		private int gameID;
		/// <summary>
		/// Set from the local store's dirty flag by Write and RemoveKey, and cleared only after an
		/// upload and record store both succeed in Flush.
		/// </summary>
		private bool isDirty;

		/// <summary>
		/// -1 means no matching remote record is known, so Flush creates a new record instead of
		/// updating one.
		/// </summary>
		private int recordID = -1;
		private int fileID = -1;
		/// <summary>
		/// Initialize ignores records with a different version, and Flush stamps every record it
		/// writes with this value.
		/// </summary>
		static int ConfigVersion = 1;

		public RemoteStorageHandler(string storage) : base(storage)
		{
			this.fileStorage = new XmlFileStorageHandler(storage);
		}

		public override bool IsDirty
		{
			get { return this.isDirty; }
		}

		public void Initialize(ISettingContext context, ILoginTicket ticket, int gameID)
		{
			this.context = context;
			this.ticket = ticket;
			this.gameID = gameID;

			// Reset values
			this.recordID = -1;
			this.fileID = -1;

			// Read remote config information from storage server
			Log.Info("Begin: Reading remote settings for profile " + context.ProfileID.ToString());
			
			Sake.RecordValue[][] getMyRecordsOutput = null;
			
			Sake.Result getMyRecordsResult;
			Sake.StorageServer ssServer = null;

			try {
				ssServer = new Sake.StorageServer();
				// Each output row holds the three requested fields in this order: index 0 is the
				// record ID, 1 the version and 2 the file ID.
				getMyRecordsResult = ssServer.GetMyRecords
				(
					gameID, 
					ticket.GetLoginTicket(), 
					"settings", 
					new string[] { "recordid", "ConfigVersion", "ConfigFileID" }, 
					out getMyRecordsOutput
				);

				if (getMyRecordsResult != Sake.Result.sr_noerror)
					Log.Warning("Error reading remote settings for profile: " + context.ProfileID.ToString() + " (" + getMyRecordsResult.ToString() + ")");
				else if (getMyRecordsOutput != null && getMyRecordsOutput.Length == 1) {
					foreach (Sake.RecordValue[] output in getMyRecordsOutput) {
						if (output[1].intValue.value == RemoteStorageHandler.ConfigVersion) {
							this.recordID = output[0].intValue.value;
							this.fileID = output[2].intValue.value;
						}
					}
				}
			}
			catch (Exception ex) {
				Log.Warning("Error reading remote settings for profile: " + context.ProfileID.ToString(), ex);
			}
			// The server is disposed on both the success and the exception path, because the catch
			// above does not rethrow.
			if (ssServer != null) ssServer.Dispose();

			Log.Info("End: Reading remote settings for profile " + context.ProfileID.ToString());

			// No settings file for this config version
			if (this.recordID == -1 || this.fileID == -1)
				return;

			// Local file exists with same fileID as remote?

			if (File.Exists(localFile) && fileStorage.ContainsKey("FileID")) {
				try {
					// A failed read falls through to a fresh download instead of keeping a local
					// file of unknown version.
					int localFileID = (int)fileStorage.Read("FileID", typeof(int), SettingSecurity.None);

					if (localFileID == this.fileID)
						// Keep local file
						return;
				}
				catch { }
			}

			// The local store is closed before its file is replaced by the download.
			fileStorage.Close();

			// Download
			Log.Info("Begin: Downloading remote settings for profile " + context.ProfileID.ToString());
			// Holds the compressed download and is deleted in the finally block whichever way the
			// download ends.
			string downloadPath = Path.GetTempFileName();
			try {
				using (Download download = new Download(downloadURL, downloadPath)) {
           			download.Transmit();
					// A failed transfer returns without touching the local file and skips the End
					// log line.
					if (download.State != Transfer.TransferState.Complete) {
            if (download.Error != null) {
              Log.Warning("Error downloading settings file: " + downloadURL, download.Error);
            }
            else {
              Log.Warning("Error downloading settings file: " + downloadURL);
            }
						return;
					}
				}

				// Save Compressed File
				Compression.Decompress(downloadPath, localFile, false);

				// Set FileID
				fileStorage.Write("FileID", typeof(int), this.fileID, SettingSecurity.None);
				// FileID goes through fileStorage directly, not this.Write, so a fresh download
				// does not set isDirty and cause an upload; flushing saves it for the next
				// Initialize to compare.
				fileStorage.Flush();
			}
			catch (Exception ex) {
				Log.Warning("Error downloading settings file: " + downloadURL, ex);
			}
			finally {
				try {
					if(File.Exists(downloadPath)) File.Delete(downloadPath);
				}
				catch { }
			}
			Log.Info("End: Downloading remote settings for profile " + context.ProfileID.ToString());
		}

		public override object Read(string key, Type t, SettingSecurity s)
		{
			return fileStorage.Read(key, t, s);
		}

		public override void Write(string key, Type t, object v, SettingSecurity s)
		{
			fileStorage.Write(key, t, v, s);
			// An upload still owed stays owed.
			this.isDirty |= this.fileStorage.IsDirty;
		}

		public override bool ContainsKey(string key)
		{
			return fileStorage.ContainsKey(key);
		}

		public override void RemoveKey(string key)
		{
			fileStorage.RemoveKey(key);
			this.isDirty |= this.fileStorage.IsDirty;
		}

		public override void Flush()
		{
			// Local changes are saved even when no upload follows.
			fileStorage.Flush();

			if (!this.isDirty)	return;

			// Without a context or a local file the upload is skipped and isDirty stays set.
			if (context == null || context.Path == null || !File.Exists(localFile))
				return;

			FileInfo localFileInfo = new FileInfo(localFile);

			// The limit is 256 * 1024 = 262144 bytes of the uncompressed file; an oversized file
			// stays dirty.
			if (localFileInfo.Length > 256 * 1024) {
				Log.Warning("Remote settings file exceeds max length of 256K: " + localFile);
				return;
			}

			Log.Info("Begin: Uploading remote settings for profile " + context.ProfileID.ToString());

			string uploadPath = Path.GetTempFileName();
			try {
				// Compress
				Compression.Compress(localFile, uploadPath, false);

				using (Upload upload = new Upload(uploadURL, uploadPath)) {
           	upload.Transmit();
					if (upload.State != Transfer.TransferState.Complete) {
            if (upload.Error != null) {
              Log.Warning("Error uploading settings file: " + uploadURL, upload.Error);
            }
            else {
              Log.Warning("Error uploading settings file: " + uploadURL);
            }
						return;
					}
					// Success needs a first Sake-File-Result of "0" and a Sake-File-ID header; any
					// other response returns with isDirty still set.
					string[] fileResults = upload.ResponseHeaders.GetValues("Sake-File-Result");
					if (fileResults == null || fileResults.Length == 0)
						{ Log.Warning("No Sake-File-Result from: " + uploadURL); return; }
					if (fileResults[0] != "0")
						{ Log.Warning("Non-zero Sake-File-Result: " + fileResults[0] + " from: " + uploadURL); return; }
					string[] fileIDs = upload.ResponseHeaders.GetValues("Sake-File-ID");
					if (fileIDs == null || fileIDs.Length == 0)
						{ Log.Warning("No Sake-File-ID from: " + uploadURL); return; }

					// A non-numeric ID makes int.Parse throw, which the catch below logs.
					fileID = int.Parse(fileIDs[0]);
				}
			}
			catch (Exception ex) {
				Log.Warning("Error uploading settings file: " + uploadURL, ex);
				return;
			}
			finally {
				try {
					if (File.Exists(uploadPath)) File.Delete(uploadPath);
				}
				catch { }
			}
			
			Log.Info("End: Uploading remote settings for profile " + context.ProfileID.ToString());

			// ConfigVersion & ConfigFileID field

			Sake.RecordField[] uploadFields = new Sake.RecordField[2];
			// The record holds the version that Initialize matches and the file ID that this
			// upload returned.
			uploadFields[0] = new Sake.RecordField();
			uploadFields[0].name = "ConfigVersion";
			uploadFields[0].value = new Sake.RecordValue();
			uploadFields[0].value.intValue = new Sake.IntValue();
			uploadFields[0].value.intValue.value = RemoteStorageHandler.ConfigVersion;

			uploadFields[1] = new Sake.RecordField();
			uploadFields[1].name = "ConfigFileID";
			uploadFields[1].value = new Sake.RecordValue();
			uploadFields[1].value.intValue = new Sake.IntValue();
			uploadFields[1].value.intValue.value = this.fileID;
	
			// Finally update settings record with fileid			

			Log.Info("Begin: Storing remote settings for profile " + context.ProfileID.ToString());

			Sake.Result createOrUpdateResult;

			using (Sake.StorageServer sss = new Sake.StorageServer()) {
				try {
					// A known record is updated in place; otherwise a new one is created.
					if (this.recordID != -1) {
						createOrUpdateResult = sss.UpdateRecord
						(
							gameID,
							ticket.GetLoginTicket(), 
							"settings", 
							recordID,
							uploadFields
						);
					}
					else {
						int recordIDOutput;
						createOrUpdateResult = sss.CreateRecord
						(
							gameID, 
							ticket.GetLoginTicket(), 
							"settings", 
							uploadFields, 
							out recordIDOutput
						);
						// Later flushes update this record rather than create more.
						if (createOrUpdateResult == Sake.Result.sr_noerror) this.recordID = recordIDOutput;
					}

					// The settings stay dirty when the record is not stored, so the next flush tries again.
					if (createOrUpdateResult != Sake.Result.sr_noerror) {
						Log.Warning("Error storing settings for: " + context.ProfileID.ToString());
						return;
					}
				}
				catch (Exception e) {
					Log.Warning("Error storing settings for: " + context.ProfileID.ToString(), e);
					return;
				}
			}

			Log.Info("End: Storing remote settings for profile " + context.ProfileID.ToString());

			// Reached only after the upload and the record store both succeeded.
			this.isDirty = false;
		}


		public override void Close()
		{
			// Close performs no upload, so call Flush first to send owed changes.
			fileStorage.Close();
		}

		private string downloadURL
		{
			get	{
				// Uses the file ID read by Initialize, so it points at the currently recorded
				// remote file.
				return String.Format("http://sake.storage.example/SakeFileServer/download.aspx?fileid={0}&gameid={1}&pid={2}",
					fileID, gameID, context.ProfileID); 
			}
		}

		private string uploadURL
		{
			get	{
				// Carries no file ID; the server assigns one and returns it in the response
				// headers.
				return String.Format("http://sake.storage.example/SakeFileServer/upload.aspx?gameid={0}&pid={1}",
					gameID, context.ProfileID); 
			}
		}

		private string localFile
		{
			get	{
				// For a context.Path of "p1", this gives DataRoot\p1\Remote.settings.xml; a null
				// context or path fails here, which Flush checks for beforehand.
				string localFile = Path.Combine(Information.DataRoot, context.Path);

				localFile = Path.Combine(localFile, "Remote.settings.xml");
				
				return localFile;
			}
		}
	}
}
