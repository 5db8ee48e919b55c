namespace Obnenix.Lib
{
	/// <summary>
	/// Log levels for ObnenixLog (as Android's log priorities); a line shows when its level is at least
	/// ObnenixLog.m_enableLogLevel.
	/// </summary>
	public enum OBNENIX_PRIORITY
	{
		OBNENIX_PRIORITY_VERBOSE = 2,
		OBNENIX_PRIORITY_DEBUG = 3,
		OBNENIX_PRIORITY_INFO = 4,
		OBNENIX_PRIORITY_WARN = 5,
		OBNENIX_PRIORITY_ERROR = 6,
	}

} // namespace

namespace Obnenix.Core
{
	// Imported by ObnenixLog.cs; nothing in it is used.
}
