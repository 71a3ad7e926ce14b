namespace BelbeTia.Core
{
	/// <summary>
	/// What the crash report says of the running client: the skin in use, set by the skinning code.
	/// </summary>
	public static class CrashHandler
	{
		public static string Skin { get; set; }
	}
}
