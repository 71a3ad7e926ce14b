namespace BelbeTia.Presence
{
	/// <summary>
	/// Used to send message to other player
	/// </summary>
	public delegate void SendMessageEventHandler(object sender, SendMessageEventArgs e);
}
