namespace BelbeTia.GOA
{
	/// <summary> This class contains the BelbeTia error codes that can be returned by 
	/// various API calls.</summary>
	public enum GPErrorCode
	{
		/// <summary> A general error occurred.  The message will be more 
		/// specific.</summary>
		GP_GENERAL = 0,
		
		/// <summary> A parse error occurred.</summary>
		GP_PARSE = 1,
		
		/// <summary> You are not logged in.</summary>
		GP_NOT_LOGGED_IN = 2,
		
		/// <summary> An invalid session key was used.</summary>
		GP_BAD_SESSKEY = 3,
		
		/// <summary> A database error occurred.</summary>
		GP_DATABASE = 4,
		
		/// <summary> A network error occurred.</summary>
		GP_NETWORK = 5,
		
		/// <summary> The Backend forced us to disconnect.</summary>
		GP_FORCED_DISCONNECT = 6,
		
		/// <summary> The connection to the Backend was closed.</summary>
		GP_CONNECTION_CLOSED = 7,
		
		/// <summary> A login error occurred.</summary>
		GP_LOGIN = 0x100,
		
		/// <summary> The login timed out.</summary>
		GP_LOGIN_TIMEOUT = 0x101,
		
		/// <summary>  The nick is not registered.  This only applies for nick-only namespace gamenames.</summary>
		GP_LOGIN_BAD_NICK = 0x102,
		
		/// <summary>  The e-mail address does not exist.  For uniquenick namespace gamenames, this error means 
		/// that the uniquenick was not found.</summary>
		GP_LOGIN_BAD_EMAIL = 0x103,
		
		/// <summary>  The password is not correct.</summary>
		GP_LOGIN_BAD_PASSWORD = 0x104,
		
		/// <summary>  The profile is not registered.</summary>
		GP_LOGIN_BAD_PROFILE = 0x105,
		
		/// <summary>  The profile has been deleted.</summary>
		GP_LOGIN_PROFILE_DELETED = 0x106,
		
		/// <summary>  Connection failed when trying to login.</summary>
		GP_LOGIN_CONNECTION_FAILED = 0x107,
		
		/// <summary>  The server authentication (NAS) failed with this login.</summary>
		GP_LOGIN_SERVER_AUTH_FAILED = 0x108,
		
		/// <summary>  The uniquenick given was not valid.</summary>
		GP_LOGIN_BAD_UNIQUENICK = 0x109,
		
		/// <summary>  The given preauth token was not valid</summary>
		GP_LOGIN_BAD_PREAUTH = 0x10A,
		
		/// <summary> A new user error occurred.</summary>
		GP_NEWUSER = 0x200,
		
		/// <summary>  The nick is either not valid or not legal.</summary>
		GP_NEWUSER_BAD_NICK = 0x201,
		
		/// <summary>  The password is not valid.</summary>
		GP_NEWUSER_BAD_PASSWORD = 0x202,
		
		/// <summary>  The uniquenick is not valid.</summary>
		GP_NEWUSER_UNIQUENICK_INVALID = 0x203,
		
		/// <summary>  The uniquenick is already taken.</summary>
		GP_NEWUSER_UNIQUENICK_INUSE = 0x204,
		
		/// <summary> An update UI error occurred.</summary>
		GP_UPDATEUI = 0x300,
		
		/// <summary>  The given e-mail address is not valid.</summary>
		GP_UPDATEUI_BAD_EMAIL = 0x301,
		
		/// <summary> A new profile error occurred.</summary>
		GP_NEWPROFILE = 0x400,
		
		/// <summary>  The profile nick is not valid.</summary>
		GP_NEWPROFILE_BAD_NICK = 0x401,
		
		/// <summary>  The old profile nick is not valid.</summary>
		GP_NEWPROFILE_BAD_OLD_NICK = 0x402,
		
		/// <summary> An update profile error occurred.</summary>
		GP_UPDATEPRO = 0x500,
		
		/// <summary>  The given new nick is not valid.</summary>
		GP_UPDATEPRO_BAD_NICK = 0x501,
		
		/// <summary> An add buddy error occurred.</summary>
		GP_ADDBUDDY = 0x600,
		
		/// <summary>  The from profile does not exist.</summary>
		GP_ADDBUDDY_BAD_FROM = 0x601,
		
		/// <summary>  The new profile does not exist.</summary>
		GP_ADDBUDDY_BAD_NEW = 0x602,
		
		/// <summary>  The profile is already a buddy of this profile.</summary>
		GP_ADDBUDDY_ALREADY_BUDDY = 0x603,
		
		/// <summary> An auth add buddy error occurred.</summary>
		GP_AUTHADD = 0x700,
		
		/// <summary>  The from profile does not exist.</summary>
		GP_AUTHADD_BAD_FROM = 0x701,
		
		/// <summary>  The given signature is not valid.</summary>
		GP_AUTHADD_BAD_SIG = 0x702,
		
		/// <summary> A status error occurred.</summary>
		GP_STATUS = 0x800,
		
		/// <summary> A buddy message error occurred.</summary>
		GP_BM = 0x900,
		
		/// <summary>  The given profile is not a buddy.</summary>
		GP_BM_NOT_BUDDY = 0x901,
		
		/// <summary> A get profile error occurred.</summary>
		GP_GETPROFILE = 0xA00,
		
		/// <summary>  The profile is not valid.</summary>
		GP_GETPROFILE_BAD_PROFILE = 0xA01,
		
		/// <summary> A delete buddy error occurred.</summary>
		GP_DELBUDDY = 0xB00,
		
		/// <summary>  The given profile is not a buddy.</summary>
		GP_DELBUDDY_NOT_BUDDY = 0xB01,
		
		/// <summary> A delete profile error occurred.</summary>
		GP_DELPROFILE = 0xC00,
		
		/// <summary>  The last profile cannot be deleted.</summary>
		GP_DELPROFILE_LAST_PROFILE = 0xC01,
		
		/// <summary> A search error occurred.</summary>
		GP_SEARCH = 0xD00,
		
		/// <summary>  The connection to the search server failed.</summary>
		GP_SEARCH_CONNECTION_FAILED = 0xD01,
		
		/// <summary> A check error occurred.</summary>
		GP_CHECK = 0xE00,
		
		/// <summary>  The e-mail address is not valid.</summary>
		GP_CHECK_BAD_EMAIL = 0xE01,
		
		/// <summary>  The nick is not valid.</summary>
		GP_CHECK_BAD_NICK = 0xE02,
		
		/// <summary>  The password is not valid.</summary>
		GP_CHECK_BAD_PASSWORD = 0xE03,
		
		/// <summary> A revoke error occurred.</summary>
		GP_REVOKE = 0xF00,
		
		/// <summary>  The given profile is not a buddy.</summary>
		GP_REVOKE_NOT_BUDDY = 0xF01,
		
		/// <summary> A register uniquenick error occurred.</summary>
		GP_REGISTERUNIQUENICK = 0x1000,
		
		/// <summary>  That uniquenick is already owned by someone else.</summary>
		GP_REGISTERUNIQUENICK_TAKEN = 0x1001,
		
		/// <summary>  That uniquenick is reserved and only exists to be returned by GetUniqueNick if no other uniquenicks are valid.  It cannot be registered under.</summary>
		GP_REGISTERUNIQUENICK_RESERVED = 0x1002,
		
		/// <summary>  That namespace either does not exist or is not active at this time.</summary>
		GP_REGISTERUNIQUENICK_BAD_NAMESPACE = 0x1003
	}
}
