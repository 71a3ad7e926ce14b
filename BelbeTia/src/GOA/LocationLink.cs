/*
 * Lists location kinds, each with a fixed number from 0 to 6.
 */
namespace BelbeTia.GOA
{
	public enum LocationLink
	{ 
		/// <summary>
		/// Zero, so an unset LocationLink field defaults to None.
		/// </summary>
		None = 0,
		ChatRoom = 1,
		GameRoom = 2,
		GroupRoom = 3,
		Staging = 4,
		InGame = 5,
		Surfing = 6
	}
}
