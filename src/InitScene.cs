/*
 * Sets up the room scene. Awake prepares camera setting data and the choose list. While the
 * component is enabled, the camera-setting-finished event pushes login product data into
 * ModelPool. Start applies the background image and letterboxes both cameras to its aspect ratio.
 * It also builds floor, wall and ceiling meshes from the outline points and height, configures the
 * main camera, chooses the menu layout, and turns the light to face the camera's yaw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;

public class InitScene : MonoBehaviour
{
    public Image image;
    public MenuButtonsController menuButtons;

    public Camera UICamera;

    public Transform trans_Lithting;

    public bool loadingOver;

    void Awake()
    {
        // Camera settings are initialised only when val is present. The choose list loads in
        // either case.
        if (DataManager.Instance.val != null) CameraSettingData.Instance.InitData(DataManager.Instance.val);
        DataManager.Instance.LoadChoseList();
    }
    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so handlers do not pile up when the object is
        // re-enabled.
        DataManager.Instance.OnCameraSettingDataFinish += LoadingAllProducts;
    }

    void LoadingAllProducts()
    {
        ModelPool.Instance.AddData(CameraSettingData.Instance.LoginProductData);
    }

    void OnDisable()
    {
        DataManager.Instance.OnCameraSettingDataFinish -= LoadingAllProducts;
    }

    void Start()
    {
        image.sprite = SceneDataController.Instance.background;

        ConfigScreen(image.sprite);

        CreatBox(SceneDataController.Instance.pointers, SceneDataController.Instance.high);

        // 初始化相机数据
        ConfigCamera();

        // 初始化按键层级
        menuButtons.InitMenuPanal(SceneDataController.Instance.canAdjustBackground);

        // Must follow ConfigCamera because it reads the camera rotation set there. The light keeps
        // its pitch, takes the camera's yaw and has its roll set to zero.
        trans_Lithting.localEulerAngles = new Vector3(trans_Lithting.localEulerAngles.x, Camera.main.transform.localEulerAngles.y, 0);
    }

    private void ConfigCamera()
    {
        CameraData cameraData = SceneDataController.Instance.cameraData;
        Camera.main.transform.rotation = cameraData.rotation;
        Camera.main.transform.position = cameraData.position;
        Camera.main.fieldOfView = cameraData.fov;
        Camera.main.nearClipPlane = cameraData.near;
        Camera.main.farClipPlane = cameraData.far;
        // Placing the canvas at 90% of the far clip distance keeps it inside the frustum. For
        // example, far = 100 puts it at 90.
        image.transform.root.GetComponent<Canvas>().planeDistance = cameraData.far * 0.9f;
    }

    public void ConfigScreen(Sprite s)
    {
        // Adding 0.0f forces floating-point division.
        float imageAspect = (s.texture.width + 0.0f) / (s.texture.height + 0.0f);
        float screenAspect = (Screen.width + 0.0f) / (Screen.height + 0.0f);
        // A wider image gets bars at top and bottom. For a 2:1 image on a 16:9 screen, the height
        // is 1.778/2 ≈ 0.889 and the y offset is ≈ 0.056. A narrower image gets bars at the sides
        // instead.
        if (imageAspect >= screenAspect)
        {
            Camera.main.rect = new Rect(0f, (1 - screenAspect / imageAspect) / 2, 1, screenAspect / imageAspect);
            UICamera.rect = new Rect(0f, (1 - screenAspect / imageAspect) / 2, 1, screenAspect / imageAspect);
        }
        if (imageAspect < screenAspect)
        {
            Camera.main.rect = new Rect((1 - imageAspect / screenAspect) / 2, 0, imageAspect / screenAspect, 1);
            UICamera.rect = new Rect((1 - imageAspect / screenAspect) / 2, 0, imageAspect / screenAspect, 1);
        }
    }

    public void CreatMesh(GameObject m_gameObject, Vector3[] newVertices)
    {
        m_gameObject.AddComponent<MeshCollider>();
        m_gameObject.AddComponent<MeshFilter>();

        int[] newTriangles;
        List<int> lis_Triangles = new List<int>();
        // Fan triangulation from vertex 0: n vertices give n-2 triangles (0, i+2, i+1). This is
        // correct for convex outlines, and fewer than three vertices give no triangles.
        for (int i = 0; i < newVertices.Length - 2; i++)
        {
            lis_Triangles.Add(0);
            lis_Triangles.Add(i + 2);
            lis_Triangles.Add(i + 1);
        }
        newTriangles = lis_Triangles.ToArray();

        Mesh mesh = new Mesh();
        m_gameObject.GetComponent<MeshFilter>().mesh = mesh;
        mesh.vertices = newVertices;
        mesh.triangles = newTriangles;
        m_gameObject.GetComponent<MeshCollider>().sharedMesh = mesh;
        Material mat = Resources.Load<Material>("Materials/FX_Matte Shadow");
        m_gameObject.AddComponent<MeshRenderer>().material = mat;
    }

    public void CreatBox(List<Vector3> pointers, float high)
    {
        Vector3[] points = pointers.ToArray();
        GameObject down = new GameObject("Down");
        CreatMesh(down, points);
        down.layer = LayerMask.NameToLayer("Floor");
        // Wall i joins point i to the next point, wrapping around, so with four points wall 3 uses
        // points 3 and 0. The quad order is j, i, i raised, j raised.
        for (int i = 0; i < points.Length; i++)
        {
            GameObject wall = new GameObject(i.ToString());
            wall.layer = LayerMask.NameToLayer("Wall");
            int j = (i + 1) % (points.Length);
            CreatMesh(wall, new Vector3[] { points[j], points[i], new Vector3(points[i].x, points[i].y + high, points[i].z), new Vector3(points[j].x, points[j].y + high, points[j].z) });
        }
        // The ceiling takes the points in reverse order, which flips the fan's winding relative to
        // the floor. points is a copy made by ToArray, so raising it leaves the caller's list
        // unchanged.
        Vector3[] ceilingPoints = new Vector3[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] += new Vector3(0, high, 0);
            ceilingPoints[points.Length - 1 - i] = points[i];
        }
        GameObject up = new GameObject("Up");
        CreatMesh(up, ceilingPoints);
        up.layer = LayerMask.NameToLayer("Ceiling");
    }
}
