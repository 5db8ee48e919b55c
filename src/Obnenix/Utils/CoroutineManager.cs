using UnityEngine;

namespace Obnenix.Utils
{
	/// <summary>
	/// A MonoBehaviour kept across scene loads that runs coroutines for code that has none of its own.
	/// Made on first use of Instance (on the main thread).
	/// </summary>
	public class CoroutineManager : MonoBehaviour
	{
		private static CoroutineManager s_instance = null;

		public static CoroutineManager Instance
		{
			get
			{
				if (s_instance == null)
				{
					GameObject go = new GameObject("CoroutineManager");
					DontDestroyOnLoad(go);
					s_instance = go.AddComponent<CoroutineManager>();
				}
				return s_instance;
			}
		}
	}

} // namespace
