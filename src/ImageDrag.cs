/*
 * A wall handle image. While it is pressed, MeshController.MoveWalls runs every frame for its
 * wall. The image shows only when the matching box corner is near a screen edge, and that check
 * runs at Start and on every frame with a touch or held mouse button. Pressing clears
 * MeshController.b, and releasing sets it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ImageDrag: MonoBehaviour, IPointerDownHandler, IPointerUpHandler

{
    MeshController meshController;
    public WallSpace sign_WallSpace;

    private bool pointerDown=false;

    void Awake()
    {
        meshController = MeshController.Instance;
    }

    void Start()
    {
        ShowSign();
    }
    void Update()
    {
        if (pointerDown)//按下放大镜，则相应的墙更新点、线、面位置
        {
                meshController.MoveWalls(sign_WallSpace);
            
        }
        //解决drag放大镜未松开#1的问题   
        if (Input.touchCount>0||Input.GetMouseButton(0))
        {
            ShowSign();
        }




    }
    
    /// <summary>
    /// Down shows when v2 is in the bottom tenth of the viewport, and Right when v2 is in the right
    /// tenth. Left and Up do the same with vv3 for the left and top tenths. For example, a Down
    /// corner at viewport y 0.05 is shown. Forword never changes its image.
    /// </summary>
    void ShowSign()
    {
        switch (sign_WallSpace)
        {
            case WallSpace.None:
                break;
            case WallSpace.Down:
                Vector3 downCorner = CalculateWorldPosition(meshController.g1.transform,meshController.v2);
                float downY = Camera.main.WorldToViewportPoint(downCorner).y;
                if (downY < 0.1)
                {
                    GetComponent<Image>().enabled = true ;
                }
                else
                {
                    GetComponent<Image>().enabled= false;
                }
                break;
            case WallSpace.Right:
                Vector3 rightCorner = CalculateWorldPosition(meshController.g1.transform,meshController.v2);
                float rightX = Camera.main.WorldToViewportPoint(rightCorner).x;//向右关
                if (rightX > 0.9)
                {
                    GetComponent<Image>().enabled = true ;
                }
                else
                {
                    GetComponent<Image>().enabled = false ;
                }
                break;
            case WallSpace.Forword://前面门自动关了，所以不显示
                break;
            case WallSpace.Left:
                Vector3 leftCorner = CalculateWorldPosition(meshController.g1.transform,meshController.vv3);
                float leftX = Camera.main.WorldToViewportPoint(leftCorner).x;
                if (leftX < 0.1)
                {
                    GetComponent<Image>().enabled= true;
                }
                else
                {
                    GetComponent<Image>().enabled = false ;
                }
                break;
            case WallSpace.Up:
                Vector3 upCorner = CalculateWorldPosition(meshController.g1.transform, meshController.vv3);
                float upY = Camera.main.WorldToViewportPoint(upCorner).y;
                if (upY > 0.9)
                {
                    GetComponent<Image>().enabled= true  ;
                }
                else
                {
                    GetComponent<Image>().enabled = false ;
                }
                break;
            default:
                break;
        }
    }
    

    /// <summary>
    /// The world position of a point in trans's local space.
    /// </summary>
    private Vector3 CalculateWorldPosition(Transform trans, Vector3 v1)
    {
        Matrix4x4 matrix;
        matrix = new Matrix4x4();
        // The matrix is built from position, rotation and localScale, and w is 1 so the
        // translation applies. For example, with position (1, 0, 0), no rotation and scale 2, the
        // local point (1, 1, 1) maps to (3, 2, 2).
        matrix.SetTRS(trans.position, trans.rotation, trans.localScale);
        Vector4 vec4 = matrix * new Vector4(v1.x, v1.y, v1.z, 1);
        Vector3 worldPosition = new Vector3(vec4.x, vec4.y, vec4.z);
        return worldPosition;

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        meshController.b = false;    //解决touch times：1 的问题
        // Update calls MoveWalls every frame until OnPointerUp clears this flag.
        pointerDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        meshController.b = true;
        pointerDown = false;
    }
}
