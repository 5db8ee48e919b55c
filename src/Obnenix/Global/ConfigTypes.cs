namespace Obnenix.Network
{
	/// <summary>
	/// Which server list of Config the connection uses: IntranetServer (LAN), PublicServer (WAN) or
	/// OfficialServer. Stored as its number in config.json (connection_type).
	/// </summary>
	public enum ConnectionType
	{
		Intranet = 0,
		PublicTest = 1,
		Official = 2,
	}

} // namespace

namespace Obnenix.Global
{
	/// <summary>
	/// The type of Config.payVersion; no value is named by any caller (config.json stores a number).
	/// </summary>
	public enum PayVersion
	{
	}

} // namespace
