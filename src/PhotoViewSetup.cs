/*
 * Prepares the view of a photo. ConfigCamera copies the pose and projection held in
 * SceneDataController's cameraData onto the main camera. ConfigScreen fits both cameras' viewports
 * to the sprite's aspect ratio. CreatMesh builds a fan-triangulated mesh with a collider and a
 * material loaded from Resources.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PhotoViewSetup : MonoBehaviour
{

    public Image image;

    public MenuButtonsController menuButtons;
    public Camera UICamera;
    public Transform trans_Lithting;//灯（高度）
    public bool loadingOver = false;
    void Start()
    {
    }
    private void ConfigCamera()
    {
        CameraData cameraData = SceneDataController.Instance.cameraData;
        Camera.main.transform.rotation = cameraData.rotation;
        Camera.main.transform.position = cameraData.position;
        Camera.main.fieldOfView = cameraData.fov;
        Camera.main.nearClipPlane = cameraData.near;
        Camera.main.farClipPlane = cameraData.far;

        // Puts the root canvas plane at 90% of the far clip distance, inside the camera's range.
        image.transform.root.GetComponent<Canvas>().planeDistance = cameraData.far * 0.9f;
    }
    public void ConfigScreen(Sprite s)
    {
        float cutSceneRatio = (float)s.texture.width / (float)s.texture.height;
        float displayRatio = (float)Screen.width / (float)Screen.height;
        // A wider image letterboxes. Example: a 2000×1000 sprite on a 16:9 screen gives 1.778 / 2
        // ≈ 0.889 of the height, offset by about 0.056 top and bottom.
        if (cutSceneRatio >= displayRatio)
        {
            Camera.main.rect = new Rect(0, (1 - (displayRatio / cutSceneRatio)) / 2, 1, displayRatio / cutSceneRatio);
            UICamera.rect = new Rect(0, (1 - (displayRatio / cutSceneRatio)) / 2, 1, displayRatio / cutSceneRatio);
        }
        if (cutSceneRatio < displayRatio)
        {
            // A narrower image pillarboxes: the viewport keeps full height and is centred
            // horizontally.
            Camera.main.rect = new Rect((1 - (cutSceneRatio / displayRatio)) / 2, 0, cutSceneRatio / displayRatio, 1);
            UICamera.rect = new Rect((1 - (cutSceneRatio / displayRatio)) / 2, 0, cutSceneRatio / displayRatio, 1);
        }
    }
    public void CreatMesh(GameObject m_gameObject, Vector3[] newVertices)
    {
        m_gameObject.AddComponent<MeshCollider>();//碰撞体
        m_gameObject.AddComponent<MeshFilter>();//网格遮罩

        int[] newTriangles;
        #region 三角形的顺序 
        List<int> list = new List<int>();
        // Fan triangulation from vertex 0, so the polygon must be convex and ordered around its
        // edge. Four vertices give (0,2,1) and (0,3,2).
        for (int i = 0; i < newVertices.Length - 2; i++)
        {
            list.Add(0);
            list.Add(i + 2);
            list.Add(i + 1);
        }
        newTriangles = list.ToArray();
        #endregion
        Mesh m = new Mesh();
        m_gameObject.GetComponent<MeshFilter>().mesh = m;
        m.vertices = newVertices;
        m.triangles = newTriangles;
        // The collider gets the mesh only after its vertices and triangles are set, so it uses the
        // final shape.
        m_gameObject.GetComponent<MeshCollider>().sharedMesh = m;

        Material mat = Resources.Load<Material>("Materials/FX_Matte Shadow");
        MeshRenderer meshRenderer = m_gameObject.AddComponent<MeshRenderer>();
        meshRenderer.material = mat;

    }
}
