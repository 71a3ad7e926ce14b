namespace BelbeTia.Presence
{
	/// <summary>
	/// Defines the various reasons why a player is logged out, such as forced by Presence 
	/// Connection Manager, logged out manually by player, or connection loss
	/// </summary>
	public enum DisconnectReason
	{
		/// <summary>
		/// Player is forcibly disconnected by PresenceConnectionManager
		/// </summary>
		Forced,
		
		/// <summary>
		/// Player is logged out by User calling the Logout function
		/// </summary>
		LoggedOut,
		
		/// <summary>
		/// Player lost connection to BelbeTia
		/// </summary>
		ConnectionLost,
		
		/// <summary>
		/// Player software stopped responding
		/// </summary>
		NotResponding,
		
		/// <summary>
		/// Default value
		/// </summary>
		None
	}
}
