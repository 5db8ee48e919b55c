using System;
using System.IO;

namespace Obnenix.Utils
{
	/// <summary>
	/// Appends time-stamped lines to a log file (created with its folder when missing). Callable from any thread.
	/// </summary>
	public static class LogWriter
	{
		private static readonly object lockObj = new object();

		public static void Write(string _path, string _text)
		{
			if (string.IsNullOrEmpty(_path))
			{
				return;
			}
			string line = "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture) + "] " + _text + Environment.NewLine;
			lock (lockObj)
			{
				string folder = Path.GetDirectoryName(_path);
				if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}
				File.AppendAllText(_path, line);
			}
		}
	}

} // namespace
