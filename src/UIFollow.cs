/*
 * Keeps a screen-space handle on the midpoint of one vertical box edge and turns drags on it into
 * rotation. Every frame CalculateWithSide maps that midpoint to the screen through
 * MeshController's corners and g1's transform. It then moves the handle there and hides it if the
 * point is out of view. While the handle is held, RotateAround swings the whole box about that
 * point (Left, Right) or tilts the main camera (Center). MeshController.b also stays false, so the
 * touch picks no wall.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class UIFollow : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    bool pointerDown;
    MeshController meshController;//单例不需要获取也可以用static方式
    /// <summary>
    /// Sets which edge the handle follows and how a drag acts. Center never moves the handle.
    /// </summary>
    public WhichSide side;
    public Camera cam;
    public float speed = 10;

    public void OnPointerDown(PointerEventData eventData)
    {
        // While held, wall picking in MeshController is off; it turns back on in OnPointerUp.
        pointerDown = true;
        meshController.b = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pointerDown = false;
        meshController.b = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        meshController = MeshController.Instance;
    }

    // Update is called once per frame
    void Update()
    {
        // The handle follows the box every frame, but rotation happens only while it is pressed.
        CalculateWithSide(side);
        if (pointerDown)
        {
            RotateAround(side);
        }
    }

    /// <summary>
    /// The angle in degrees is the horizontal drag times frame time times speed, negated:
    /// deltaPosition.x 50 at deltaTime 0.02 and speed 10 gives -10 degrees about world up. Center
    /// instead tilts the camera about its own x axis by the vertical drag.
    /// </summary>
    private void RotateAround(WhichSide side)
    {
        float x = 0;
        float y = 0;
        if (Input.touchCount > 0)
        {
            x = Input.GetTouch(0).deltaPosition.x * Time.deltaTime;
            y = Input.GetTouch(0).deltaPosition.y * Time.deltaTime;
        }
        switch (side)
        {
            case WhichSide.Right:
                meshController.g1.transform.root.RotateAround(centerPoint, Vector3.up, x * speed * -1);//只有g1旋转即可影响其他物体位置
                break;
            case WhichSide.Left:
                meshController.g1.transform.root.RotateAround(centerPoint, Vector3.up, x * speed * -1);
                break;
            case WhichSide.Center:
                Camera.main.transform.Rotate(y * speed, 0, 0);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Right follows the edge v2–vv2 and Left the edge v3–vv3, both as placed by g1's transform.
    /// For Center, centerPoint stays as it was.
    /// </summary>
    void CalculateWithSide(WhichSide side)
    {
        switch (side)
        {
            case WhichSide.Right:
                centerPoint = CalculateCenter(meshController.g1.transform, meshController.v2, meshController.vv2);
                Vector3 rightScreenPoint = Camera.main.WorldToScreenPoint(centerPoint);
                // The handle is hidden when the point is outside the viewport's 0 to 1 range on x
                // or y.
                if (Camera.main.ScreenToViewportPoint(rightScreenPoint).x < 0 || Camera.main.ScreenToViewportPoint(rightScreenPoint).x > 1 || Camera.main.ScreenToViewportPoint(rightScreenPoint).y < 0 || Camera.main.ScreenToViewportPoint(rightScreenPoint).y > 1)
                {
                    GetComponent<Image>().enabled = false;
                    // Also hides the image on the first child's first child.
                    transform.GetChild(0).GetChild(0).GetComponent<Image>().enabled = false;
                }
                else if (GetComponent<Image>().enabled == false)
                {
                    GetComponent<Image>().enabled = true;
                    transform.GetChild(0).GetChild(0).GetComponent<Image>().enabled = true;
                }
                // Screen pixels go straight into the world position, which matches the point on a
                // Screen Space - Overlay canvas.
                transform.position = new Vector3(rightScreenPoint.x, rightScreenPoint.y, 0);
                break;
            case WhichSide.Left:
                centerPoint = CalculateCenter(meshController.g1.transform, meshController.v3, meshController.vv3);
                Vector3 leftScreenPoint = Camera.main.WorldToScreenPoint(centerPoint);
                if (Camera.main.ScreenToViewportPoint(leftScreenPoint).x < 0 || Camera.main.ScreenToViewportPoint(leftScreenPoint).x > 1 || Camera.main.ScreenToViewportPoint(leftScreenPoint).y < 0 || Camera.main.ScreenToViewportPoint(leftScreenPoint).y > 1)
                {
                    GetComponent<Image>().enabled = false;
                    transform.GetChild(0).GetChild(0).GetComponent<Image>().enabled = false;
                }
                else if (GetComponent<Image>().enabled == false)
                {
                    GetComponent<Image>().enabled = true;
                    transform.GetChild(0).GetChild(0).GetComponent<Image>().enabled = true;
                }
                transform.position = new Vector3(leftScreenPoint.x, leftScreenPoint.y, 0);
                break;
            case WhichSide.Center:
                break;
            default:
                break;
        }
        // Logs the handle position every frame.
        Debug.Log(transform.position);
    }

    /// <summary>
    /// Maps both corners to world space with trans's position, rotation and localScale, then
    /// returns their midpoint. With an identity transform at the origin, (0,1,0) and (0,3,0) give
    /// (0,2,0).
    /// </summary>
    Vector3 CalculateCenter(Transform trans, Vector3 v1, Vector3 v2)
    {
        //创建转换矩阵（本地<->世界）  
        Matrix4x4 trs = new Matrix4x4();

        //设置转换矩阵  
        trs.SetTRS(trans.position, trans.rotation, trans.localScale);

        //待转换的空间向量  
        Vector4 vec = new Vector4(v1.x, v1.y, v1.z, 1);
        Vector4 vec2 = new Vector4(v2.x, v2.y, v2.z, 1);

        //获得转换向量（模型空间向量-世界空间）  
        Vector4 point = trs * vec;
        Vector4 point2 = trs * vec2;

        //转换成世界空间向量（ ！去除四维的齐次坐标 ）  
        Vector3 point3 = new Vector3(point.x, point.y, point.z);
        Vector3 point4 = new Vector3(point2.x, point2.y, point2.z);

        //返回世界坐标  
        return (point3 + point4) / 2;
    }

    /// <summary>
    /// One-point form: returns the world position of a single corner, using the same math as above.
    /// </summary>
    Vector3 CalculateCenter(Transform trans, Vector3 v1)
    {
        //创建转换矩阵（本地<->世界）  
        Matrix4x4 trs = new Matrix4x4();

        //设置转换矩阵  
        trs.SetTRS(trans.position, trans.rotation, trans.localScale);

        //待转换的空间向量  
        Vector4 vec = new Vector4(v1.x, v1.y, v1.z, 1);

        //获得转换向量（模型空间向量-世界空间）  
        Vector4 point = trs * vec;

        //转换成世界空间向量（ ！去除四维的齐次坐标 ）  
        Vector3 point3 = new Vector3(point.x, point.y, point.z);

        //返回世界坐标  
        return point3;
    }
}
