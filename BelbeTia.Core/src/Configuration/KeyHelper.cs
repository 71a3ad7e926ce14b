namespace BelbeTia.Core.Configuration
{
	/// <summary>
	/// Builds dotted setting keys such as "Chat.Sounds.Volume".
	/// </summary>
	public static class KeyHelper
	{
		/// <summary>
		/// Appends name to scope with a dot between them; an empty scope gives name alone.
		/// </summary>
		public static string Combine(string scope, string name)
		{
			if (scope == null || scope.Length == 0)
				return name;

			return scope + "." + name;
		}
	}
}
