/*
 * Drives a two-step setup screen over the room photo. Step one's Next hides the controller panel,
 * shows step two, and lays an arrow on screen between two world corners of MeshController's box.
 * Step two's Return goes back to step one. Its Next stores the camera settings, background,
 * height, scale and the four base corners in SceneDataController, then uploads the photo and loads
 * scene 2 once the upload answers. Step one's Return hands control back to the Android activity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CanvasOverlayEventsController : MonoBehaviour {
    public Image i1;
    public Image i2;


    public Button stepOneButton_Return;
    public Button stepOneButton_Next;

    public Button stepTwoButton_Return;
    public Button stepTwoButton_Next;

    public GameObject panal_Controller;
    public GameObject panal_StepOne;
    public GameObject panal_StepTwo;
    public GameObject image_Loading;
    public ScrollViewRuler scrollViewRuler;

    public RectTransform arrow;


    /// <summary>
    /// Cached in Awake so every handler below uses the same MeshController.
    /// </summary>
    MeshController meshController;

    void Awake()
    {
        meshController = MeshController.Instance;
    }
    // Use this for initialization
    void Start () {
        stepOneButton_Return.onClick.AddListener(StepOneReturn);
        stepOneButton_Next.onClick.AddListener(StepOneNextStep);
        stepTwoButton_Return.onClick.AddListener(StepTwoReturn);
        stepTwoButton_Next.onClick.AddListener(StepTwoNextStep);

    }

    void StepTwoNextStep()
    {
        SceneDataController.Instance.canAdjustBackground = false;
        StartCoroutine(LoadScene());
    }
    /// <summary>
    /// The half-second wait lets the loading image show before the data is gathered.
    /// </summary>
    IEnumerator LoadScene()
    {
        image_Loading.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        SceneDataController sceneDataController = SceneDataController.Instance;
        sceneDataController.cameraData = new CameraData();
        sceneDataController.cameraData.fov = Camera.main.fieldOfView;
        sceneDataController.cameraData.far = Camera.main.farClipPlane;
        sceneDataController.cameraData.near = Camera.main.nearClipPlane;
        sceneDataController.cameraData.position = Camera.main.transform.position;
        sceneDataController.cameraData.rotation = Camera.main.transform.rotation;
        sceneDataController.background = meshController.background.sprite;
        sceneDataController.high = meshController.high;
        // Mesh height divided by the ruler's reading in metres, which is metres plus centimetres
        // over 100. For example, a mesh height of 3 against a 1.5 m reading gives a scale of 2.
        sceneDataController.scale = meshController.high / (scrollViewRuler.ValueM+scrollViewRuler.ValueCM/100);
        // The list is cleared first so that repeated visits don't add up. The four corners go in
        // as world points, in order v1 to v4, through g1's transform.
        sceneDataController.pointers.Clear();
        sceneDataController.pointers.Add(meshController.g1.transform.TransformPoint(meshController.v1));
        sceneDataController.pointers.Add(meshController.g1.transform.TransformPoint(meshController.v2));
        sceneDataController.pointers.Add(meshController.g1.transform.TransformPoint(meshController.v3));
        sceneDataController.pointers.Add(meshController.g1.transform.TransformPoint(meshController.v4));
        DataManager.Instance.addUserPhoto((obj) => {
            Debug.Log("-------------------------addUserPhoto Return -----------------------" + obj);
            // The scene loads only inside the upload callback, whatever it returns.
            SceneManager.LoadScene(2);
        });
        
    }

    void StepOneReturn()
    {
        // Calls the two activity methods by name through AndroidJavaClass. This only does anything
        // on Android.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("ReturnToAndroidStudio");
        jo.Call("Finish");
    }

    void StepTwoReturn()
    {

        // Undoes StepOneNextStep's panel switch and sets b back to true.
        meshController.b = true;
        panal_Controller.SetActive(true);

        panal_StepTwo.SetActive(false);
        panal_StepOne.SetActive(true);
    }

    void StepOneNextStep()
    {
        SceneDataController.Instance.canAdjustBackground = false;
        panal_Controller.SetActive(false);
        panal_StepTwo.SetActive(true);
        panal_StepOne.SetActive(false);
        // The arrow is placed after the panels switch, using the v3 and vv3 corners in world
        // space.
        ResizeArrow(arrow, meshController.g1.transform.TransformPoint(meshController.v3), meshController.g1.transform.TransformPoint(meshController.vv3));    //选择仪器，(所有相关3d到2d的）坐标转换在调节仪器之前
    }

    /// <summary>
    /// Moves the arrow and marker i1 to v1's screen point, and marker i2 to v2's. The arrow's
    /// height becomes the markers' vertical gap in local space, and it turns to point from i1
    /// toward i2.
    /// </summary>
    public void ResizeArrow(RectTransform arrow, Vector3 v1, Vector3 v2)
    {
        Debug.Log(v1 + "-----" + v2);

       Vector3 point1= Camera.main.WorldToScreenPoint(v1);
        arrow.position = point1;
        i1.transform.position = point1;

        Vector3 point2 = Camera.main.WorldToScreenPoint(v2);
        i2.transform.position = point2;
        // The height step and the angle step both read the markers' local positions, which are set
        // by the two position assignments above.
        Debug.Log(i1.rectTransform.position.y + "++++++++" + i2.rectTransform.localPosition.y);
        //算箭头缩放比
        arrow.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Abs(i1.rectTransform.localPosition.y - i2.rectTransform.localPosition.y));
        //算旋转角度
        int x = Vector3.Cross(new Vector3(0, 1, 0), i2.rectTransform.localPosition - i1.rectTransform.localPosition).z > 0 ? 1 : -1;
        // The angle from up to i1→i2 is unsigned, so the sign of the cross product's z picks the
        // direction. For example, with i2 to the right of i1, z is −1, so the arrow turns −90°,
        // which is clockwise.
        arrow.localRotation = Quaternion.Euler(new Vector3(0, 0, Vector3.Angle(new Vector3(0, 1, 0), i2.rectTransform.localPosition - i1.rectTransform.localPosition) * x));

    }
}
