// The Android host's activity (com.unity3d.player.UnityPlayer.currentActivity) as the app calls it:
// every `jo.Call("Name", ...)` / `jo.Call<T>("Name", ...)` in src/ reaches the method of that name here.
//   DataManager: GetInterfaceData, GetWhichScene, GetTexturePath
//   Bridging.CallIosMethod: GetDesignScheme + Finish ("ExitUnity"), showAlbumPhoto ("SavePhoto")
//   CanvasOverlayEventsController.StepOneReturn: ReturnToAndroidStudio + Finish
using System;

namespace WeldadexExample
{
    public sealed class Activity
    {
        readonly Settings m_Settings;
        /// <summary>Raised when the app calls Finish (the host would close the Unity view).</summary>
        public event Action Finished;
        public bool IsFinished { get; private set; }
        /// <summary>What the app handed back with GetDesignScheme ("success" after a save, "" on return).</summary>
        public string LastDesignScheme { get; private set; }

        public Activity(Settings settings) { m_Settings = settings; }

        static void Say(string text) { Console.Out.WriteLine("[activity] " + text); }

        // ---- asked by the app; answered from the settings ----
        public string GetInterfaceData()
        {
            string json = m_Settings.InterfaceJson();
            Say("GetInterfaceData -> " + json);
            return json;
        }
        public int GetWhichScene()
        {
            Say("GetWhichScene -> " + m_Settings.Interface.SceneIndex);
            return m_Settings.Interface.SceneIndex;
        }
        public string GetTexturePath()
        {
            string path = m_Settings.Resolve(m_Settings.Interface.TextureBytes) ?? string.Empty;
            Say("GetTexturePath -> " + path);
            return path;
        }

        // ---- told by the app; printed ----
        public void GetDesignScheme(string data)
        {
            LastDesignScheme = data;
            Say("GetDesignScheme(\"" + data + "\")");
        }
        public void showAlbumPhoto(string path) { Say("showAlbumPhoto(\"" + path + "\")"); }
        public void ReturnToAndroidStudio() { Say("ReturnToAndroidStudio()"); }
        public void Finish()
        {
            Say("Finish()");
            IsFinished = true;
            Finished?.Invoke();
        }
    }
}
