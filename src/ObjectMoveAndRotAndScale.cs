/*
 * Touch gestures that pick a product and then move, turn or scale it. A one-finger touch that hits
 * objectLayer selects that object, makes it the ProductsController's current product and starts it
 * flashing. A tap that hits nothing clears the selection. While an object is selected, one finger
 * slides it across the horizontal plane along this object's axes. Two fingers are sorted once per
 * gesture by RotOrScale into pinch-scale or twist-rotate.
 */
using UnityEngine;

public class ObjectMoveAndRotAndScale : MonoBehaviour
{
    #region Fields

    #region 物体所在的层

    /// <summary>
    /// Layers that a one-finger touch raycasts against, up to 50 units, to pick an object.
    /// </summary>
    public LayerMask objectLayer;

    #endregion

    #region 墙面所在的层

    public LayerMask wallLayer;

    #endregion

    #region 控制对象

    /// <summary>
    /// Selected object. The ProductsController selection callback also sets it.
    /// </summary>
    private Transform m_ControllerObject;

    //本次是单击
    private float m_OneClickTime = 0;
    /// <summary>
    /// Whether the latest Began or Moved touch hit an object. A tap releases the selection only
    /// when this is false.
    /// </summary>
    private bool haveResult = false;
    /// <summary>
    /// Set once the two-finger baseline v1 is taken. Cleared when fewer than two touches remain.
    /// </summary>
    private bool touchesRecorded;

    #endregion

    #region 缩放和旋转

    private bool gestureChosen;

    private Vector2 v1;
    private Vector2 v2;

    //0什么也不做 1缩放 2旋转
    private int gestureType;

    #endregion

    #endregion

    #region Untilties

    void Start()
    {
        ProductsController.callback_currentProduct += ProductsController_callback_currentProduct;
    }

    private void ProductsController_callback_currentProduct(Transform obj)
    {
        m_ControllerObject = obj;
    }

    private void Update()
    {
        if (Input.touchCount > 0)
        {
            // Adds up touch time. A release after less than 0.5 s counts as a tap.
            m_OneClickTime += Time.deltaTime;
            if (Input.touchCount == 1)
            {
                var t = Input.GetTouch(0);
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved)
                {
                    RaycastHit hit;
                    Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                    if (Physics.Raycast(ray, out hit, 50, objectLayer))
                    {
                        if (m_ControllerObject != null)
                        {
                            m_ControllerObject.GetComponent<HighlightableObject>().FlashingOff();
                            m_ControllerObject = null;
                        }

                        // Any hit replaces the selection, and the previous object's flashing is
                        // turned off first.
                        m_ControllerObject = hit.transform;
                        GetComponent<ProductsController>().CurrentProduct = m_ControllerObject;
                        m_ControllerObject.GetComponent<HighlightableObject>().FlashingOn(Color.blue, Color.cyan, 2);
                        haveResult = true;
                    }
                    else
                    {
                        haveResult = false;
                    }
                }
            }
        }

        if (Input.touchCount == 0)
        {
            if (m_ControllerObject != null)
            {
            }

            // A tap on empty space, meaning nothing was hit and the finger lifted within 0.5 s,
            // deselects.
            if (m_ControllerObject != null && m_OneClickTime > 0.0f && m_OneClickTime < 0.5f && haveResult == false)
            {
                m_ControllerObject.GetComponent<HighlightableObject>().FlashingOff();
                m_ControllerObject = null;
                GetComponent<ProductsController>().CurrentProduct = null;
            }

            m_OneClickTime = 0;
        }

        if (m_ControllerObject != null)
        {
            if (Input.touchCount == 1)
            {
                // The touch's pixel delta times this object's right and forward axes, with Y
                // dropped, times frame time, moves the object in world space with no change in
                // height.
                m_ControllerObject.Translate(((Input.GetTouch(0).deltaPosition.x) *
                                              new Vector3(transform.right.x, 0, transform.right.z) +
                                              Input.GetTouch(0).deltaPosition.y *
                                              new Vector3(transform.forward.x, 0, transform.forward.z)) *
                                             Time.deltaTime,
                    Space.World);
            }

            RotOrScale();
        }
    }


    private void RotOrScale()
    {
        if (Input.touchCount >= 2)
        {
            if (touchesRecorded == false)
            {
                v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
                touchesRecorded = true;
            }

            if (gestureChosen == false)
            {
                // A change of more than 100 pixels in finger spread picks scale. Otherwise a turn
                // of more than 5 degrees picks rotate. Until either happens, two fingers do
                // nothing. v1 is then reset to the current vector.
                if (Mathf.Abs((Input.GetTouch(1).position - Input.GetTouch(0).position).magnitude - v1.magnitude) > 100)
                {
                    v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
                    gestureType = 1;
                    // scl records the scale at pinch start as the base for ObjectScl.
                    scl = m_ControllerObject.localScale;
                    gestureChosen = true;
                }
                else
                {
                    if (Vector2.Angle(v1, Input.GetTouch(1).position - Input.GetTouch(0).position) > 5f)
                    {
                        v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
                        gestureType = 2;
                        gestureChosen = true;
                    }
                }
            }

            if (gestureType == 1)
            {
                ObjectScl();
            }

            if (gestureType == 2)
            {
                ObjectRot();
            }
        }
        else
        {
            touchesRecorded = false;
            gestureChosen = false;
            gestureType = 0;
        }
    }

    private Vector3 scl;

    private void ObjectScl()
    {
        // Uniform scale is the base x scale plus 0.01 per pixel of spread change since the gesture
        // was chosen, clamped to 1–5. For example, a base of 1 with the spread grown by 150 pixels
        // gives 1 + 1.5 = 2.5.
        float df = (Input.GetTouch(1).position - Input.GetTouch(0).position).magnitude - v1.magnitude;
        df *= 0.01f;
        df = Mathf.Clamp(df + scl.x, 1, 5f);
        m_ControllerObject.localScale = new Vector3(df, df, df);
    }

    private void ObjectRot()
    {
        v2 = Input.GetTouch(1).position - Input.GetTouch(0).position;
        // The angle between the last and current finger vectors is negated when the twist is
        // counter-clockwise on screen (positive cross z), then scaled by 2.5 about Y. For example,
        // a 4-degree counter-clockwise twist turns the object -10 degrees.
        float value = Vector2.Angle(v1, v2);
        if (Vector3.Cross(new Vector3(v1.x, v1.y, 0), new Vector3(v2.x, v2.y, 0)).z > 0)
        {
            value = -1 * value;
        }
        else
        {
        }

        m_ControllerObject.rotation *= Quaternion.Euler(0, value * 2.5f, 0);
        // Resets the baseline so each frame applies only its own increment.
        v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
    }

    #endregion
}
