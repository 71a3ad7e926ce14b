using System;
using System.IO;
using System.Security.Cryptography;

namespace BelbeTia.Core
{
	/// <summary>
	/// File hash checks.
	/// </summary>
	public static class Hasher
	{
		/// <summary>
		/// True when the MD5 digest of the file, written as hexadecimal digits (either case),
		/// equals hash. A file that cannot be read does not match.
		/// </summary>
		public static bool MD5VerifyFileHash(string file, string hash)
		{
			byte[] digest;
			try
			{
				using (FileStream stream = File.OpenRead(file))
				using (MD5 md5 = MD5.Create())
				{
					digest = md5.ComputeHash(stream);
				}
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}

			string hex = BitConverter.ToString(digest).Replace("-", "");
			return string.Equals(hex, hash, StringComparison.OrdinalIgnoreCase);
		}
	}
}
