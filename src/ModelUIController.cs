/*
 * Screen-space UI handle that follows the selected product and, while pressed, drives it from the
 * first touch. Move lifts the product, Rotate turns it, and ShowHigh draws a height bar down to
 * the floor. Pointer down hides sibling handles other than ShowHigh and its own kind, and sets
 * productsController.execute to false. Pointer up shows every sibling and sets execute back to
 * true. ShowHigh handles update every frame without a press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class ModelUIController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region Fields

    public Transform target;
    public float speed;
    public ControllerType controllerType;
    public ProductsController productsController;

    private bool dragging;
    private float floor_High;
    private float scale = 1;

    #endregion

    #region Untilties

    public void OnPointerDown(PointerEventData eventData)
    {
        // The search includes inactive siblings and this handle itself, which the controllerType
        // check skips.
        var children = transform.parent.GetComponentsInChildren<ModelUIController>(true);
        foreach (var child in children)
        {
            if (child.controllerType == controllerType || child.controllerType == ControllerType.ShowHigh) continue;
            child.gameObject.SetActive(false);
        }

        productsController.execute = false;

        dragging = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        var children = transform.parent.GetComponentsInChildren<ModelUIController>(true);
        foreach (var child in children)
        {
            child.gameObject.SetActive(true);
        }

        productsController.execute = true;
        dragging = false;
    }

    private void Awake()
    {
        floor_High = SceneDataController.Instance.pointers[0].y;
        scale = SceneDataController.Instance.scale;
    }

    public void ProductsController_callback_currentProduct(Transform obj)
    {
        target = obj;
    }

    private void Update()
    {
        if (target != null)
        {
            // Forcing dragging makes ShowHigh bars update every frame.
            if (controllerType == ControllerType.ShowHigh) dragging = true;
            var screenPoint = Camera.main.WorldToScreenPoint(target.position);
            // offset is added in screen pixels to the target's projected position.
            transform.position = screenPoint + offset;
            if (dragging)
            {
                float value = 0;
                float rotation = 0;
                if (Input.touchCount > 0)
                {
                    value = Input.GetTouch(0).deltaPosition.y * speed * Time.deltaTime;
                    // Horizontal finger motion turns the target at ten times the lift rate, with
                    // the sign reversed.
                    rotation = Input.GetTouch(0).deltaPosition.x * speed * Time.deltaTime * -10;
                }
                switch (controllerType)
                {
                    case ControllerType.Move:
                        // Stops at the floor and at 2.5 units above it, judged by the sign of the
                        // "Mouse Y" axis.
                        if (target.position.y <= floor_High && Input.GetAxis("Mouse Y") < 0)
                            break;
                        if (target.position.y >= floor_High + 2.5f && Input.GetAxis("Mouse Y") > 0)
                            break;
                        target.position += new Vector3(0, value, 0);
                        break;
                    case ControllerType.Rotate:

                        if (target.GetComponent<ProductsInfo>().productItemData.productsType == 0)
                        {
                            target.Rotate(0,rotation,0);
                        }
                        else if (target.GetComponent<ProductsInfo>().productItemData.productsType == 1)
                        {
                            target.Rotate(0,0,rotation);
                        }

                        break;
                    case ControllerType.ShowHigh:
                        var rectTransform = transform as RectTransform;
                        var floorPoint = Camera.main.WorldToScreenPoint(new Vector3(target.position.x, floor_High,
                            target.position.z));
                        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                            (screenPoint - floorPoint).magnitude);
                        // Hides the bar when it is shorter than 20 pixels or the target projects
                        // below its floor point. For example, a 150-pixel bar is shown with width
                        // 48.
                        if ((screenPoint - floorPoint).magnitude < 20 || screenPoint.y < floorPoint.y)
                        {
                            GetComponent<Image>().enabled = false;
                            rectTransform.GetChild(0).gameObject.SetActive(false);
                        }
                        else
                        {
                            GetComponent<Image>().enabled = true;
                            rectTransform.GetChild(0).gameObject.SetActive(true);
                            rectTransform.GetComponentInChildren<Text>().text =
                                (int) ((target.position.y * 100 - floor_High * 100) / scale) +
                                "CM";
                            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 48);
                        }

                        break;
                }
            }
        }
    }

    #endregion
}
