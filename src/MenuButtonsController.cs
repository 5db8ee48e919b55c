/*
 * Drives the main menu. InitMenuPanal chooses between a four-button layout with scene adjustment
 * and a three-button layout without it. Buttons open LittleWindowsController dialogs, the product
 * panel or the scene-adjust panel, and each of these hides this menu. A static product-selection
 * event swaps the menu with the product panel. NoFloorWarning fades the text on child 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonsController : MonoBehaviour
{
    public GameObject panal_FourButtons;
    public GameObject panal_ThreeButtons;
    public GameObject panal_SceneAdjust;
    public GameObject panal_Product;

    public Button button_Four_SceneAdjust;
    public Button button_Four_AddProduct;
    public Button button_Four_EmptyEvery;
    public Button button_Four_SaveAndQuit;

    public Button button_Three_AddProduct;
    public Button button_Three_EmptyEvery;
    public Button button_Three_SaveAndQuit;

    public LittleWindowsController littleWindowsController;
    public ProductsController c;

    IEnumerator warningFade;

    private void Update()
    {

    }

    private void OnDisable()
    {
        // Coroutines stop when the object is deactivated, so any fade in progress is cut off. The
        // warning text is reset here to transparent.
        transform.GetChild(2).GetComponent<Text>().color = new Color(0, 0, 0, 0);
    }
    void Start()
    {
        // Subscribed in Start and removed only in OnDestroy. The handler deactivates this object,
        // so it must keep receiving the event while inactive in order to reactivate the menu.
        ProductsController.callback_currentProduct += ProductsController_callback_currentProduct;

        button_Four_SceneAdjust.onClick.AddListener(SceneAdjust);
        button_Four_AddProduct.onClick.AddListener(AddProduct);
        button_Four_EmptyEvery.onClick.AddListener(EmptyEvery);
        button_Four_SaveAndQuit.onClick.AddListener(SaveAndQuit);

        button_Three_AddProduct.onClick.AddListener(AddProduct);
        button_Three_EmptyEvery.onClick.AddListener(EmptyEvery);
        button_Three_SaveAndQuit.onClick.AddListener(SaveAndQuit);
    }

    private void OnDestroy()
    {
        ProductsController.callback_currentProduct -= ProductsController_callback_currentProduct;
    }

    private void ProductsController_callback_currentProduct(Transform obj)
    {
        // A selected product shows the product panel and hides the menu. A null selection does the
        // reverse.
        bool active = obj != null ? true : false;

        panal_Product.SetActive(active);

        gameObject.SetActive(!active);
    }

    public void NoFloorWarning()
    {
        // A new warning restarts the fade from full opacity.
        if (warningFade != null)
            StopCoroutine(warningFade);
        warningFade = TextShow();
        StartCoroutine(warningFade);
    }

    IEnumerator TextShow()
    {
        transform.GetChild(2).GetComponent<Text>().color = new Color(0, 0, 0, 1);
        // Each frame moves alpha toward 0 by the fraction deltaTime*0.3, which approximates
        // exp(-0.3t). Falling from 1 to 0.1 takes about ln(10)/0.3 ≈ 7.7 seconds.
        while (transform.GetChild(2).GetComponent<Text>().color.a > 0.1f)
        {
            transform.GetChild(2).GetComponent<Text>().color = Color.Lerp(transform.GetChild(2).GetComponent<Text>().color, new Color(0, 0, 0, 0), Time.deltaTime * 0.3f);
            yield return null;
        }
        transform.GetChild(2).GetComponent<Text>().color = new Color(0, 0, 0, 0);
    }

    void SaveAndQuit()
    {
        littleWindowsController.gameObject.SetActive(true);
        littleWindowsController.ShowSaveAndQuit();
    }

    void EmptyEvery()
    {
        littleWindowsController.gameObject.SetActive(true);
        littleWindowsController.ShowClearAll();
    }

    void AddProduct()
    {
        // The panel is created once and reused. If its data is not ready yet, the wait runs on
        // StartCoroutineManager because this object is deactivated at the end of this method.
        if (PanelManager.Instance.productPanel == null)
        {
            if (ProductPanelData.Instance.isInitFinish)
            {
                PanelManager.Instance.productPanel = ProductPanel.Show(transform.parent, ProductItemType.Normal);
            }
            else
            {
                StartCoroutineManager.Instance.Execute(IEProductPanelShow());
            }
        }
        else
        {
            PanelManager.Instance.productPanel.gameObject.SetActive(true);
        }
        gameObject.SetActive(false);
    }

    IEnumerator IEProductPanelShow()
    {
        while (!ProductPanelData.Instance.isInitFinish)
            yield return null;
        PanelManager.Instance.productPanel = ProductPanel.Show(this.transform.parent, ProductItemType.Normal);
    }

    void SceneAdjust()
    {
        // Product interaction is paused through the singleton while the scene-adjust panel is
        // open.
        ProductsController.Instance.execute = false;
        panal_SceneAdjust.SetActive(true);
        gameObject.SetActive(false);
    }

    public void InitMenuPanal(bool b)
    {
        // True selects the four-button layout with scene adjustment. InitScene passes
        // canAdjustBackground here.
        panal_FourButtons.SetActive(b);
        panal_ThreeButtons.SetActive(!b);
    }
}
