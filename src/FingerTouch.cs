/*
 * While Activate is set, moves and turns this object from touch input. One moving finger slides it
 * across the ground plane, aligned with the camera's heading. Two fingers turn it around its Y
 * axis by how much their spread changes between frames.
 */
using UnityEngine;

public class FingerTouch : MonoBehaviour {
    private float moveSpeed = 0.1f;
    private float RotSpeed = 0.1f;

    Touch oldTouch1;  //上次触摸点1(手指1)  
    Touch oldTouch2;  //上次触摸点2(手指2)   
    Camera _camera;
    public bool Activate;
    void OnEnable() {
        // The camera is cached on each enable. Only its yaw is read later.
        _camera = Camera.main;
    }
    void Update()
    {
        if (!Activate)
        {
            return;
        }
        //没有触摸，就是没有产生触摸信息，返回，以下代码都不再执行
        if (Input.touchCount <= 0)
        {
            return;
        }
        
        //单手指信息
        if (Input.touchCount == 1)  //如果手指数目为1,这个是单点触摸，和我们鼠标的点击这些是一样的
        {
            //进行位移，实参为代表手指在屏幕移动的一个三维向量，
            if (Input.GetTouch(0).phase == TouchPhase.Moved) // 触摸屏幕的那个手指的行为是移动手指
			 {
                //获取触摸当前位置 相对 上一次位置的偏移量  
                Vector2 deltaPosition = Input.GetTouch(0).deltaPosition;
                //将2D结果转为3D  
                Vector3 realPosition = new Vector3(deltaPosition.x, 0, deltaPosition.y);
                //获取摄像机绕Y轴的欧拉角  
                float yEuler = _camera.transform.rotation.eulerAngles.y;
                //根据摄像机Y轴欧拉角计算 世界坐标下的 偏移值  
                realPosition = Quaternion.Euler(0, yEuler, 0) * realPosition;
                // The finger delta is rotated by the camera's yaw. For example, a delta of (10, 0)
                // at yaw 90 becomes (0, 0, −10), and moveSpeed scales that to a 1-unit move along
                // −z.
                transform.Translate(realPosition * moveSpeed, Space.World);

            }
        }
        //双手指信息
        Touch newTouch1 = Input.GetTouch(0);
       

        // With one finger, newTouch2 defaults to the first touch so GetTouch(1) is never read.
        // Three or more fingers skip both branches.
        Touch newTouch2 = newTouch1;  //记录手指信息  
        if (Input.touchCount == 2)  //如果手指数目为2  
        {
            //获取第二个手指的信息
            newTouch2 = Input.GetTouch(1);
            //如果第二个手指开始触摸屏幕,也就是说这个时刻还是开始多点触摸
            if (newTouch2.phase == TouchPhase.Began)
            {
                // On the frame the second finger lands, both touches become the baseline and no
                // turn is applied, so the first offset isn't measured against stale touches.
                oldTouch2 = newTouch2;
                oldTouch1 = newTouch1;
                return;
            }
            //算出前一帧的两个手指的位置的间距
            float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);

            //算出后一帧的两个手指位置的前距
            float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position);
            //前后两帧的间距，也就是两个手指的距离变化  
            float offset = newDistance - oldDistance;
            // For example, a spread growing from 200 to 220 pixels gives an offset of 20, which
            // turns the object 2° around its local Y axis.
            transform.localRotation *= Quaternion.Euler(0, offset * RotSpeed, 0);
            oldTouch1 = newTouch1;
            oldTouch2 = newTouch2;
        }
    }
}
