/*
 * Builds a box on a unit square floor in the XY plane, with the corners raised by high along Z.
 * The floor goes to g1, three walls to g2 to g4 and the top face to g5, while g6 only gets its
 * second UV set tiled 5 by 5. Each quad gets uv from 0 to 1 and uv2 measured in edge lengths.
 */
using System.Collections.Generic;

using UnityEngine;

public partial class RoomFromCorners : MonoBehaviour
{
    public GameObject g1, g2, g3, g4, g5, g6;
    Vector3 v1 = new Vector3(0, 0, 0), v2 = new Vector3(0, 1, 0), v3 = new Vector3(1, 1, 0), v4 = new Vector3(1, 0, 0);
    public float high = 4;
    public Material mat1;
    public Material mat2;

    void Start()
    {

        g6.GetComponent<MeshFilter>().mesh.uv2 = new Vector2[] { new Vector2(0, 0), new Vector2(5, 0), new Vector2(5, 5), new Vector2(0, 5) };//天花板贴图  
        // vv1 to vv4 are the floor corners lifted by high. The floor is a unit square in the XY
        // plane, so "high" offsets along Z, off that plane.
        vv1 = v1 + new Vector3(0, 0, high);
        vv2 = v2 + new Vector3(0, 0, high);
        vv3 = v3 + new Vector3(0, 0, high);
        vv4 = v4 + new Vector3(0, 0, high);
        CreatMesh(g1, new Vector3[] { v1, v2, v3, v4 });
        CreatMesh(g2, new Vector3[] { v1, vv1, vv2, v2 });
        CreatMesh(g3, new Vector3[] { v2, vv2, vv3, v3 });
        CreatMesh(g4, new Vector3[] { v4, v3, vv3, vv4 });
        CreatMesh(g5, new Vector3[] { vv2, vv1, vv4, vv3 });
    }

    /// <summary>
    /// Needs at least four vertices, because it reads index 3 and the UV arrays hold four entries.
    /// Also needs existing MeshFilter and MeshCollider components on the target.
    /// </summary>
    public void CreatMesh(GameObject m_gameObject, Vector3[] newVertices)
    {
        // Example: wall g2 {v1, vv1, vv2, v2} with high 4 gets uv2 (0,0), (4,0), (4,1), (0,1).
        Vector2[] uv2 = new Vector2[]{
            new Vector2(0f,0f),
            new Vector2((newVertices[1] - newVertices[0]).magnitude,0f),
            new Vector2((newVertices[1] - newVertices[0]).magnitude,(newVertices[2] - newVertices[1]).magnitude),
            new Vector2(0,(newVertices[3] - newVertices[0]).magnitude)};
        Vector2[] uv = new Vector2[]{
            new Vector2(0f, 0f),
            new Vector2(1, 0f),
            new Vector2(1, 1),
            new Vector2(0f, 1)
        };
        int[] newTriangles;
        #region 三角形的顺序 
        List<int> list = new List<int>();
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
        m.uv2 = uv2;
        m.uv = uv;
        Debug.Log(m.uv[1]);
        Debug.Log(m.uv2[1]);
        m.triangles = newTriangles;
        m_gameObject.GetComponent<MeshCollider>().sharedMesh = m;
    }

}
