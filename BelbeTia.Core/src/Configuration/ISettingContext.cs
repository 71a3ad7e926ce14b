namespace BelbeTia.Core.Configuration
{
	/// <summary>
	/// Where a group of settings belongs: the group's name, the folder (relative to
	/// Information.DataRoot) that holds its settings file, and the user profile it is for.
	/// </summary>
	public interface ISettingContext
	{
		string Key { get; }

		string Path { get; }

		string ProfileID { get; }
	}
}
