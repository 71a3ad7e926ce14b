namespace BelbeTia.Core.Configuration
{
	/// <summary>
	/// How a setting's value is kept by a StorageHandler.
	/// </summary>
	public enum SettingSecurity
	{
		/// <summary>The value is stored as it serializes.</summary>
		None,
		/// <summary>The serialized value is passed through Cryptor before it is stored.</summary>
		Encrypt
	}
}
