using System.Collections.Generic;

namespace Obnenix.Utils
{
	/// <summary>
	/// The SDK's list: a List&lt;T&gt; (ToArray gives a T[] copy).
	/// </summary>
	public class ImprovedList<T> : List<T>
	{
		public ImprovedList()
		{
		}
	}

	/// <summary>
	/// The SDK's dictionary: a Dictionary&lt;K,V&gt;. Remove may be called while Values is being enumerated.
	/// </summary>
	public class ObnenixDictionary<K, V> : Dictionary<K, V>
	{
		public ObnenixDictionary()
		{
		}
	}

} // namespace
