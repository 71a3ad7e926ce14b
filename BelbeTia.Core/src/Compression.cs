using System.IO;
using System.IO.Compression;

namespace BelbeTia.Core
{
	/// <summary>
	/// Whole-file GZip compression.
	/// </summary>
	public static class Compression
	{
		/// <summary>
		/// Writes the GZip form of srcFile to dstFile, replacing it.
		/// </summary>
		/// <param name="deleteSource">Delete srcFile once dstFile is written.</param>
		public static void Compress(string srcFile, string dstFile, bool deleteSource)
		{
			using (FileStream src = File.OpenRead(srcFile))
			using (FileStream dst = File.Create(dstFile))
			using (GZipStream gzip = new GZipStream(dst, CompressionMode.Compress))
			{
				src.CopyTo(gzip);
			}
			if (deleteSource)
			{
				File.Delete(srcFile);
			}
		}

		/// <summary>
		/// Writes the content of the GZip file srcFile to dstFile, replacing it.
		/// </summary>
		/// <param name="deleteSource">Delete srcFile once dstFile is written.</param>
		public static void Decompress(string srcFile, string dstFile, bool deleteSource)
		{
			using (FileStream src = File.OpenRead(srcFile))
			using (GZipStream gzip = new GZipStream(src, CompressionMode.Decompress))
			using (FileStream dst = File.Create(dstFile))
			{
				gzip.CopyTo(dst);
			}
			if (deleteSource)
			{
				File.Delete(srcFile);
			}
		}
	}
}
