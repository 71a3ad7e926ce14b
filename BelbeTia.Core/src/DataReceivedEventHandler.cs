namespace BelbeTia.Core
{
	/// <summary>Handles text that another instance of the program sent to this one.</summary>
	public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);
}
