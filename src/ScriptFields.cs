using System.Collections.Generic;
using UnityEngine;

// The fields and small members of the partial scripts that their other half reads and writes.

public partial class BELBENEXAllProductController
{
    /// <summary>
    /// 放置探测点: the screen point the placement rays go through; MoveAndCreatProduct walks it up.
    /// </summary>
    Vector3 screenpointer;
}

public partial class ClickToCancel
{
    /// <summary>
    /// 按下点: the screen point where the cancel tap began.
    /// </summary>
    Vector2 pointer;
}

public partial class MeshController
{
    /// <summary>
    /// 顶部四角: v1 to v4 raised by high, set in Awake.
    /// </summary>
    public Vector3 vv1, vv2, vv3, vv4;
}

public partial class RoomFromCorners
{
    Vector3 vv1, vv2, vv3, vv4;
}

public partial class ModelController
{
    Vector3 startPointer;   //按下时射线命中点
    Vector2 v1, v2;         //上一帧和这一帧从手柄中心到手指的屏幕向量
}

public partial class ModelUIController
{
    /// <summary>
    /// 屏幕偏移: the handle's offset in screen pixels from the product's screen position.
    /// </summary>
    public Vector3 offset;
}

public partial class UpwardGroundNormalFromMarks
{
    Vector3[] v;    //四个标记点
}

public partial class GroundNormalFromMarks
{
    Vector3[] v;    //四个标记点
}

public partial class OBJFILE
{
    public string groupname;
    /// <summary>
    /// From "transform": position in mm and rotation in degrees, in the data's axes.
    /// </summary>
    public Vector3 position;
    public Vector3 rotation;

    /// <summary>
    /// An entry filled in by the caller, field by field.
    /// </summary>
    public OBJFILE()
    {
        ValidData = new OBJFILEValidData();
    }
}

public partial class OBJFILEValidData
{
    public Vector3 position;    //mm
    public Vector3 rotation;    //度
}

public partial class ProductItemData
{
    public Vector3 model_Position;  //位置 mm, y/z 为数据坐标
    public Vector3 model_angle;     //角度，数据坐标
    public Vector3 model_scale;     //缩放
    public Vector3 Size;            //尺寸 mm：x 宽，y 深，z 高
}

public partial class ProductsController
{
    Vector3 scl;    //双指缩放开始时的缩放
}

public partial class StepTwoEventsController
{
    /// <summary>
    /// 结束调整: finishes the room adjustment as the step-two next button does; the scene's
    /// CanvasOverlayEventsController keeps the camera, photo, corners and scale and opens the room view.
    /// </summary>
    void Over()
    {
        FindObjectOfType<CanvasOverlayEventsController>().SendMessage("StepTwoNextStep");
    }
}

public partial class TriggerTest
{
    Vector3 lastHitPoint;   //上次命中点
}

public partial class UIFollow
{
    Vector3 centerPoint;    //手柄所在边的中点，旋转轴心
}
