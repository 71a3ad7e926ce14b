using System.Resources;

namespace BelbeTia.Core
{
	/// <summary>
	/// The messages of Core's errors, by key, from the string resource BelbeTia.Core.Resources.ErrorMessages.
	/// </summary>
	public static class ErrorTable
	{
		private static readonly ResourceManager messages = new ResourceManager("BelbeTia.Core.Resources.ErrorMessages", typeof(ErrorTable).Assembly);

		/// <summary>The message for the key, or the key itself when the table has none.</summary>
		public static string GetMessage(string key)
		{
			return messages.GetString(key) ?? key;
		}
	}
}
