/*
 * Builds and reshapes a five-faced box (bottom g1, sides g2 and g4, front g3, top g5) out of quad
 * meshes. The box is made from four base corners v1 to v4 and four raised corners vv1 to vv4.
 * Awake lifts the base corners by high and builds every face. After that, each LateUpdate lets a
 * new touch pick a face by raycast and passes it to MoveWalls. MoveWalls rebuilds all meshes and
 * shifts the chosen face's shared coordinate by the drag. The corner fields are public state that
 * UIFollow reads to place its handles, and b controls whether a touch can pick a face.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MeshController : MonoBehaviour
{
    public Image background;
    public float speed = 1;
    /// <summary>
    /// Box height. It is put into the raised corners only in Awake; after that MoveWalls recomputes
    /// it from the corners.
    /// </summary>
    public float high = 2.0f;
    private WallSpace wallSpace;
    /// <summary>
    /// Base corners in each face object's local space, shared by every face that touches them. The
    /// defaults form a unit square in the z=0 plane.
    /// </summary>
    public Vector3 v1 = new Vector3(0, 0, 0);
    public Vector3 v2 = new Vector3(0, 1, 0);
    public Vector3 v3 = new Vector3(1, 1, 0);
    public Vector3 v4 = new Vector3(1, 0, 0);
    //原始的基点，包含中心，用作Mesh计算，这一部分是单一介质，旋转平移也不能改变他的属性


    #region 底部

    /// <summary>
    /// 底部(父级物体)
    /// </summary>
    public GameObject g1;

    #endregion


    #region 左部

    /// <summary>
    /// 左部(父级物体)
    /// </summary>
    public GameObject g2;



    #endregion

    #region 正部

    /// <summary>
    /// 正部(父级物体)
    /// </summary>
    public GameObject g3;

    #endregion

    #region 右部

    /// <summary>
    /// 右部(父级物体)
    /// </summary>
    public GameObject g4;

    #endregion

    #region 上部

    /// <summary>
    /// 上部(父级物体)
    /// </summary>
    public GameObject g5;
    #endregion

    /// <summary>
    /// Only colliders on these layers can be picked as a face to drag.
    /// </summary>
    [Tooltip("盒子层")]
    public LayerMask layer;

    private GameObject hitFace;
    /// <summary>
    /// When false, a new touch selects no face. UIFollow clears it while one of its handles is
    /// held.
    /// </summary>
    public bool b = true;
    static MeshController instance;
    /// <summary>
    /// Returns the cached component if there is one. Otherwise it uses the first one found in the
    /// scene, or adds one to a new GameObject. Init runs only when the cache is filled.
    /// </summary>
    public static MeshController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(MeshController)) as MeshController;
                if (instance == null)
                {
                    var singletonObject = "Singleton of " + typeof(MeshController);
                    instance = new GameObject(singletonObject).AddComponent<MeshController>();
                }
                instance.Init();
            }
            return instance;
        }
    }

    private void Init()
    {

    }


    /// <summary>
    /// Raised corners are the base corners lifted by high on y: v1 (0,0,0) with high 2 gives vv1
    /// (0,2,0). Each face's corners are listed in the order CreatMesh fans its triangles from, and
    /// that order decides which side each face shows.
    /// </summary>
    private void Awake()
    {
        vv1 = v1 + new Vector3(0, high, 0);
        vv2 = v2 + new Vector3(0, high, 0);
        vv3 = v3 + new Vector3(0, high, 0);
        vv4 = v4 + new Vector3(0, high, 0);
        CreatMesh(g1, new Vector3[] { v1, v2, v3, v4 });
        CreatMesh(g2, new Vector3[] { v1, vv1, vv2, v2 });
        CreatMesh(g3, new Vector3[] { v2, vv2, vv3, v3 });
        CreatMesh(g4, new Vector3[] { v4, v3, vv3, vv4 });
        CreatMesh(g5, new Vector3[] { vv2, vv1, vv4, vv3 });
    }
    // Start is called before the first frame update
    void Start()
    {
        background.sprite = Resources.Load("TestImage", typeof(Sprite)) as Sprite;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (Input.touchCount > 0)
        {
            // A fast swipe skips the whole frame, MoveWalls included. On a 1080-pixel-wide screen
            // at 60 fps the limit is 1080 × (1/60) / 4 = 4.5 pixels of movement since the last
            // frame.
            if (Input.GetTouch(0).deltaPosition.magnitude > (Screen.width * Time.deltaTime) / 4)
            {
                return;
            }
        }
        if (Input.touchCount > 0)
        {
            // A face is picked only when a touch begins, so it stays selected for the whole drag
            // even if the finger leaves it.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (b == true)
                {
                    // The ray starts at Input.mousePosition, not at the touch's own position, and
                    // reaches 100 units.
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, 100, layer))
                    {
                        hitFace = hit.transform.gameObject;
                        // Faces are told apart by name, so the five objects need distinct names.
                        // g2 maps to Right and g4 to Left. A hit on another object on the layer
                        // keeps the previous selection.
                        if (hitFace.name == g1.name)
                        {
                            wallSpace = WallSpace.Down;
                        }
                        else if (hitFace.name == g2.name)
                        {
                            wallSpace = WallSpace.Right;
                        }
                        else if (hitFace.name == g3.name)
                        {
                            wallSpace = WallSpace.Forword;
                        }
                        else if (hitFace.name == g4.name)
                        {
                            wallSpace = WallSpace.Left;
                        }
                        else if (hitFace.name == g5.name)
                        {
                            wallSpace = WallSpace.Up;
                        }
                    }
                }
            }
        }
        // Once every finger is lifted, no wall moves and MoveWalls rebuilds nothing.
        if (Input.touchCount == 0)
        {
            wallSpace = WallSpace.None;
        }
        MoveWalls(wallSpace);
    }


    /// <summary>
    /// 移动墙体的控制方法
    /// </summary>
    /// <param name="wallSpace"></param>
    public void MoveWalls(WallSpace wallSpace)
    {

        if (wallSpace != WallSpace.None)
        {
            // The meshes are rebuilt from the corners before this frame's move is applied, so what
            // is drawn shows the previous frame's corners.
            CreatMesh(g1, new Vector3[] { v1, v2, v3, v4 });
            CreatMesh(g2, new Vector3[] { v1, vv1, vv2, v2 });
            CreatMesh(g3, new Vector3[] { v2, vv2, vv3, v3 });
            CreatMesh(g4, new Vector3[] { v4, v3, vv3, vv4 });
            CreatMesh(g5, new Vector3[] { vv2, vv1, vv4, vv3 });
        }
        // After the top is dragged to vv1.y 2.5 with v1.y at 0, high becomes 2.5.
        high = vv1.y - v1.y;



        // The drag is in pixels times frame time: deltaPosition.y 30 at deltaTime 0.02 gives y
        // 0.6, which moves a wall 0.6 units at speed 1.
        float x = 0; //用於接收手移動時候像素的變化
        float y = 0;
        if (Input.touchCount > 0)
        {
            x = Input.GetTouch(0).deltaPosition.x * Time.deltaTime;
            y = Input.GetTouch(0).deltaPosition.y * Time.deltaTime;
        }
        switch (wallSpace)
        {
            case WallSpace.None:
                break;
            case WallSpace.Down:
                // The bottom may rise only while v1.y is at or below -0.5, so it can end up at
                // most one step above that. All four base corners share one y.
                if (v1.y > -0.5f && y > 0)
                {
                    return;
                }
                v1.y += y * speed;
                v2.y = v3.y = v4.y = v1.y;
                break;
            case WallSpace.Right:
                // A leftward drag is ignored once it would bring this wall nearer than 0.5 to the
                // left wall (v4.x), so the box never turns inside out.
                if (v1.x + x * speed - v4.x < 0.5f && x < 0)
                {
                    return;
                }
                v1.x += x * speed;
                // These are the four corners of g2, so the whole face moves sideways together.
                v2.x = vv2.x = vv1.x = v1.x;
                break;
            case WallSpace.Forword:
                // The front face may move toward smaller z only while v2.z is at least 3.0. It
                // carries both its base corners and its raised corners.
                if (v2.z < 3.0f && y < 0)
                {
                    return;
                }
                v2.z += y * speed;
                vv2.z = vv3.z = v3.z = v2.z;
                break;
            case WallSpace.Left:
                // A rightward drag is ignored once it would bring this wall nearer than 0.5 to the
                // right wall (v1.x).
                if (v1.x - (v3.x + x * speed) < 0.5f && x > 0)
                {
                    return;
                }
                v3.x += x * speed;
                // These are the four corners of g4, so the whole face moves sideways together.
                vv3.x = vv4.x = v4.x = v3.x;
                break;
            case WallSpace.Up:
                // The top may come down only while vv1.y is at least 0.5. All four raised corners
                // share one y.
                if (vv1.y < 0.5f && y < 0)
                {
                    return;
                }
                vv1.y += y * speed;
                vv2.y = vv3.y = vv4.y = vv1.y;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 根据四个顶点生成面片网格
    /// </summary>
    /// <param name="m_gameObject">目标</param>
    /// <param name="newVertices">四个顶点按照顺时针的顺序传入</param>
    public void CreatMesh(GameObject m_gameObject, Vector3[] newVertices)
    {
        //标准的Uv贴图
        Vector2[] newUV = {
                            new Vector2 (0.0f, 0.0f),
                            new Vector2 ((newVertices[1]-newVertices[0]).magnitude*3.3f, 0.0f),
                            new Vector2 ((newVertices[1]-newVertices[0]).magnitude*3.3f, (newVertices[2]-newVertices[1]).magnitude*3.3f),
                            new Vector2 (0.0f, (newVertices[3]-newVertices[0]).magnitude*3.3f)
                            };


        // The UVs above scale with edge length by 3.3, so the texture repeats 3.3 times per unit:
        // a 2-unit edge spans 0 to 6.6. The triangles fan out from vertex 0, and for four corners
        // the loop gives (0,2,1) and (0,3,2).
        int[] newTriangles;
        List<int> triangleslist = new List<int>();
        for (int i = 0; i < newVertices.Length - 2; i++)
        {
            triangleslist.Add(0);

            triangleslist.Add(i + 2);

            triangleslist.Add(i + 1);

        }
        newTriangles = triangleslist.ToArray();

        // The face's own mesh is refilled, so rebuilding it every frame allocates no new one.
        Mesh m_mesh = m_gameObject.GetComponent<MeshFilter>().mesh;
        m_gameObject.GetComponent<MeshFilter>().mesh = m_mesh;

        // Vertices are set before triangles so that every index refers to a vertex that already
        // exists.
        m_mesh.vertices = newVertices;
        m_mesh.uv = newUV;
        m_mesh.triangles = newTriangles;
        // The collider is assigned after the data is filled, so raycasts hit the reshaped face;
        // cleared first, as the same mesh assigned again is not taken up anew.
        m_gameObject.GetComponent<MeshCollider>().sharedMesh = null;
        m_gameObject.GetComponent<MeshCollider>().sharedMesh = m_mesh;
    }

    //指定对象上空间向量 到世界空间向量 转换
    public Vector3 LocalPostionToWorldPosition(Transform trans, Vector3 v1)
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
        Vector3 point1 = new Vector3(point.x, point.y, point.z);

        //返回世界坐标  
        return point1;
    }
}
/// <summary>
/// The face being dragged. None (0) means no face, and MoveWalls then changes nothing.
/// </summary>
public enum WallSpace
{
    None = 0, Left, Right, Forword, Up, Down
}
