using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obnenix.Utils
{
	/// <summary>
	/// A MonoBehaviour whose coroutines can take a key: routines with the same key run one at a time, in the
	/// order they were started. A routine waits for the key at most timeout seconds (real time); then it logs a
	/// warning and runs anyway.
	/// </summary>
	public class TTMonoBehaviour : MonoBehaviour
	{
		/// <summary>
		/// A started routine: yield coroutine to wait for its end (a throw ends it, logged).
		/// </summary>
		public class Coroutine<T>
		{
			public UnityEngine.Coroutine coroutine;
		}

		private readonly Dictionary<string, LinkedList<object>> keyQueues = new Dictionary<string, LinkedList<object>>();

		public Coroutine<T> StartCoroutine<T>(IEnumerator _routine, string _key, float _timeout)
		{
			Coroutine<T> c = new Coroutine<T>();
			c.coroutine = StartCoroutine(RunLocked(_routine, _key, _timeout));
			return c;
		}

		private IEnumerator RunLocked(IEnumerator _routine, string _key, float _timeout)
		{
			object ticket = new object();
			LinkedList<object> queue = null;
			if (_key != null)
			{
				if (!keyQueues.TryGetValue(_key, out queue))
				{
					queue = new LinkedList<object>();
					keyQueues.Add(_key, queue);
				}
				queue.AddLast(ticket);
				float start = Time.realtimeSinceStartup;
				while (queue.First.Value != ticket)
				{
					if (Time.realtimeSinceStartup - start > _timeout)
					{
						Debug.LogWarning("TTMonoBehaviour: waited " + _timeout + " s for the key '" + _key + "'; running anyway");
						break;
					}
					yield return null;
				}
			}

			while (true)
			{
				object current;
				try
				{
					if (!_routine.MoveNext())
					{
						break;
					}
					current = _routine.Current;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					break;
				}
				yield return current;
			}

			if (queue != null)
			{
				queue.Remove(ticket);
				if (queue.Count == 0 && keyQueues.ContainsKey(_key) && keyQueues[_key] == queue)
				{
					keyQueues.Remove(_key);
				}
			}
		}
	}

} // namespace
