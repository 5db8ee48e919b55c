namespace Obnenix.Sync
{
	/// <summary>
	/// The version stamp of a sync pack, kept as JSON in &lt;pack&gt;/config.txt (no file: version 0).
	/// </summary>
	public class ObnenixSyncConfig
	{
		public int ver;
	}

} // namespace
