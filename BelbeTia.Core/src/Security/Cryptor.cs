using System;
using System.Security.Cryptography;
using System.Text;

namespace BelbeTia.Core.Security
{
	/// <summary>
	/// Encrypts setting values for the current user. The result is Base64, so it can be written as
	/// XML text as it stands.
	/// </summary>
	public static class Cryptor
	{
		public static string Encrypt(string text)
		{
			byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser);
			return Convert.ToBase64String(data);
		}

		public static string Decrypt(string text)
		{
			byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser);
			return Encoding.UTF8.GetString(data);
		}
	}
}
