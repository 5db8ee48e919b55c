/*
 * Holds named integer result codes that are compared with a reply's err field; ER_OK (0) is also
 * what Connection.RefreshCK returns.
 */
namespace Obnenix.Url
{
	/// <summary>
	/// Class error.
	/// </summary>
	public class Error
	{
		/// <summary>
		/// Same value as the -1 that HttpInterface.ErrorCode and Send return when no reply is
		/// stored; the -999 transport failure built by Connection has no constant here.
		/// </summary>
		public const int ER_UNKNOWN				= (-1);

		public const int ER_OK                      = (0);
		public const int ER_EMAILUSEREXIST          = (1);
		public const int ER_IDUSEREXIST             = (2);
		public const int ER_EMAILUSERNOTEXIST       = (3);
		public const int ER_IDUSERNOTEXIST          = (4);
		public const int ER_WRONGPASSWD             = (5);
		public const int ER_WRONGCK					= (6);
		public const int ER_ROUNDNOTEXIST			= (7);
		public const int ER_USERSELF				= (8);
		public const int ER_NOSOLDER				= (9);
		public const int ER_NOMAP					= (10);
		public const int ER_NOMONEY					= (11);
		public const int ER_WRONGLEVEL				= (12);
		public const int ER_WRONGREWARD				= (13);
		public const int ER_NOTMOREMONEY			= (14);
		public const int ER_CANNOTRANDOM			= (15);
		public const int ER_NEWRANDOM				= (16);
		/// <summary>
		/// The values are not contiguous and not in source order (35 to 37 precede 27 to 33), so
		/// don't treat them as a range.
		/// </summary>
		public const int ER_GUILD_NOTEXIT			= (24);
		public const int ER_GUILD_MEMBER_YET = 35;      
		public const int ER_NOT_GUILD_MEMBER = 36;      
		public const int ER_GUILD_PERMISSION_INSUFFICIENT = 37;

		public const int ER_NOSUCHARENA 				= (27);
		public const int ER_MAXGAMETIME					= (28);
		public const int ER_NOTHISHERO					= (29);
		public const int ER_NOTHIARENA					= (30);
		public const int ER_GAMEOVER					= (33);

		/// <summary>
		/// Initializes a new instance of the <see cref="Error"/> class.
		/// </summary>
		public Error()
		{

		}

	}

}
