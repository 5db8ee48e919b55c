namespace Obnenix.Lib
{
	/// <summary>
	/// Log levels for ObnenixLog (as Android's log priorities); a line shows when its level is at least
	/// ObnenixLog.m_enableLogLevel.
	/// </summary>
	public enum OBNENIX_PRIORITY
	{
		OBNENIX_PRIORITY_DEBUG = 3,
	}

} // namespace

namespace Obnenix.Core
{
	// Imported by ObnenixLog.cs; nothing in it is used.
}
