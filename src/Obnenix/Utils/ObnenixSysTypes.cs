namespace Obnenix.Utils
{
	/// <summary>
	/// The device kind ObnenixSys.GetSysType detects; 0 (Unknown) means not detected.
	/// </summary>
	public enum SysType
	{
		Unknown = 0,
		UnityEditor,
		iPhone5,
		iPad,
		newPad,
		iPhone4s,
		iPhone3,
		Android,
		WebPlayer,
		Windows,
	}

	/// <summary>
	/// The system ObnenixSys.GetOSType detects; 0 (Unknown) means not detected.
	/// </summary>
	public enum OSType
	{
		Unknown = 0,
		UnityEditor,
		iOS,
		Android,
		WebPlayer,
		Windows,
	}

} // namespace
