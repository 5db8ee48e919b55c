/*
 * Renders a camera offscreen into a screen-sized RenderTexture and reads it back into a Texture2D.
 * One overload saves a given camera's image as PNG under ResourceManager's localPath, the other
 * saves the main camera's image into a DCIM folder and passes that path to Bridging.CallIosMethod.
 * TackPictureBackGround renders the child background camera with a command buffer borrowed from
 * this object's camera. Every variant restores RenderTexture.active, clears the camera's
 * targetTexture and destroys the temporary RenderTexture.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MCamera : MonoBehaviour {

   public Camera OnlayBackground;
    void Awake () {
        // The child named "Camera" found here is the camera TackPictureBackGround renders with.
        OnlayBackground = transform.Find ("Camera").GetComponent<Camera>();
    }

    public byte[] TackPicture (Camera m_Camera, string filename) {
        RenderTexture currentRT = RenderTexture.active;
        // Screen-sized target with a 16-bit depth buffer, so the PNG matches the screen
        // resolution.
        RenderTexture rt = new RenderTexture (Screen.width, Screen.height, 16);
        m_Camera.targetTexture = rt;
        m_Camera.Render ();

        // 激活这个rendertexture并且将图像读取到Texture2D中
        RenderTexture.active = rt;
        Texture2D screenshot = new Texture2D (Screen.width, Screen.height);
        // ReadPixels copies from RenderTexture.active, which is why rt is made active just before.
        screenshot.ReadPixels (new Rect (0, 0, screenshot.width, screenshot.height), 0, 0);
        screenshot.Apply ();
        string path = ResourceManager.Instance.localPath + filename;

        // 最后将这些纹理数据，成һ个png图片文件
        byte[] bytes = screenshot.EncodeToPNG ();
       
        System.IO.File.WriteAllBytes (path, bytes);

        // Putting back the previous active target and clearing targetTexture returns the camera to
        // rendering normally before rt is destroyed.
        RenderTexture.active = currentRT;
        m_Camera.targetTexture = null;
        Destroy (rt);
        return bytes;
    }
    public Texture2D TackPicture () {
        // Names use the pattern year-month-day-hour-minute-second, so two captures in the same
        // second get the same name.
        string fileName = System.DateTime.Now.ToString ("yyyy-MM-dd-HH-mm-ss");
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture rt = new RenderTexture (Screen.width, Screen.height, 16);
        Camera.main.targetTexture = rt;
        Camera.main.Render ();


        // 激活这个rendertexture并且将图像读取到Texture2D中
        RenderTexture.active = rt;
        Texture2D screenshot = new Texture2D (Screen.width, Screen.height);
        screenshot.ReadPixels (new Rect (0, 0, screenshot.width, screenshot.height), 0, 0);
        screenshot.Apply ();
        string path = ResourceManager.Instance.localPath + fileName + ".png";
        // Keeps persistentDataPath up to the first "Android" and appends "DCIM/" with the name, so
        // "/storage/emulated/0/Android/data/app/files" becomes
        // "/storage/emulated/0/DCIM/<name>.png".
        path = Application.persistentDataPath.Substring (0, Application.persistentDataPath.IndexOf ("Android")) + "DCIM/" + fileName + ".png";

        // 最后将这些纹理数据，成һ个png图片文件
        byte[] bytes = screenshot.EncodeToPNG ();
        // 保存
        System.IO.File.WriteAllBytes (path, bytes);
        RenderTexture.active = currentRT;
        Camera.main.targetTexture = null;
        Destroy (rt);

       Bridging.CallIosMethod("SavePhoto",path);
        // Only rt is destroyed; the returned texture stays alive and belongs to the caller.
        return screenshot;
    }

    public Texture2D TackPictureBackGround () {
        Debug.Log (OnlayBackground);
        // The background camera is switched on only for this capture and off again at the end.
        OnlayBackground.gameObject.SetActive (true);
        // Copies the first BeforeForwardOpaque command buffer of this object's camera onto
        // OnlayBackground for this capture; this throws if that camera has none.
        UnityEngine.Rendering.CommandBuffer buffer = GetComponent<Camera> ().GetCommandBuffers (UnityEngine.Rendering.CameraEvent.BeforeForwardOpaque)[0];
        OnlayBackground.AddCommandBuffer (UnityEngine.Rendering.CameraEvent.BeforeForwardOpaque, buffer);

        RenderTexture currentRT = RenderTexture.active;
        RenderTexture rt = new RenderTexture (Screen.width, Screen.height, 16);
        OnlayBackground.targetTexture = rt;
        OnlayBackground.Render ();

        // 激活这个rendertexture并且将图像读取到Texture2D中
        RenderTexture.active = rt;
        Texture2D screenshot = new Texture2D (Screen.width, Screen.height);
        screenshot.ReadPixels (new Rect (0, 0, screenshot.width, screenshot.height), 0, 0);
        screenshot.Apply ();
        // After the readback the added buffer comes off, the active target and the camera's target
        // are put back, and the background camera is turned off again.
        OnlayBackground.RemoveCommandBuffer (UnityEngine.Rendering.CameraEvent.BeforeForwardOpaque, buffer);
        RenderTexture.active = currentRT;
        OnlayBackground.targetTexture = null;
        Destroy (rt);
        OnlayBackground.gameObject.SetActive (false);
        Debug.Log (OnlayBackground);

        return screenshot;
    }
}
