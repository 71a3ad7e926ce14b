namespace BelbeTia.Core
{
	/// <summary>
	/// Hands out the login ticket of the signed-in user, which the web services take as proof of login.
	/// </summary>
	public interface ILoginTicket
	{
		string GetLoginTicket();
	}
}
