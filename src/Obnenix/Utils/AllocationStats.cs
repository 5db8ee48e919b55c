using UnityEngine;

namespace Obnenix.Utils
{
	/// <summary>
	/// The app's debug info holder (GlobalData.appDebugInfo): shows nothing here.
	/// </summary>
	public class AllocationStats : MonoBehaviour
	{
		public bool show = false;

		public void RegisterDebugInfo(string _key, string _value)
		{
		}
	}

} // namespace
