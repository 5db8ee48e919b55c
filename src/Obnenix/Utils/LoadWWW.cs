using System;
using System.Collections;
using UnityEngine;

namespace Obnenix.Utils
{
	/// <summary>
	/// Fetches a URL with WWW on a host object of its own, hands the finished WWW to the callback (which disposes
	/// it) and destroys itself. Create on the main thread.
	/// </summary>
	public class LoadWWW : MonoBehaviour
	{
		public static void Create(string _url, Action<WWW> _onDone)
		{
			GameObject go = new GameObject("LoadWWW");
			DontDestroyOnLoad(go);
			LoadWWW one = go.AddComponent<LoadWWW>();
			one.StartCoroutine(one.Load(_url, _onDone));
		}

		IEnumerator Load(string _url, Action<WWW> _onDone)
		{
			WWW www = new WWW(_url);
			yield return www;
			try
			{
				if (_onDone != null)
				{
					_onDone(www);
				}
				else
				{
					www.Dispose();
				}
			}
			finally
			{
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Fetches a URL with WWW (decrypting the bytes with ObnenixFile.DecryptDES when encrypted) and calls back
	/// once, on the main thread, with "" and the bytes on success or the error and null; then destroys itself.
	/// Create on the main thread.
	/// </summary>
	public class LoadFileWWW : MonoBehaviour
	{
		public static void Create(string _url, bool _encrypted, string _key, Action<string, byte[]> _onDone)
		{
			GameObject go = new GameObject("LoadFileWWW");
			DontDestroyOnLoad(go);
			LoadFileWWW one = go.AddComponent<LoadFileWWW>();
			one.StartCoroutine(one.Load(_url, _encrypted, _key, _onDone));
		}

		IEnumerator Load(string _url, bool _encrypted, string _key, Action<string, byte[]> _onDone)
		{
			WWW www = new WWW(_url);
			yield return www;
			string error = www.error;
			byte[] data = null;
			if (string.IsNullOrEmpty(error))
			{
				error = string.Empty;
				data = www.bytes;
				if (_encrypted && data != null)
				{
					data = ObnenixFile.DecryptDES(data, _key);
				}
			}
			www.Dispose();
			try
			{
				if (_onDone != null)
				{
					_onDone(error, data);
				}
			}
			finally
			{
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// As LoadFileWWW, but the (decrypted) bytes become an AssetBundle: the callback gets "" and the bundle (null
	/// when the data makes none), or the error and null.
	/// </summary>
	public static class LoadBundleWWW
	{
		public static void Create(string _url, bool _encrypted, string _key, Action<string, AssetBundle> _onDone)
		{
			LoadFileWWW.Create(_url, _encrypted, _key, (string error, byte[] data) =>
			{
				if (_onDone != null)
				{
					_onDone(error, error == string.Empty ? AssetBundle.LoadFromMemory(data) : null);
				}
			});
		}
	}

} // namespace
