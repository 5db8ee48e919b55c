// Stand-in for Apple's ARKit plug-in for Unity (namespace UnityEngine.XR.iOS): the members the app
// calls. There is no ARKit on this (Android) player: the session keeps the configuration it was
// run with and raises no anchor events.
namespace UnityEngine.XR.iOS
{
    public enum UnityARPlaneDetection
    {
        None,
        Horizontal
    }

    /// <summary>A plane ARKit found: its id and its pose as a matrix.</summary>
    public struct ARPlaneAnchor
    {
        public string identifier;
        public Matrix4x4 transform;
    }

    public static class UnityARMatrixOps
    {
        /// <summary>The translation of a pose matrix.</summary>
        public static Vector3 GetPosition(Matrix4x4 matrix)
        {
            Vector4 column = matrix.GetColumn(3);
            return new Vector3(column.x, column.y, column.z);
        }

        /// <summary>The rotation of a pose matrix: its forward (z) column turned up along its y column.</summary>
        public static Quaternion GetRotation(Matrix4x4 matrix)
        {
            Vector4 forward = matrix.GetColumn(2);
            Vector4 up = matrix.GetColumn(1);
            return Quaternion.LookRotation(new Vector3(forward.x, forward.y, forward.z), new Vector3(up.x, up.y, up.z));
        }
    }

    public class ARKitWorldTrackingSessionConfiguration
    {
        public UnityARPlaneDetection planeDetection = UnityARPlaneDetection.Horizontal;
        public bool getPointCloudData = true;
        public bool enableLightEstimation = true;
    }

    public delegate void ARAnchorAdded(ARPlaneAnchor anchorData);
    public delegate void ARAnchorUpdated(ARPlaneAnchor anchorData);
    public delegate void ARAnchorRemoved(ARPlaneAnchor anchorData);

    /// <summary>The ARKit session.</summary>
    public class UnityARSessionNativeInterface
    {
        static UnityARSessionNativeInterface s_Session;

        public static event ARAnchorAdded ARAnchorAddedEvent;
        public static event ARAnchorUpdated ARAnchorUpdatedEvent;
        public static event ARAnchorRemoved ARAnchorRemovedEvent;

        public static UnityARSessionNativeInterface GetARSessionNativeInterface()
        {
            if (s_Session == null) s_Session = new UnityARSessionNativeInterface();
            return s_Session;
        }

        /// <summary>The configuration the session was last run with.</summary>
        public ARKitWorldTrackingSessionConfiguration Configuration { get; private set; }

        public void RunWithConfig(ARKitWorldTrackingSessionConfiguration config)
        {
            Configuration = config;
        }

        /// <summary>No user anchors are ever added on this player, so there is none to remove.</summary>
        public void RemoveUserAnchor(string anchorId)
        {
        }
    }
}
