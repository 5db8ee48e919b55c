namespace Obnenix.Utils
{
	/// <summary>
	/// Runs coroutines for code that has none of its own: the SDK's coroutine host, InternalCoroutineManager.
	/// </summary>
	public static class CoroutineManager
	{
		public static InternalCoroutineManager Instance
		{
			get { return InternalCoroutineManager.Instance; }
		}
	}

} // namespace
