/*
 * Places a chosen catalogue product in the camera's view by raycasting from a fixed screen point
 * onto ground, wall or ceiling layers. When the product panel closes, an event carries either null
 * or the ProductItem picked. A real item's productsType picks the screen point and layer.
 * CreateProduct then turns the hit into a position and angles in the data's own axes and queues
 * the data with ModelPool. If a product is already selected, the new one replaces it. If nothing
 * is hit, a no-floor warning is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class BELBENEXAllProductController : MonoBehaviour
{
    public GameObject panal_Product;
    public GameObject panel_LittleWindows;
    public ProductsController productsController;
    public LayerMask layerMask_Ground;
    public LayerMask layerMask_Wall;
    public LayerMask layerMask_Ceiling;
    public ProductItemData productItemData;
    /// <summary>
    /// Limits the operation intro window to the first successful placement made by this instance.
    /// </summary>
    bool firstTime = true;
    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        // Subscribes only while enabled; OnDisable removes the listeners for the same key, so a
        // disabled panel ignores closes.
        EventManager.Instance.RegisterEvent(EventKey.OnProductPanelClose, OnSelectProductItem);
    }

    private void OnDisable()
    {
        EventManager.Instance.RemoveListening(EventKey.OnProductPanelClose);
    }

    private void OnSelectProductItem(object obj)
    {

        ProductsController.Instance.execute = true;
        // A null payload means the panel closed with no product chosen, so nothing is placed.
        if (obj == null)
        {
            productsController.CurrentProduct = productsController.CurrentProduct;
        }
        else
        {
            ProductItem productDataItem = (ProductItem)obj;
            productItemData = productDataItem.productItemData;
            DataManager.Instance.ProductItemData_AR = productItemData;
            // Items with no OBJFILES entries are recorded in DataManager but never placed.
            if (productItemData.OBJFILES.Count > 0)
            {
                // Unity screen y counts up from the bottom, so on a 1080x1920 screen the points
                // are (540,192) for ground, (540,960) for wall and (540,1600) for ceiling; any
                // other type places nothing.
                switch (productItemData.productsType)
                {
                    case 0:
                        screenpointer = new Vector3(Screen.width / 2, Screen.height / 10, 0);
                        CreateProduct(layerMask_Ground);
                        break;
                    case 1:
                        screenpointer = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                        StartCoroutine(MoveAndCreatProduct(layerMask_Wall));
                        break;
                    case 2:
                        screenpointer = new Vector3(Screen.width / 2, Screen.height * 5 / 6, 0);
                        CreateProduct(layerMask_Ceiling);
                        break;
                    default:
                        break;
                }
            }
        }
    }


    IEnumerator MoveAndCreatProduct(LayerMask layer)
    {
        // Climbs the screen point until the wall layer is hit or the top of the screen is reached,
        // waiting one frame per step. The step grows by 50 each time, so from y=960 the tried
        // heights are 960, 960, 1010, 1110, 1260 and so on. The loop tests the ray built in the
        // previous pass, and CreateProduct raycasts again from the final point.
        Ray ray = Camera.main.ScreenPointToRay(screenpointer);
        float h = 0;
        while (!Physics.Raycast(ray, out RaycastHit hit, 100, layer) && screenpointer.y + h < Screen.height)
        {
            screenpointer = new Vector3(screenpointer.x, screenpointer.y + h, 0);
            ray = Camera.main.ScreenPointToRay(screenpointer);
            h += 50;
            yield return null;
        }
        CreateProduct(layer);

    }


    private void CreateProduct(LayerMask layer)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenpointer);

        // Rays reach at most 100 units, so a surface beyond that counts as not found.
        if (Physics.Raycast(ray, out RaycastHit hit, 100, layer))
        {
            Quaternion quaternion;
            // A wall product's forward axis is turned to face into the wall along the reversed
            // normal. A ground product's up axis follows the surface normal.
            if (layer == layerMask_Wall)
            {
                quaternion = Quaternion.FromToRotation(Vector3.forward, hit.normal * -1);
            }
            else if (layer == layerMask_Ground)
            {
                quaternion = Quaternion.FromToRotation(Vector3.up, hit.normal);
            }
            else
            {
                // Ceiling products keep their stored angles: this reverses the mapping below,
                // reading (x, -z, -y) back into Unity axes, so the writes that follow return about
                // the same values.
                quaternion = Quaternion.Euler(new Vector3(productItemData.model_angle.x, productItemData.model_angle.z * -1, productItemData.model_angle.y * -1));
            }
            // The data stores millimetres with y and z swapped, so a hit at (1.2, 0, 3.5) becomes
            // (1200, 3500, 0).
            productItemData.model_Position.x = hit.point.x * 1000;
            productItemData.model_Position.y = hit.point.z * 1000;
            productItemData.model_Position.z = hit.point.y * 1000;
            //转四元数欧拉角为vector3 欧拉角，需要转换坐标系
            productItemData.model_angle.x = quaternion.eulerAngles.x;
            productItemData.model_angle.y = quaternion.eulerAngles.z * -1;
            productItemData.model_angle.z = quaternion.eulerAngles.y * -1;
            productItemData.sourceIndex = 1;

            if (ProductsController.Instance.CurrentProduct != null)//如果选中了产品
            {
                // Same type as the selected product means a swap in place: the new data takes the
                // old product's position and rotation instead of the hit.
                if (ProductsController.Instance.CurrentProduct.GetComponent<ProductsInfo>().productItemData.productsType == productItemData.productsType)
                {
                    productItemData.model_Position.x = ProductsController.Instance.CurrentProduct.position.x * 1000;
                    productItemData.model_Position.y =ProductsController.Instance.CurrentProduct.position.z * 1000;
                    productItemData.model_Position.z = ProductsController.Instance.CurrentProduct.position.y * 1000;
                    productItemData.model_angle.x = ProductsController.Instance.CurrentProduct.rotation.eulerAngles.x;
                    productItemData.model_angle.y = ProductsController.Instance.CurrentProduct.rotation.eulerAngles.z * -1;
                    productItemData.model_angle.z = ProductsController.Instance.CurrentProduct.rotation.eulerAngles.y * -1;
                }
                // Whatever its type, the selected product is dropped from the list and destroyed,
                // and the selection is cleared, before the new data is queued.
                ProductsController.Instance.products.Remove(ProductsController.Instance.CurrentProduct);
                Destroy(ProductsController.Instance.CurrentProduct.gameObject);//销毁当前产品
                ProductsController.Instance.CurrentProduct = null;
            }

            else
            {
                // With nothing selected, a ground product is turned about the vertical axis only,
                // along the flattened camera-to-hit direction, so it faces away from the viewer.
                if (productItemData.productsType == 0)
                {
                    var target = (hit.point - Camera.main.transform.position);
                    quaternion = Quaternion.LookRotation(new Vector3(target.x, 0, target.z));//让正方向朝外
                    productItemData.model_angle.x = quaternion.eulerAngles.x;
                    productItemData.model_angle.y = quaternion.eulerAngles.z * -1;
                    productItemData.model_angle.z = quaternion.eulerAngles.y * -1;
                }
            }
            //调取商品信息
            ModelPool.Instance.AddData(productItemData);
            panal_Product.SetActive(true);
            // The main panel is shown after every placement, but the little window and its intro
            // only after the first.
            if (firstTime)
            {
                panel_LittleWindows.SetActive(true);
                panel_LittleWindows.GetComponent<LittleWindowsController>().ShowOperationIntroduce();
                firstTime = false;
            }
        }
        else
        {
            Debug.Log("未检测到");
            // Reached when no surface on the layer lies within 100 units of the screen point; the
            // selection is kept and the menu shows its no-floor warning.
            productsController.CurrentProduct = productsController.CurrentProduct;
            productsController.panel_Menu.GetComponent<MenuButtonsController>().NoFloorWarning();
        }
    }
}
