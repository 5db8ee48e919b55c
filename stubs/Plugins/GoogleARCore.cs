// Stand-in for the Google ARCore SDK for Unity (namespaces GoogleARCore, GoogleARCoreInternal and
// GoogleARCore.Examples.Common): the members the app calls, over a device that is not there. The
// host plays the device: Session.HostAddPlane reports a detected plane and makes the session
// track; that host-facing API is this stand-in's own, not ARCore's.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleARCore
{
    public enum SessionStatus
    {
        None,
        Tracking,
        LostTracking
    }

    public enum TrackableQueryFilter
    {
        All,
        /// <summary>Only trackables first reported in this frame.</summary>
        New
    }

    public enum DetectedPlaneFindingMode
    {
        Disabled,
        HorizontalAndVertical
    }

    public enum LightEstimateState
    {
        NotValid,
        Valid
    }

    /// <summary>Something the device tracks in the world.</summary>
    public abstract class Trackable
    {
        internal int m_FirstReportedFrame = -1;
    }

    /// <summary>A flat surface the device found.</summary>
    public class DetectedPlane : Trackable
    {
        public Pose CenterPose { get; internal set; }
    }

    /// <summary>The device's AR session.</summary>
    public static class Session
    {
        static readonly List<Trackable> s_Trackables = new List<Trackable>();

        public static SessionStatus Status { get; private set; }

        /// <summary>
        /// Fills the list (cleared first) with the trackables of that type; with New only those
        /// first reported in this frame, so a plane is new in the frame of its first query.
        /// </summary>
        public static void GetTrackables<T>(List<T> trackables, TrackableQueryFilter filter = TrackableQueryFilter.All) where T : Trackable
        {
            trackables.Clear();
            foreach (Trackable t in s_Trackables)
            {
                T item = t as T;
                if (item == null) continue;
                if (filter == TrackableQueryFilter.New)
                {
                    if (t.m_FirstReportedFrame < 0) t.m_FirstReportedFrame = Time.frameCount;
                    if (t.m_FirstReportedFrame != Time.frameCount) continue;
                }
                trackables.Add(item);
            }
        }

        /// <summary>
        /// Stand-in only (the host plays the device): the device finds a horizontal plane centred at
        /// the point; the session is Tracking from now on.
        /// </summary>
        public static DetectedPlane HostAddPlane(Vector3 center)
        {
            DetectedPlane plane = new DetectedPlane { CenterPose = new Pose(center, Quaternion.identity) };
            s_Trackables.Add(plane);
            Status = SessionStatus.Tracking;
            return plane;
        }

        /// <summary>Stand-in only: forgets every plane; the status goes back to None.</summary>
        public static void HostReset()
        {
            s_Trackables.Clear();
            Status = SessionStatus.None;
        }
    }

    public struct LightEstimate
    {
        public LightEstimateState State { get; internal set; }
        public float PixelIntensity { get; internal set; }
        public Color ColorCorrection { get; internal set; }
    }

    /// <summary>The current camera frame.</summary>
    public static class Frame
    {
        /// <summary>While the session tracks: a valid, neutral estimate (white light of average intensity).</summary>
        public static LightEstimate LightEstimate
        {
            get
            {
                if (Session.Status != SessionStatus.Tracking)
                {
                    return new LightEstimate { State = LightEstimateState.NotValid };
                }
                return new LightEstimate { State = LightEstimateState.Valid, PixelIntensity = 0.466f, ColorCorrection = Color.white };
            }
        }
    }

    /// <summary>The session's settings (an asset in Unity).</summary>
    public class ARCoreSessionConfig : ScriptableObject
    {
        public DetectedPlaneFindingMode PlaneFindingMode = DetectedPlaneFindingMode.HorizontalAndVertical;
    }

    /// <summary>The component that runs the session in a scene.</summary>
    public class ARCoreSession : MonoBehaviour
    {
        public ARCoreSessionConfig SessionConfig = ScriptableObject.CreateInstance<ARCoreSessionConfig>();
    }

    /// <summary>Draws the camera image behind the scene; here there is no image.</summary>
    public class ARCoreBackgroundRenderer : MonoBehaviour
    {
    }

}

namespace GoogleARCore.Examples.Common
{
    /// <summary>
    /// The app's copy of the SDK example that shows the feature points while the device scans;
    /// there are no points to show here. Turned off once a plane is found.
    /// </summary>
    public class AndroidPointcloudVisualizer : MonoBehaviour
    {
    }
}

namespace GoogleARCoreInternal
{
    /// <summary>Marks a method that may allocate every frame.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SuppressMemoryAllocationErrorAttribute : Attribute
    {
        public bool IsWarning { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>The project's ARCore settings.</summary>
    public class ARCoreProjectSettings
    {
        static ARCoreProjectSettings s_Instance;
        public static ARCoreProjectSettings Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = new ARCoreProjectSettings();
                return s_Instance;
            }
        }

        public bool IsInstantPreviewEnabled = false;
    }
}
