using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Obnenix.Utils
{
	/// <summary>
	/// Runs calls from other threads on the main thread, in its Update. PostEvent queues a call; PostEventReturn
	/// waits for the result, and runs the call at once when already on the main thread or when there is no poster
	/// (before Create), so it cannot wait on itself.
	/// </summary>
	public class MainThreadEventPoster : MonoBehaviour
	{
		private static MainThreadEventPoster s_instance = null;
		private static volatile int s_mainThreadId = -1;
		private static readonly object lockObj = new object();
		private static List<Action> s_events = new List<Action>();

		public static void Create()
		{
			if (s_instance != null)
			{
				return;
			}
			s_mainThreadId = Thread.CurrentThread.ManagedThreadId;
			GameObject go = new GameObject("MainThreadEventPoster");
			DontDestroyOnLoad(go);
			s_instance = go.AddComponent<MainThreadEventPoster>();
		}

		/// <summary>
		/// True on the main thread, and whenever no poster runs (nothing could run a queued call).
		/// </summary>
		internal static bool IsMainThread
		{
			get
			{
				return s_mainThreadId < 0 || Thread.CurrentThread.ManagedThreadId == s_mainThreadId || ! HasPoster();
			}
		}

		private static bool HasPoster()
		{
			MainThreadEventPoster one = s_instance;
			return !object.ReferenceEquals(one, null) && one != null;
		}

		public static void PostEvent(Action _event)
		{
			if (_event == null)
			{
				return;
			}
			lock (lockObj)
			{
				s_events.Add(_event);
			}
		}

		public static object PostEventReturn(Func<object> _func)
		{
			if (_func == null)
			{
				return null;
			}
			if (IsMainThread)
			{
				return _func();
			}
			object result = null;
			Exception error = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim(false))
			{
				PostEvent(delegate
				{
					try
					{
						result = _func();
					}
					catch (Exception e)
					{
						error = e;
					}
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}
			if (error != null)
			{
				ExceptionDispatchInfo.Capture(error).Throw();
			}
			return result;
		}

		void Update()
		{
			s_mainThreadId = Thread.CurrentThread.ManagedThreadId;
			List<Action> todo;
			lock (lockObj)
			{
				if (s_events.Count == 0)
				{
					return;
				}
				todo = s_events;
				s_events = new List<Action>();
			}
			foreach (Action a in todo)
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		void OnDestroy()
		{
			if (object.ReferenceEquals(s_instance, this))
			{
				s_instance = null;
			}
		}
	}

} // namespace
