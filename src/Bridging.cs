using UnityEngine;
using System.Runtime.InteropServices;

public class Bridging : MonoBehaviour
{
    /// <summary>
    /// "__Internal" resolves against symbols linked into the iOS app itself.
    /// </summary>
    [DllImport("__Internal")]  //iOS端需要这行代码进行动态链接
    extern static string UnityCallIOS(string Method, string data);

    /// <summary>
    /// Unity调用安卓和IOS的方法
    /// </summary>
    /// <param name="method">对应安卓或者IOS方法的函数名</param>
    /// <param name="data">SDK传输给Unity的参数</param>
    /// <returns></returns>
    public static string CallIosMethod(string method, string data)
    {
#if UNITY_IOS
        // On iOS the method name and data go to the iOS app's UnityCallIOS.
        return UnityCallIOS(method, data);
#else
        // Both known methods go through Android's current activity. Any other method does nothing,
        // and "OK" is always returned.
        if (method == "ExitUnity")
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");   //固定写法
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");  //固定写法
            // The host activity must define GetDesignScheme and Finish. They are called in this
            // order.
            jo.Call("GetDesignScheme", data);                               //固定写法("方法名",参数)
            jo.Call("Finish");                               //固定写法("方法名",参数)
            jo.Dispose();
            jc.Dispose();

            return "OK";
        }
        else if (method == "SavePhoto")
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");   //固定写法
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");  //固定写法
            jo.Call("showAlbumPhoto", data);                               //固定写法("方法名",参数)
            jo.Dispose();
            jc.Dispose();
            return "OK";
        }
        return "OK";
#endif
    }
}
