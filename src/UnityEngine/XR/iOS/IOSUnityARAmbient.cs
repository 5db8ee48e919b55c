/*
 * Empty MonoBehaviour in the UnityEngine.XR.iOS namespace, with no behaviour of its own.
 */
using UnityEngine;

namespace UnityEngine.XR.iOS
{
    public class IOSUnityARAmbient : MonoBehaviour {}
}
