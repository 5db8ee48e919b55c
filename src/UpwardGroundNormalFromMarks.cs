using System.Collections.Generic;

using UnityEngine;

public partial class UpwardGroundNormalFromMarks : MonoBehaviour
{
    public GameObject go;
    List<Vector2> vector2s;
    void Start()
    {
        vector2s = new List<Vector2>();
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            LoadingController.Instance.SwitchScene("3");
        }

        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log(Input.mousePosition.x + "   " + Input.mousePosition.y);
            Vector2 v2 = Input.mousePosition;
            vector2s.Add(v2);
        }
        if (Input.GetMouseButtonDown(1) && vector2s.Count > 0)
        {
            vector2s.RemoveAt(vector2s.Count - 1);
            Debug.Log(vector2s.Count);
        }
        if (Input.GetKeyDown(KeyCode.L) && vector2s.Count >= 4)
        {
            v = GetPointers(vector2s[0], vector2s[1], vector2s[2], vector2s[3], 10);
            Debug.Log(v[1] - v[0]);
            Instantiate(go, v[0], Quaternion.FromToRotation(Vector3.up, v[1] - v[0]));
            Instantiate(go, v[1], Quaternion.FromToRotation(Vector3.up, v[1] - v[0]));
            Instantiate(go, v[2], Quaternion.FromToRotation(Vector3.up, v[1] - v[0]));
            Instantiate(go, v[3], Quaternion.FromToRotation(Vector3.up, v[1] - v[0]));
        }
    }

    /// <summary>
    /// 讲过平面1和2的交线平行于平面3.法线有两组解，通过向量与近平面法线的夹角确定最终解。
    /// </summary>
    /// <param name="plane1_normal"></param>
    /// <param name="plane2_normal"></param>
    /// <param name="plane3_normal"></param>
    /// <returns></returns>
    private Vector3 FindGroundNormal(Vector3 plane1_normal, Vector3 plane2_normal, Vector3 plane3_normal)
    {

        float a = plane1_normal.x;
        float b = plane1_normal.y;
        float c = plane1_normal.z;
        float d = plane2_normal.x;
        float e = plane2_normal.y;
        float f = plane2_normal.z;
        float g = plane3_normal.x;
        float h = plane3_normal.y;
        float i = plane3_normal.z;

        // First pass solves with X fixed to 0 and Y to 1. A root is accepted if it satisfies plane 1
        // to within 0.001, which holds when the normal has no X.
        float j = d * g + e * h;
        float k = i * e + f * h;
        k = (-1) * k;
        float l = i * f + d * g;
        float x = 0, y = 1;
        float x_z, x_z_1;
        float discriminant = Mathf.Pow(k, 2) - 4 * j * l;
        // Discriminants in (-0.001, 0) are clamped to zero to absorb rounding.
        if (discriminant > -0.001f && discriminant < 0)
        {
            discriminant = 0;
        }
        if (discriminant > 0)
        {
            x_z_1 = ((k + Mathf.Sqrt(discriminant)) * (-1)) / (2 * j);
            x_z = (Mathf.Sqrt(discriminant) - k) / (2 * j);
            Debug.Log((-1 * x_z_1 * c) + "  " + (-1 * x_z * c));
            if (Mathf.Abs(b + x_z_1 * c) < 0.001f)
            {
                return new Vector3(x, y, x_z_1);
            }
            else if (Mathf.Abs(b + x_z * c) < 0.001f)
            {
                return new Vector3(x, y, x_z);
            }

        }
        #region 易错点
        float Y_2 = Mathf.Pow(b, 2);
        float X_2 = Mathf.Pow(a, 2);
        float Z_2 = Mathf.Pow(c, 2);
        j = e * h * Y_2 + b * e * i * c + b * f * c * h + i * Z_2 * f + d * g * Y_2 + d * g * Z_2;
        k = a * b * e * i + a * b * f * h + a * f * i * c * 2 - f * g * Y_2 - d * i * Y_2 + a * d * g * c * 2 + b * d * h * c + b * e * g * c;
        l = X_2 * i * f + Y_2 * f * i + X_2 * d * g + a * b * d * h + a * b * e * g + Y_2 * e * h;
        discriminant = Mathf.Pow(k, 2) - 4 * j * l;
        // In the second pass a discriminant below -0.001 gives Vector3.zero.
        if (discriminant < -0.001f)
        {
            Debug.Log("fi太小");
            return Vector3.zero;
        }
        else if (discriminant < 0 && discriminant > -0.001f)
        {
            discriminant = 0;
        }
        x_z = (Mathf.Sqrt(discriminant) - k) / (2 * j);

        float x_1f = (a + c * x_z) / (-1 * b);
        // b of zero makes x_1f infinite, and straight up is returned then.
        if (float.IsInfinity(x_1f))
        {
            return new Vector3(0, 1, 0);
        }

        Vector3 one = new Vector3(1, x_1f, x_z);
        x_z_1 = (Mathf.Sqrt(discriminant) + k) / (-2 * j);
        float x_1f_1 = (a + c * x_z_1) / (-1 * b);
        Vector3 two = new Vector3(1, x_1f_1, x_z_1);

        // The root is picked as GroundNormalFromMarks does for a vertical mark above the centre: both taken with
        // Y 1, the centre direction's angle to world up against its angle to the first one, then Z.
        // All three planes hold the centre mark, so planes 1 and 2 cross along the line to it.
        one = one / one.y;
        two = two / two.y;
        Vector3 center_n = Vector3.Cross(plane1_normal, plane2_normal).normalized;
        bool up_closer = Mathf.Abs(Vector3.Dot(center_n, Vector3.up)) > Mathf.Abs(Vector3.Dot(center_n, one.normalized));
        if (one.z * two.z > 0)
        {
            return up_closer == (one.z < two.z) ? one : two;
        }
        return up_closer == (one.z > 0) ? one : two;
        #endregion
    }
    /// <summary>
    /// 输出法线坐标
    /// </summary>
    /// <param name="vScreen_center"></param>
    /// <param name="vScreen_Vertical"></param>
    /// <param name="vScreen_HorizontalOne"></param>
    /// <param name="vScreen_HorizontalTwo"></param>
    /// <param name="depth"></param>
    /// <returns></returns>
    private Vector3[] GetPointers(Vector2 vScreen_center, Vector2 vScreen_Vertical, Vector2 vScreen_HorizontalOne, Vector2 vScreen_HorizontalTwo, float depth)
    {
        Vector3 v3_center = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_center.x, vScreen_center.y, depth));
        Vector3 v3_Vertical = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_Vertical.x, vScreen_Vertical.y, depth));
        Vector3 v3_HV_one = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_HorizontalOne.x, vScreen_HorizontalOne.y, depth));
        Vector3 v3_HV_two = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_HorizontalTwo.x, vScreen_HorizontalTwo.y, depth));

        // Here the plane normals are normalized before solving, unlike the other class with the
        // same method. Each plane goes through the camera and two marks.
        Vector3 cam = Camera.main.transform.position;
        Vector3 Plane_face1 = Vector3.Cross(v3_center - cam, v3_Vertical - cam).normalized;
        Vector3 Plane_face2 = Vector3.Cross(v3_center - cam, v3_HV_one - cam).normalized;
        Vector3 Plane_face3 = Vector3.Cross(v3_center - cam, v3_HV_two - cam).normalized;
        Vector3 Plane_face4 = FindGroundNormal(Plane_face1, Plane_face2, Plane_face3);
        // Flips the normal to point upward so markers are not placed below the floor. A zero
        // vector is unchanged by this.
        if (Plane_face4.y < 0)
        {
            Plane_face4 = -1 * Plane_face4;
        }

        #region 初始化

        List<Vector3> list = new List<Vector3>();
        Vector3 p1 = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_center.x, vScreen_center.y, depth));
        Vector3 p2 = p1 + (Plane_face4.normalized) * 2;

        //底面点的获取instance.transform.TransformPoint(localPoint)变成世界坐标
        Vector3 p3_temp = Vector3.Cross(Plane_face4, Plane_face2);
        Vector3 p3_normal = p3_temp.normalized;
        Vector3 p3 = p1 + p3_normal * 2;

        Vector3 p4_temp = Vector3.Cross(Plane_face4, Plane_face3);
        Vector3 p4_normal = p4_temp.normalized;
        Vector3 p4 = p1 + p4_normal * 2;

        list.Add(p1);
        list.Add(p2);
        list.Add(p3);
        list.Add(p4);

        return list.ToArray();

        #endregion

    }

}
