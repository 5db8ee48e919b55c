/*
 * Attaches a manipulation gadget to the selected product and, depending on controllerType, lifts
 * the product, spins it, or shows its height above the floor.
 * ProductsController_callback_currentProduct sets target and shows or hides the gadget root.
 * Update runs only while a target exists and ZheDang.Instance.CheckGuiRaycastObjects reports
 * false. A touch that begins on this handle's own collider starts a drag, sets
 * productsController.execute to false and hides the object in another. Lifting every finger
 * restores both and re-places that object through its Follow. Follow positions and faces the
 * gadget root from the target and the main camera.
 */
using Obnenix.Utils;
using UnityEngine;
using UnityEngine.UI;

public partial class ModelController : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Product being manipulated. When null, the gadget is hidden and Update does nothing.
    /// </summary>
    public Transform target;
    public float speed;
    public ControllerType controllerType;
    private ProductsController productsController;
    public Text text;
    public LayerMask layer;

    private bool dragging;
    /// <summary>
    /// World Y of the floor, read from the first scene pointer in Awake. Height labels and the Move
    /// bounds are measured from it.
    /// </summary>
    private float floor_High;
    /// <summary>
    /// Scene scale factor. The height label divides by it, and Start grows the gadget root by it.
    /// </summary>
    private float scale = 1;


    /// <summary>
    /// Companion handle that is hidden while this one is dragged, then shown again and re-placed on
    /// release. Its children must hold a ModelController.
    /// </summary>
    public GameObject another;
    /// <summary>
    /// Set when a drag begins on this handle, so the release branch below runs once when the touch
    /// count drops to zero.
    /// </summary>
    private bool pointerDown;

    /// <summary>
    /// Screen position of this handle at drag start. Rotation angles are measured around this
    /// point.
    /// </summary>
    private Vector2 vobj;
    private Vector2 vmouse;
    private Vector2 startMouse;

    #endregion

    #region Utili

    /// <summary>
    /// Runs after Awake. It multiplies the whole gadget hierarchy's scale by the scene scale once.
    /// </summary>
    private void Start()
    {
        productsController = ProductsController.Instance;
        transform.root.localScale *= SceneDataController.Instance.scale;
    }

    private void Awake()
    {
        // Needs SceneDataController.Instance to exist, with at least one pointer, when this
        // component wakes.
        floor_High = SceneDataController.Instance.pointers[0].y;
        scale = SceneDataController.Instance.scale;
    }

    /// <summary>
    /// Called when the selection changes. Only productsType 0 shows the gadget. Other types hide it
    /// and the label, and target is replaced only for type 0 and for null.
    /// </summary>
    public void ProductsController_callback_currentProduct(Transform obj)
    {
        if (obj != null)
        {
            if (obj.GetComponent<ProductsInfo>().productItemData.productsType == 0)
            {
                target = obj;
                transform.root.gameObject.SetActive(true);
                // ShowHigh handles are not placed by Follow, because Update draws their line from
                // world positions directly.
                if (controllerType != ControllerType.ShowHigh) Follow();
            }
            else
            {
                if (text) text.gameObject.SetActive(false);
                transform.root.gameObject.SetActive(false);
            }
        }
        else
        {
            target = obj;
            transform.root.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (target != null && !ZheDang.Instance.CheckGuiRaycastObjects())
        {
            if (controllerType == ControllerType.ShowHigh)
            {
                // Draws only when the target is more than 0.05 world units above the floor. For
                // example, floor_High 0, target y 0.30 and scale 1 give (30 - 0) / 1 = 30, so the
                // label reads "30CM".
                if (target.position.y - floor_High > 0.05f)
                {
                    var r = GetComponent<LineRenderer>();
                    r.enabled = true;
                    text.gameObject.SetActive(true);
                    text.text = (int) ((target.position.y * 100 - floor_High * 100) / scale) + "CM";
                    transform.GetChild(0).gameObject.SetActive(true);
                    var p = target.position;
                    var p2 = new Vector3(target.position.x, floor_High, target.position.z);
                    // The label sits at the screen projection of the line's midpoint.
                    text.rectTransform.position =
                        Camera.main.WorldToScreenPoint((p + p2) / 2);
                    r.SetPositions(new Vector3[]
                    {
                        p2, p
                    });
                    // Texture tiling is set to line length divided by line width, so the pattern
                    // repeats rather than stretches as the line grows.
                    r.material.SetTextureScale("_MainTex",
                        new Vector2(Vector3.Distance(p, p2) / r.widthMultiplier, 1));
                    transform.GetChild(0).position = p2 + new Vector3(0, 0.01f, 0);
                }
                else
                {
                    var r = GetComponent<LineRenderer>();
                    r.enabled = false;
                    text.gameObject.SetActive(false);
                    transform.GetChild(0).gameObject.SetActive(false);
                }
            }
            else
            {
                // A new touch starts a drag only if a raycast against layer, up to 100 units, hits
                // this handle's own collider.
                if (Input.touchCount > 0)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                        RaycastHit hit;
                        if (Physics.Raycast(ray, out hit, 100, layer))
                        {
                            if (hit.collider.gameObject == gameObject)
                            {
                                vobj = Camera.main.WorldToScreenPoint(transform.position);
                                vmouse = Input.GetTouch(0).position;
                                startMouse = Input.GetTouch(0).position;
                                startPointer = hit.point;
                                // v1 is the touch's screen offset from the handle. Rotate measures
                                // later offsets against it.
                                v1 = vmouse - vobj;
                                // execute stays false until every touch has ended.
                                productsController.execute = false;
                                dragging = true;
                                pointerDown = true;
                                another.SetActive(false);
                                if (controllerType == ControllerType.Rotate)
                                {
                                    // Tints the rotate ring while it is held. The release branch
                                    // sets it back to its idle colour; both lines rely on the
                                    // root's child 1 / child 0 path having a MeshRenderer.
                                    transform.root.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.color =
                                        new Color(0.34f, 1f, 1f, 1f);
                                }
                            }
                        }
                    }
                }

                if (pointerDown)
                {
                    // Release is detected only when no touches remain, not from the touch's Ended
                    // phase.
                    if (Input.touchCount == 0)
                    {
                        pointerDown = false;
                        productsController.execute = true;
                        dragging = false;
                        if (controllerType == ControllerType.Rotate)
                        {
                            // Clears the ring's spin built up during the drag. The target keeps
                            // its new rotation.
                            transform.root.GetChild(1).localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                        }

                        another.SetActive(true);
                        another.GetComponentInChildren<ModelController>().Follow();
                        if (controllerType == ControllerType.Rotate)
                        {
                            transform.root.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.color =
                                new Color(0.11f, 0.88f, 0.97f, 1f);
                        }
                    }
                }

                // Re-placed every frame that any touch exists, so the gadget tracks the target
                // while it moves.
                if (Input.touchCount > 0)
                {
                    Follow();
                }
            }


            // dragging only holds while a drag that began on this handle is active, so GetTouch(0) is
            // valid here.
            if (dragging)
            {
                // Vertical finger movement in pixels, times speed and frame time, becomes the
                // world-space lift.
                var lift = Input.GetTouch(0).deltaPosition.y * speed * Time.deltaTime;
                switch (controllerType)
                {
                    // Move bounds: the lift is skipped at or below floor_High when moving down,
                    // and at or above floor_High + 2.5 when moving up.
                    case ControllerType.Move:
                        // Vertical moves stop at the floor and at 2.5 units above it, in the
                        // direction the touch moves the item.
                        if (target.position.y <= floor_High && lift < 0)
                            break;
                        if (target.position.y >= floor_High + 2.5f && lift > 0)
                            break;
                        target.position += new Vector3(0, lift, 0);

                        break;
                    case ControllerType.Rotate:
                        // The angle is the screen angle the touch sweeps around the handle since
                        // the last frame. For example, v1 (100,0) and v2 (0,100) give Angle 90 and
                        // a cross product with positive z, so _value is -90 and the target turns
                        // -90 degrees about its local Y.
                        if (target.GetComponent<ProductsInfo>().productItemData.productsType == 0)
                        {
                            //计算转动
                            vmouse = Input.GetTouch(0).position;
                            v2 = vmouse - vobj;
                            var _value = Vector3.Angle(v1, v2);
                            if (Vector3.Cross(v1, v2).z > 0) _value *= -1;
                            target.rotation *= Quaternion.Euler(new Vector3(0, _value, 0));
                            // The ring turns about its own Y by the same angle in both branches.
                            transform.root.GetChild(1).localRotation *= Quaternion.Euler(new Vector3(0, _value, 0));
                            vmouse = Input.GetTouch(0).position;
                            // v1 is reset to the current offset, so the next frame measures only
                            // the new increment.
                            v1 = vmouse - vobj;
                        }
                        else if (target.GetComponent<ProductsInfo>().productItemData.productsType == 1)
                        {
                            //计算转动
                            vmouse = Input.GetTouch(0).position;
                            v2 = vmouse - vobj;
                            var _value = Vector3.Angle(v1, v2);
                            if (Vector3.Cross(v1, v2).z > 0) _value *= -1;
                            target.rotation *= Quaternion.Euler(new Vector3(0, 0, _value));
                            transform.root.GetChild(1).localRotation *=
                                Quaternion.Euler(new Vector3(0, _value, 0));
                            vmouse = Input.GetTouch(0).position;
                            v1 = vmouse - vobj;
                        }

                        break;
                    case ControllerType.ShowHigh:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Needs a target with a ProductsInfo. Move handles sit above the target by its collider height
    /// times the scene scale; any type other than 0 hides them. Other handles sit at the target:
    /// for type 0 they face back toward the camera, for type 1 their up axis follows
    /// target.forward, and other types are hidden.
    /// </summary>
    private void Follow()
    {
        if (controllerType == ControllerType.Move)
        {
            if (target.GetComponent<ProductsInfo>().productItemData.productsType == 0)
            {
                var s = SceneDataController.Instance.scale;
                transform.root.position = target.position + new Vector3(0,
                                        target.GetComponent<BoxCollider>().size.y * s, 0);
                var _v3 = target.position - Camera.main.transform.position;
                // Y is zeroed so the gadget only yaws and stays upright.
                transform.root.forward = new Vector3(_v3.x, 0, _v3.z);
            }
            else if (target.GetComponent<ProductsInfo>().productItemData.productsType == 1)
            {
                transform.root.gameObject.SetActive(false);
            }
            else
            {
                transform.root.gameObject.SetActive(false);
            }
        }
        else
        {
            if (target.GetComponent<ProductsInfo>().productItemData.productsType == 0)
            {
                transform.root.position = target.position;
                //向量、
                var _v3 = target.position - Camera.main.transform.position;
                // Negated so the gadget faces toward the camera rather than away from it.
                transform.root.forward = new Vector3(_v3.x, 0, _v3.z) * -1;
            }
            else if (target.GetComponent<ProductsInfo>().productItemData.productsType == 1)
            {
                transform.root.position = target.position;
                //向量、
                var _v3 = target.position - Camera.main.transform.position;
                transform.root.up = target.forward;
            }
            else
            {
                transform.root.gameObject.SetActive(false);
            }
        }
    }

    #endregion
}
