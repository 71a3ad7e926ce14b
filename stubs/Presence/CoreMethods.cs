// Stand-in for the presence SDK's profile calls (e-mail check, uniquenick registration, buddy
// requests, reverse buddies), answered by the in-memory PresenceServer through the callbacks.
using System;

namespace BelbeTia.GOA
{
	/// <summary>
	/// Profile calls of the presence SDK. Each request returns at once; its callback runs when
	/// ConnectionMethods.Process is next called on the connection.
	/// </summary>
	public static class CoreMethods
	{
		/// <summary>Longest address the server takes.</summary>
		public const int EmailLength = 50;

		/// <summary>Longest uniquenick the server takes.</summary>
		public const int UniqueNickLength = 20;

		/// <summary>
		/// Asks whether an address is free: well formed and not the address of any profile. An
		/// address longer than EmailLength is answered with GP_PARAMETER_ERROR.
		/// </summary>
		public static GPResult IsValidEmail(GPConn conn, string email, GPIsValidEmailCallback callback, object param)
		{
			GPResult result = GPResult.GP_NO_ERROR;
			bool isValid = false;
			if (email == null || email.Length > EmailLength)
			{
				result = GPResult.GP_PARAMETER_ERROR;
			}
			else
			{
				lock (PresenceServer.Lock)
				{
					isValid = PresenceServer.WellFormedEmail(email) && PresenceServer.FindByEmail(email) == null;
				}
			}
			return PresenceServer.Answer(conn, () => callback(conn, result, email, isValid));
		}

		/// <summary>
		/// Registers a uniquenick for the connection's profile. A nick that is empty, too long,
		/// has spaces or is owned by another profile gives GP_PARAMETER_ERROR; a profile that
		/// already owns a uniquenick gives GP_SERVER_ERROR.
		/// </summary>
		public static GPResult RegisterUniqueNick(GPConn conn, string nick, GPRegisterUniqueNickCallback callback, object param)
		{
			GPResult result;
			lock (PresenceServer.Lock)
			{
				if (string.IsNullOrEmpty(nick) || nick.Length > UniqueNickLength || nick.IndexOf(' ') >= 0
					|| PresenceServer.FindByUniqueNick(nick) != null)
				{
					result = GPResult.GP_PARAMETER_ERROR;
				}
				else if (conn.profile.UniqueNick != null)
				{
					result = GPResult.GP_SERVER_ERROR;
				}
				else
				{
					result = GPResult.GP_NO_ERROR;
					if (conn.Linked)
					{
						conn.profile.UniqueNick = nick;
					}
				}
			}
			return PresenceServer.Answer(conn, () => callback(conn, result));
		}

		/// <summary>
		/// Asks another profile to become a buddy; the request is recorded for that profile.
		/// An unknown profile gives GP_PARAMETER_ERROR.
		/// </summary>
		public static GPResult SendBuddyRequest(GPConn conn, int profile, string reason)
		{
			if (!conn.Linked)
			{
				return GPResult.GP_NETWORK_ERROR;
			}
			lock (PresenceServer.Lock)
			{
				PresenceServer.Profile to = PresenceServer.Profiles.Find(p => p.Id == profile);
				if (to == null)
				{
					return GPResult.GP_PARAMETER_ERROR;
				}
				if (!to.RequestsFrom.Contains(conn.profile))
				{
					to.RequestsFrom.Add(conn.profile);
				}
			}
			return GPResult.GP_NO_ERROR;
		}

		/// <summary>
		/// Gives the profiles that sent the connection's profile a buddy request.
		/// </summary>
		public static GPResult ReverseBuddies(GPConn conn, GPReverseBuddiesCallback callback, object param)
		{
			ProfileSearchMatch[] matches;
			lock (PresenceServer.Lock)
			{
				matches = conn.profile.RequestsFrom.ConvertAll(p => p.ToMatch()).ToArray();
			}
			return PresenceServer.Answer(conn, () => callback(conn, GPResult.GP_NO_ERROR, matches));
		}
	}
}
