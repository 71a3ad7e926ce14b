// Stand-in for the presence SDK: its result codes, connection handle, callbacks and search
// match record. The SDK itself cannot be had; these carry what the stand-in server answers.
using System;
using System.Collections.Generic;

namespace BelbeTia.GOA
{
	/// <summary>
	/// Result of a presence SDK call or of the answer given to its callback.
	/// </summary>
	public enum GPResult
	{
		/// <summary>The call succeeded.</summary>
		GP_NO_ERROR = 0,

		/// <summary>Out of memory.</summary>
		GP_MEMORY_ERROR,

		/// <summary>A parameter was not valid, or (for a uniquenick) not available.</summary>
		GP_PARAMETER_ERROR,

		/// <summary>The link to the server failed or is closed.</summary>
		GP_NETWORK_ERROR,

		/// <summary>The server turned the request down.</summary>
		GP_SERVER_ERROR
	}

	/// <summary>Answer to CoreMethods.IsValidEmail: isValid is true when the address is free.</summary>
	public delegate void GPIsValidEmailCallback(GPConn conn, GPResult result, string email, bool isValid);

	/// <summary>Answer to CoreMethods.RegisterUniqueNick.</summary>
	public delegate void GPRegisterUniqueNickCallback(GPConn conn, GPResult result);

	/// <summary>Answer to CoreMethods.ReverseBuddies: the profiles that asked for this one.</summary>
	public delegate void GPReverseBuddiesCallback(GPConn conn, GPResult result, ProfileSearchMatch[] matches);

	/// <summary>
	/// Handle of one link to the presence server, logged in as one profile. Answers to requests
	/// wait in it until ConnectionMethods.Process delivers them.
	/// </summary>
	public class GPConn
	{
		internal GPConn(PresenceServer.Profile profile)
		{
			this.profile = profile;
			this.Linked = true;
		}

		/// <summary>The id of the profile this link is logged in as.</summary>
		public int Profile
		{
			get { return profile.Id; }
		}

		internal readonly PresenceServer.Profile profile;
		internal readonly Queue<Action> answers = new Queue<Action>();
		internal bool Linked;
	}

	/// <summary>
	/// One profile found by a search.
	/// </summary>
	public class ProfileSearchMatch
	{
		public ProfileSearchMatch(int profile, string nick, string uniqueNick, string email)
		{
			Profile = profile;
			Nick = nick;
			UniqueNick = uniqueNick;
			EMail = email;
		}

		public int Profile { get; private set; }
		public string Nick { get; private set; }
		public string UniqueNick { get; private set; }
		public string EMail { get; private set; }
	}
}
