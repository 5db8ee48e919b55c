/*
 * Lets the user mark four screen points with left clicks and undo the newest with a right click.
 * Pressing L estimates a floor normal from the marks and spawns four copies of go. Click order
 * matters: the first mark is the centre, the second lies along the upright through it, and the
 * third and fourth lie along two floor lines through the centre. GetPointers unprojects the marks
 * at depth 10 and builds the normals of three planes through the camera. It passes them to
 * FindGroundNormal, which solves a quadratic for the normal and leaves the coefficients in the
 * public fields A, B and C.
 */
using System.Collections.Generic;

using UnityEngine;

public partial class GroundNormalFromMarks : MonoBehaviour
{
    public GameObject go;
    /// <summary>
    /// Clicked screen positions in click order; only the first four are read when L is pressed.
    /// </summary>
    List<Vector2> vector2s;
    void Start()
    {
        vector2s = new List<Vector2>();
    }
    /// <summary>
    /// Coefficients of the last quadratic solved in FindGroundNormal. They are written only when
    /// the degenerate check fails and the vertical mark is not level with the centre.
    /// </summary>
    public float A, B, C;
    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log(Input.mousePosition.x + "   " + Input.mousePosition.y);
            Vector2 v2 = Input.mousePosition;
            // Input.mousePosition is in pixels with the origin at the bottom left, the space that
            // ScreenToWorldPoint expects.
            vector2s.Add(v2);
        }
        if (Input.GetMouseButtonDown(1) && vector2s.Count > 0)
        {
            // Undo drops only the newest mark, so a wrong fourth click can be replaced without
            // redoing the others.
            vector2s.RemoveAt(vector2s.Count - 1);
            Debug.Log(vector2s.Count);
        }
        if (Input.GetKeyDown(KeyCode.L) && vector2s.Count >= 4)
        {
            // Depth 10 unprojects every mark 10 units in front of the camera. The result holds the
            // centre, the centre plus 2 along the normal, and two points 2 units along the floor
            // lines.
            v = GetPointers(vector2s[0], vector2s[1], vector2s[2], vector2s[3], 10);
            Debug.Log(v[1] - v[0]);
            // All four markers share one rotation that turns their up axis onto v[1] - v[0], the
            // estimated floor normal scaled to length 2. The points are already world points.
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
    private Vector3 FindGroundNormal(Vector3 plane1_normal, Vector3 plane2_normal, Vector3 plane3_normal, Vector2 vScreen_center, Vector2 vScreen_Vertical, float depth)
    {

        float X_1 = plane1_normal.x;
        float Y_1 = plane1_normal.y;
        float Z_1 = plane1_normal.z;
        float X_2 = plane2_normal.x;
        float Y_2 = plane2_normal.y;
        float Z_2 = plane2_normal.z;
        float X_3 = plane3_normal.x;
        float Y_3 = plane3_normal.y;
        float Z_3 = plane3_normal.z;


        // Squares of plane 1's components, shared by the coefficient formulas below.
        float Y_1_2 = Mathf.Pow(Y_1, 2);
        float X_1_2 = Mathf.Pow(X_1, 2);
        float Z_1_2 = Mathf.Pow(Z_1, 2);

        // add is the same expression as the leading coefficient A further down, in both sign
        // branches. Within 0.01 of zero the quadratic degenerates and dividing by 2A would blow
        // up, so a horizontal vector is returned instead.
        float add = X_1_2 * Y_2 * Y_3 + Z_2 * Z_3 * Z_1_2 + X_1 * Z_1 * Z_2 * X_3 + X_1 * X_2 * Z_3 * Z_1 + X_1_2 * X_2 * X_3 + Y_2 * Y_3 * Z_1_2;

        if (add > -0.01f && add < 0.01f)
        {
            Vector3 vectorleft = new Vector3(-Z_1, 0, X_1);

            // Each vector returned below has Y 0 and is perpendicular to plane 1's normal in XZ,
            // with Z kept at or below zero. Example: normal (2, 5, -1) has X*Z negative, so the
            // last branch gives (-1, 0, -2), and the dot product is -2 + 0 + 2 = 0.
            if (X_1 == 0)
            {
                // Screen.width / 2 is integer division, so for a width of 1125 the split is at
                // pixel 562; a centre left of it gives positive X.
                if (vScreen_center.x < Screen.width / 2)
                {
                    return new Vector3(Mathf.Abs(Z_1), 0, 0);
                }

                else
                {
                    return new Vector3(-1 * Mathf.Abs(Z_1), 0, 0);
                }
            }
            else if (Z_1 == 0)
            {
                return new Vector3(0, 0, -1 * Mathf.Abs(X_1));
            }
            else if (X_1 * Z_1 > 0)
            {
                return new Vector3(Mathf.Abs(Z_1), 0, -1 * Mathf.Abs(X_1));
            }
            else
            {
                return new Vector3(-1 * Mathf.Abs(Z_1), 0, -1 * Mathf.Abs(X_1));
            }

        }

        // d holds the discriminant B² - 4AC of the quadratic in the normal's Z.
        float d = 0;

        //求方程
        float x, x_z, x_back, x_z_back;
        //方程中Y向量的纵向分量！！！！！！
        Vector2 center_v = (vScreen_Vertical - vScreen_center);


        // The sign of the vertical mark's screen offset from the centre fixes the normal's Y at +1
        // or -1. A zero offset skips both branches and ends at the final zero return.
        if (center_v.y > 0)
        {
            // The normal is written as (x, 1, z), and x is eliminated with X_1*x + Y_1 + Z_1*z =
            // 0, which keeps it perpendicular to plane 1. That leaves A*z² + B*z + C = 0.
            A = X_1_2 * Y_2 * Y_3 + Z_3 * Z_2 * Z_1_2 + X_1 * Z_1 * Z_2 * X_3 + X_1 * X_2 * Z_3 * Z_1 + X_1_2 * X_2 * X_3 + Z_1_2 * Y_2 * Y_3;
            B = (-1) * X_1_2 * Y_2 * Z_3 + (-1) * X_1_2 * Z_2 * Y_3 + Y_1 * Z_2 * Z_3 * Z_1 + X_1 * Y_1 * Z_2 * X_3 + Y_1 * Z_2 * Z_3 * Z_1 + X_1 * Y_1 * X_2 * Z_3 + X_1 * X_2 * Y_3 * Z_1 + Y_1 * Y_2 * Y_3 * Z_1 + X_1 * Y_2 * Z_1 * X_3 + Y_1 * Y_2 * Y_3 * Z_1;
            C = X_1_2 * Z_3 * Z_2 + Y_1_2 * Z_3 * Z_2 + X_1_2 * X_2 * X_3 + X_1 * Y_1 * X_2 * Y_3 + X_1 * Y_1 * Y_2 * X_3 + Y_1_2 * Y_3 * Y_2;

            //判断二次项方程是否有两个解，一个解还是没有
            d = Mathf.Pow(B, 2) - 4 * A * C;

            // A discriminant below -0.001 means no real root. The zero vector returned here makes
            // GetPointers place p2, p3 and p4 on p1.
            if (d < -0.001f)
            {
                Debug.Log("太小"+d);
                return Vector3.zero;
            }
            else if (d < 0)
            {
                // Values between -0.001 and 0 are treated as rounding error and solved as the
                // double root z = -B / 2A.
                Debug.Log("还小"+d);
                d = 0;
                //求出解
                x_z = (-1) * B / (2 * A);

                x = (Y_1 + Z_1 * x_z) / (-1 * X_1);
                return new Vector3(x, 1f, x_z);
            }
            else
            {
                // The two roots are x_z = (-B + √d)/2A and x_z_back = (-B - √d)/2A. Example: A 1,
                // B -4 and C 3 give d 4, x_z 3 and x_z_back 1.
                x_z = (Mathf.Sqrt(d) - B) / (2 * A);
                x = (Y_1 + Z_1 * x_z) / (-1 * X_1);

                //关键在于明白两个方重的含义和两向量之间的区别
                x_z_back = (Mathf.Sqrt(d) + B) / (-2 * A);
                // x_back applies the plane-1 condition to the second root.
                x_back = (Y_1 + Z_1 * x_z_back) / (-1 * X_1);

                Vector3 v3_center = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_center.x, vScreen_center.y, depth)) - Camera.main.transform.position;
                // Both products are absolute cosines with the direction from the camera to the
                // centre point.
                float center_dot = Mathf.Abs(Vector3.Dot(v3_center.normalized, Vector3.up));

                float future_dot = Mathf.Abs(Vector3.Dot(v3_center.normalized, new Vector3(x, 1f, x_z).normalized));

                // If the centre direction is closer to world up than to the first candidate,
                // same-sign roots give the smaller Z and opposite signs give the positive one. In
                // the example, 3 and 1 share a sign, so (x_back, 1, 1) is returned.
                if (center_dot > future_dot)
                {
                    if (x_z * x_z_back > 0)
                    {
                        if (x_z < x_z_back)
                        {
                            return new Vector3(x, 1f, x_z);
                        }
                        else
                        {
                            return new Vector3(x_back, 1f, x_z_back);
                        }
                    }
                    else
                    {
                        if (x_z > 0)
                        {
                            return new Vector3(x, 1f, x_z);
                        }
                        else
                        {
                            return new Vector3(x_back, 1f, x_z_back);
                        }
                    }
                }
                else if (center_dot == future_dot)
                {
                    // Equal cosines fall back to straight up.
                    return new Vector3(0, 1, 0);
                }
                else
                {
                    // Otherwise the choice flips: same-sign roots give the larger Z and opposite
                    // signs give the negative one. A zero root counts as opposite signs here.
                    if (x_z * x_z_back > 0)
                    {
                        if (x_z > x_z_back)
                        {
                            return new Vector3(x, 1f, x_z);
                        }
                        else
                        {
                            return new Vector3(x_back, 1f, x_z_back);
                        }
                    }
                    else
                    {
                        if (x_z < 0)
                        {
                            return new Vector3(x, 1f, x_z);
                        }
                        else
                        {
                            return new Vector3(x_back, 1f, x_z_back);
                        }
                    }


                }

            }
        }
        else if (center_v.y < 0)
        {
            Debug.Log("wuding");
            // 两向量之间交角度数交于90度
            A = X_1_2 * Y_2 * Y_3 + Z_1_2 * Z_2 * Z_3 + X_1 * Z_2 * Z_1 * X_3 + X_1 * Z_3 * Z_1 * X_2 + X_1_2 * X_2 * X_3 + Z_1_2 * Y_2 * Y_3;
            B = X_1_2 * Z_3 * Y_2 + X_1_2 * Y_3 * Z_2 - Y_1 * Z_2 * Z_3 * Z_1 - X_1 * Y_1 * Z_2 * X_3 - Y_1 * Z_2 * Z_3 * Z_1 - X_1 * Y_1 * X_2 * Z_3 - X_1 * X_2 * Y_3 * Z_1 - Y_1 * Y_2 * Y_3 * Z_1 - X_1 * Y_2 * Z_1 * X_3 - Y_1 * Y_2 * Z_1 * Y_3;
            C = X_1_2 * Z_3 * Z_2 + Y_1_2 * Z_3 * Z_2 + X_1_2 * X_2 * X_3 + X_1 * Y_1 * X_2 * Y_3 + X_1 * Y_1 * Y_2 * X_3 + Y_1_2 * Y_3 * Y_2;
            d = Mathf.Pow(B, 2) - 4 * A * C;
            // Same discriminant handling as above: below -0.001 gives zero, and a slightly
            // negative value becomes a double root.
            if (d < -0.001f)
            {
                Debug.Log("太小");
                return Vector3.zero;
            }
            else if (d < 0)
            {
                Debug.Log("还小");
                d = 0;
                x_z = (-1) * B / (2 * A);

                x = (Y_1 - Z_1 * x_z) / (X_1);
                return new Vector3(x, -1f, x_z);
            }
            else
            {
                x_z = (Mathf.Sqrt(d) - B) / (2 * A);
                // With Y set to -1, perpendicularity gives X_1*x - Y_1 + Z_1*z = 0, so the signs
                // differ from the Y = +1 branch, as in the double-root case above.
                x = (Y_1 - Z_1 * x_z) / (X_1);

                // Second root and its X, from the same sign-flipped plane-1 condition.
                x_z_back = (Mathf.Sqrt(d) + B) / (-2 * A);
                x_back = (Y_1 - Z_1 * x_z_back) / (X_1);

                // Camera-to-centre direction, computed as in the Y = +1 branch.
                Vector3 v3_center = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_center.x, vScreen_center.y, depth)) - Camera.main.transform.position;

                float center_dot = Mathf.Abs(Vector3.Dot(v3_center.normalized, Vector3.up));

                float future_dot = Mathf.Abs(Vector3.Dot(v3_center.normalized, new Vector3(x, -1f, x_z).normalized));
                // Here opposite-sign roots give the negative-Z candidate in both outcomes of the
                // angle test. Same-sign roots give the smaller Z when the centre direction is
                // closer to up, and the larger Z otherwise.
                if (center_dot > future_dot)
                {
                    Debug.Log("低头");
                    if (x_z * x_z_back > 0)
                    {
                        Debug.Log("同号");
                        if (x_z < x_z_back)
                        {
                            return new Vector3(x, -1f, x_z);
                        }
                        else
                        {
                            return new Vector3(x_back, -1, x_z_back);
                        }
                    }
                    else
                    {
                        Debug.Log("异号");
                        if (x_z < 0)
                        {
                            return new Vector3(x, -1f, x_z);
                        }
                        else
                        {
                            return new Vector3(x_back, -1, x_z_back);
                        }
                    }
                }
                else if (center_dot == future_dot)
                {
                    return new Vector3(0, -1, 0);
                }
                else
                {
                    Debug.Log("抬头");
                    // Unlike the Y = +1 branch, a zero product counts as same sign here, so a zero
                    // root is compared by size.
                    if (x_z * x_z_back >= 0)
                    {
                        Debug.Log("同号");
                        if (x_z > x_z_back)
                        {
                            return new Vector3(x, -1f, x_z);
                        }
                        else
                        {
                            return new Vector3(x_back, -1, x_z_back);
                        }
                    }
                    else
                    {
                        Debug.Log("异号");
                        if (x_z < 0)
                        {
                            return new Vector3(x, -1f, x_z);
                        }
                        else
                        {
                            return new Vector3(x_back, -1, x_z_back);
                        }
                    }

                }
            }
        }

        // Reached only when the vertical mark's screen Y equals the centre's, or that offset is
        // not a number.
        return Vector3.zero;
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
        // Each mark is unprojected at the same depth. The cross products of the centre with each
        // other point, both seen from the camera, then give the normals of planes through the
        // camera.
        Vector3 v3_center = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_center.x, vScreen_center.y, depth));
        Vector3 v3_Vertical = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_Vertical.x, vScreen_Vertical.y, depth));
        Vector3 v3_HV_one = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_HorizontalOne.x, vScreen_HorizontalOne.y, depth));
        Vector3 v3_HV_two = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_HorizontalTwo.x, vScreen_HorizontalTwo.y, depth));
        Vector3 cam = Camera.main.transform.position;
        // These cross products are not normalized. Their length grows with depth and with the
        // angle between the rays, so the absolute tolerances in FindGroundNormal depend on that
        // scale.
        Vector3 Plane_face1 = Vector3.Cross(v3_center - cam, v3_Vertical - cam);
        Vector3 Plane_face2 = Vector3.Cross(v3_center - cam, v3_HV_one - cam);
        Vector3 Plane_face3 = Vector3.Cross(v3_center - cam, v3_HV_two - cam);

        // May be the zero vector; see the discriminant checks in FindGroundNormal.
        Vector3 Plane_face4 = FindGroundNormal(Plane_face1, Plane_face2, Plane_face3, vScreen_center, vScreen_Vertical, depth);


        List<Vector3> list = new List<Vector3>();

        // Same world point as v3_center, computed again.
        Vector3 p1 = Camera.main.ScreenToWorldPoint(new Vector3(vScreen_center.x, vScreen_center.y, depth));
        // Normal scaled to length 2. normalized yields zero for a zero vector, so p2 then equals
        // p1.
        Vector3 p2 = p1 + (Plane_face4.normalized) * 2;

        //底面点的获取instance.transform.TransformPoint(localPoint)变成世界坐标
        Vector3 p3_temp = Vector3.Cross(Plane_face4, Plane_face2);
        // The cross product is perpendicular to both the ground normal and plane 2's normal. The
        // direction therefore lies on the floor and in the plane through the camera, the centre
        // and the third mark, with its sign set by the operand order.
        Vector3 p3_normal = p3_temp.normalized;
        Vector3 p3 = p1 + p3_normal * 2;

        // Same construction for the fourth mark, using plane 3.
        Vector3 p4_temp = Vector3.Cross(Plane_face4, Plane_face3);
        Vector3 p4_normal = p4_temp.normalized;
        Vector3 p4 = p1 + p4_normal * 2;

        list.Add(p1);
        list.Add(p2);
        list.Add(p3);
        list.Add(p4);

        // Order is centre, normal tip, first floor point, second floor point; Update reads v[1] -
        // v[0] as the normal.
        return list.ToArray();
    }
}
