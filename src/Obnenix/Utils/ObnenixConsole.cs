using UnityEngine;

namespace Obnenix.Utils
{
	/// <summary>
	/// The app's in-game console (GlobalData.appConsole): shows nothing here.
	/// </summary>
	public class ObnenixConsole : MonoBehaviour
	{
		public bool show = false;
	}

} // namespace
