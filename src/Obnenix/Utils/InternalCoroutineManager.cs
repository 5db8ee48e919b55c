using System.Collections;
using UnityEngine;

namespace Obnenix.Utils
{
	/// <summary>
	/// The SDK's own coroutine host (kept across scene loads), made on first use of Instance on the main thread.
	/// </summary>
	public class InternalCoroutineManager : TTMonoBehaviour
	{
		private static InternalCoroutineManager s_instance = null;

		public static InternalCoroutineManager Instance
		{
			get
			{
				if (s_instance == null)
				{
					GameObject go = new GameObject("InternalCoroutineManager");
					DontDestroyOnLoad(go);
					s_instance = go.AddComponent<InternalCoroutineManager>();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Starts the routine on the host and forgets it; from another thread it starts on the main thread.
		/// </summary>
		public static void PostCoroutine(IEnumerator _routine)
		{
			if (_routine == null)
			{
				return;
			}
			if (MainThreadEventPoster.IsMainThread)
			{
				Instance.StartCoroutine(_routine);
			}
			else
			{
				MainThreadEventPoster.PostEvent(delegate { Instance.StartCoroutine(_routine); });
			}
		}
	}

} // namespace
