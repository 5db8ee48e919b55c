// Stand-in for the Unity engine: namespaces the scripts only import (UnityEngine.Playables,
// UnityEngine.SpatialTracking), each with one small type of Unity's so that the namespace exists.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1, Delayed = 2 }
}

namespace UnityEngine.SpatialTracking
{
    /// <summary>Drives a transform from a tracked device; there is no device here, so it holds its settings only.</summary>
    public class TrackedPoseDriver : MonoBehaviour
    {
    }
}
