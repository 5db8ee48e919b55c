/*
 * Maps Unity's Application.platform to the project's own SysType and OSType values and caches each
 * answer in a static field, so after a known value is found the lookup is not repeated. GetSysType
 * also guesses the iOS device from the screen's pixel size, while GetOSType only names the
 * platform family. The two methods are static and independent, and the constructor holds no state.
 */
using UnityEngine;

namespace Obnenix.Utils {
public class ObnenixSys 
{
    /// <summary>
    /// Starts at Unknown and stays there for any platform the switch does not list, or for an iOS
    /// screen size that no test matches; in those cases the switch runs again on every call.
    /// </summary>
    static SysType sysType = SysType.Unknown;
    static OSType osType;
 
    public ObnenixSys() 
    {}
 
    static public SysType GetSysType() 
    {
        if (sysType == SysType.Unknown) 
        {
            switch (Application.platform) 
            {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                    sysType = SysType.UnityEditor;
                    break;
                case RuntimePlatform.IPhonePlayer:
                {
                    // Tests run in order and the first match wins. Only this first test also reads
                    // height, so both 640x1136 and 1136x640 give iPhone5. The later tests read
                    // width alone, e.g. a 768-wide screen gives iPad.
                    if (Screen.width == 1136 || Screen.height == 1136) 
                    {
                        sysType = SysType.iPhone5;
                    }
                    else if (Screen.width == 1024 || Screen.width == 768) 
                    {
                        sysType = SysType.iPad;
                    }
                    else if (Screen.width == 2048 || Screen.width == 1536) 
                    {
                        sysType = SysType.newPad;
                    }
                    else if (Screen.width == 960 || Screen.width == 640) 
                    {
                        sysType = SysType.iPhone4s;
                    }
                    else if (Screen.width == 480 || Screen.width == 320) 
                    {
                        sysType = SysType.iPhone3;
                    }
                    break;
                }
                case RuntimePlatform.Android:
                    sysType = SysType.Android;
                    break;
 
                case RuntimePlatform.WebGLPlayer:
                    sysType = SysType.WebPlayer;
                    break;
 
                case RuntimePlatform.WindowsPlayer:
                    sysType = SysType.Windows;
                    break;
            }
        }
 
        return sysType;
    }
 
    static public OSType GetOSType() 
    {
        // osType has no initializer and starts at the enum's default value; the switch re-runs
        // only while that value equals Unknown.
        if (osType == OSType.Unknown) 
        {
            switch (Application.platform) 
            {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                    osType = OSType.UnityEditor;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    osType = OSType.iOS;
                    break;
                case RuntimePlatform.Android:
                    osType = OSType.Android;
                    break;
 
                case RuntimePlatform.WebGLPlayer:
                    osType = OSType.WebPlayer;
                    break;
 
                case RuntimePlatform.WindowsPlayer:
                    osType = OSType.Windows;
                    break;
            }
        }
 
        return osType;
    }
}

}
