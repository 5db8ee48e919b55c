using System.Collections.Generic;
using UnityEngine;

namespace Obnenix.Utils
{
	/// <summary>
	/// An in-game log console: keeps the last log lines (Application.logMessageReceived) and shows them in OnGUI
	/// while show is set.
	/// </summary>
	public class ObnenixConsole : MonoBehaviour
	{
		public bool show = false;

		const int MAXLINES = 100;

		private readonly List<string> lines = new List<string>();

		void OnEnable()
		{
			Application.logMessageReceived += HandleLog;
		}

		void OnDisable()
		{
			Application.logMessageReceived -= HandleLog;
		}

		void HandleLog(string _condition, string _stackTrace, LogType _type)
		{
			string line = _type == LogType.Log ? _condition : "[" + _type + "] " + _condition;
			if ((_type == LogType.Error || _type == LogType.Exception) && !string.IsNullOrEmpty(_stackTrace))
			{
				line += "\n" + _stackTrace;
			}
			lines.Add(line);
			while (lines.Count > MAXLINES)
			{
				lines.RemoveAt(0);
			}
		}

		void OnGUI()
		{
			if (!show)
			{
				return;
			}
			foreach (string line in lines)
			{
				GUILayout.Label(line);
			}
		}
	}

} // namespace
