using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnenix.Utils
{
	/// <summary>
	/// A debug overlay (OnGUI, while show is set): frame rate, managed memory, allocation rate, GC counts and the
	/// key/value lines registered with RegisterDebugInfo.
	/// </summary>
	public class AllocationStats : MonoBehaviour
	{
		public bool show = false;

		private readonly List<string> infoKeys = new List<string>();
		private readonly Dictionary<string, string> infoValues = new Dictionary<string, string>();

		private float fps = 0f;
		private float allocRate = 0f;
		private int frames = 0;
		private float elapsed = 0f;
		private long lastAllocated = 0;

		public void RegisterDebugInfo(string _key, string _value)
		{
			if (_key == null)
			{
				return;
			}
			if (!infoValues.ContainsKey(_key))
			{
				infoKeys.Add(_key);
			}
			infoValues[_key] = _value;
		}

		void Start()
		{
			lastAllocated = GC.GetTotalAllocatedBytes(false);
		}

		void Update()
		{
			frames++;
			elapsed += Time.unscaledDeltaTime;
			if (elapsed >= 1f)
			{
				long allocated = GC.GetTotalAllocatedBytes(false);
				fps = frames / elapsed;
				allocRate = (allocated - lastAllocated) / elapsed;
				lastAllocated = allocated;
				frames = 0;
				elapsed = 0f;
			}
		}

		void OnGUI()
		{
			if (!show)
			{
				return;
			}
			GUILayout.Label("FPS: " + fps.ToString("0.0"));
			GUILayout.Label("Memory: " + (GC.GetTotalMemory(false) / (1024f * 1024f)).ToString("0.00") + " MB");
			GUILayout.Label("Allocation rate: " + (allocRate / 1024f).ToString("0.0") + " KB/s");
			GUILayout.Label("GC: " + GC.CollectionCount(0) + " / " + GC.CollectionCount(1) + " / " + GC.CollectionCount(2));
			foreach (string key in infoKeys)
			{
				GUILayout.Label(key + ": " + infoValues[key]);
			}
		}
	}

} // namespace
