using System;
using System.IO;
using Mmf = System.IO.MemoryMappedFiles;

namespace BelbeTia.Core.Win32
{
	/// <summary>
	/// A named block of shared memory, through which the first instance of the program leaves its
	/// window handle for the instances started after it.
	/// </summary>
	/// <remarks>
	/// The named maps of <see cref="System.IO.MemoryMappedFiles"/> do here what page-file mappings do on
	/// Windows. The map lives until the instance that created it is disposed.
	/// </remarks>
	public class MemoryMappedFile : IDisposable
	{
		/// <summary>
		/// Access to the mapping, with the values of the Windows page protection flags.
		/// </summary>
		public enum FileAccess : int
		{
			ReadOnly = 2,
			ReadWrite = 4
		}

		private Mmf.MemoryMappedFile map;
		private Mmf.MemoryMappedViewAccessor view;

		private MemoryMappedFile(Mmf.MemoryMappedFile map, Mmf.MemoryMappedFileAccess access)
		{
			this.map = map;
			view = map.CreateViewAccessor(0, 0, access);
		}

		/// <summary>
		/// Creates the named mapping of the given size, or opens it if it already exists.
		/// </summary>
		public static MemoryMappedFile CreateMMF(string name, FileAccess access, int size)
		{
			Mmf.MemoryMappedFileAccess mapAccess = access == FileAccess.ReadOnly
				? Mmf.MemoryMappedFileAccess.Read
				: Mmf.MemoryMappedFileAccess.ReadWrite;
			return new MemoryMappedFile(Mmf.MemoryMappedFile.CreateOrOpen(name, size, mapAccess), mapAccess);
		}

		/// <summary>
		/// Writes a window handle at the start of the mapping, as 8 bytes.
		/// </summary>
		public void WriteHandle(IntPtr handle)
		{
			view.Write(0, handle.ToInt64());
			view.Flush();
		}

		/// <summary>
		/// Reads the window handle left in the named mapping.
		/// </summary>
		/// <returns>The handle, or <see cref="IntPtr.Zero"/> when no mapping of that name exists.</returns>
		public static IntPtr ReadHandle(string name)
		{
			try
			{
				using (Mmf.MemoryMappedFile existing = Mmf.MemoryMappedFile.OpenExisting(name, Mmf.MemoryMappedFileRights.Read))
				using (Mmf.MemoryMappedViewAccessor reader = existing.CreateViewAccessor(0, 8, Mmf.MemoryMappedFileAccess.Read))
				{
					return new IntPtr(reader.ReadInt64(0));
				}
			}
			catch (FileNotFoundException)
			{
				return IntPtr.Zero;
			}
		}

		public void Dispose()
		{
			if (view != null)
			{
				view.Dispose();
				view = null;
			}
			if (map != null)
			{
				map.Dispose();
				map = null;
			}
		}
	}
}
