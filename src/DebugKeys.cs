/*
 * Handles two debug keys each frame: L removes the user anchor whose identifier is ssss from the
 * native AR session and loads the scene at build index 6, and D clears ProductsController's
 * current product.
 */
using UnityEngine;

public class DebugKeys : MonoBehaviour
{
    public Transform t;

    public Texture2D image;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.L))
        {
            Debug.Log("------------------zhi xing ---------------");
            UnityEngine.XR.iOS.UnityARSessionNativeInterface.GetARSessionNativeInterface().RemoveUserAnchor(ssss);
            UnityEngine.SceneManagement.SceneManager.LoadScene(6);
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            ProductsController.Instance.CurrentProduct = null;
        }

    }
    public string ssss=string.Empty;

}
