/*
 * Switches the AR screen between its four button panels and passes their clicks on to the AR
 * controller, testAr. Every change of screen goes through SetState, which hides all four panels,
 * shows the one for the new ARStatue, and then records it in State. Button clicks, the product
 * panel's close event and ProductsController's current-product callback all lead into SetState.
 * OnEnable and OnDisable form a pair: the first registers the close event and the product callback
 * and points the shared copy button at the AR copy handler, and the second undoes all three.
 * Saving asks for a name, creates a slide page, and exits AR when that call answers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SpatialTracking;
using UnityEngine.UI;

public class ARButtonPanel : MonoBehaviour {
    public WeldadexAR testAr;
    public GameObject PanelBackground;
    public ButtonPanelOne buttonPanelOne;
    public ButtonPanelTwo buttonPanelTwo;
    public ButtonPanelThree buttonPanelThree;
    public ButtonPanelFour buttonPanelFour;
    public Button Button_Return;
    public MessageInput MessageInput; 
    /// <summary>
    /// Backs State. SetState writes it as its last step, and Return reads it to choose between
    /// asking to leave and stepping back.
    /// </summary>
    private ARStatue _state;
    public ARStatue State {
        get {
            return _state;
        }

        set {
            _state = value;
        }
    }
    public GameObject panal_ProductIntroduce;
   

    /// <summary>
    /// Wires each panel's buttons once. Panel four's add button reuses OnAddProduct, and both of
    /// its save buttons lead to On_Save.
    /// </summary>
    void Start () {
        //检查
        buttonPanelOne.Button_AddProduct.onClick.AddListener (OnAddProduct);
        buttonPanelOne.Button_TakePicture.onClick.AddListener(OnTakePicture);
        //放置
        buttonPanelTwo.Button_Place.onClick.AddListener(On_Place);
        //结束
        buttonPanelFour.Button_AddProduct.onClick.AddListener(OnAddProduct);
        buttonPanelFour.Button_Save.onClick.AddListener(On_Save);
        buttonPanelFour.Button_Save_Select.onClick.AddListener(On_Save);
        //选中
        buttonPanelThree.button_Replace.onClick.AddListener(On_Replace);
        buttonPanelThree.button_Delete.onClick.AddListener(On_Delete);
        Button_Return.onClick.AddListener(Return);
    }
    void OnEnable()
    {
        EventManager.Instance.RegisterEvent(EventKey.OnProductPanelClose, OnSelectProductItem);
        //现学现卖  hack一下AR物品复制的接口回调
        ProductsController.Instance.button_Copy.onClick.RemoveListener(
            ProductsController.Instance.Button_Copy);
        // The copy button drops its room-view handler and takes the AR one while this panel is
        // enabled. OnDisable swaps them back.
        ProductsController.Instance.button_Copy.onClick.AddListener(
            ProductsController.Instance.Button_CopyAR);
        // A static event, so it is removed again in OnDisable to keep a disabled panel from still
        // receiving product changes, and added again here when the panel shows once more.
        ProductsController.callback_currentProduct += ProductsController_callback_currentProduct;
    }


    void OnDisable()
    {
        EventManager.Instance.RemoveListening(EventKey.OnProductPanelClose);
        //去掉
        ProductsController.Instance.button_Copy.onClick.AddListener(
            ProductsController.Instance.Button_Copy);
        ProductsController.Instance.button_Copy.onClick.RemoveListener(
            ProductsController.Instance.Button_CopyAR);
        ProductsController.callback_currentProduct -= ProductsController_callback_currentProduct;
    }

    //添加AR物品
    void OnAddProduct() {
        // Takes one of three paths: show a panel that already exists, wait for the catalogue data
        // in a coroutine, or build a new panel.
        if (PanelManager.Instance.productPanel!=null)
        {      
            PanelManager.Instance.productPanel.gameObject.SetActive(true);
        }
        else if (!ProductPanelData.Instance.isInitFinish)
        {
            // As in the room view, the panel opens once the catalogue's data is in; taps while it
            // waits start nothing more.
            if (productPanelShow == null)
                productPanelShow = StartCoroutine(IEProductPanelShow());
        }
        else
        {

            // The new panel is parented beside this one. It is brought to full scale, moved last
            // so it draws on top, and given zero offsets so it fills its anchors.
            PanelManager.Instance.productPanel = ProductPanel.Show(transform.parent, ProductItemType.DownTip);
            PanelManager.Instance.productPanel.GetComponent<RectTransform>().localScale = Vector3.one;
            PanelManager.Instance.productPanel.GetComponent<RectTransform>().SetAsLastSibling();
            PanelManager.Instance.productPanel.GetComponent<RectTransform>().offsetMax = Vector3.zero;
            PanelManager.Instance.productPanel.GetComponent<RectTransform>().offsetMin = Vector3.zero;
        }
    }
    /// <summary>
    /// Holds the coroutine that waits for the catalogue data. While it is non-null, OnAddProduct
    /// starts no second wait.
    /// </summary>
    Coroutine productPanelShow;
    IEnumerator IEProductPanelShow()
    {
        while (!ProductPanelData.Instance.isInitFinish)
            yield return null;
        // Once the data is in, this call reaches the build branch, or the show branch if a panel
        // was made in the meantime.
        OnAddProduct();
    }
    //退出AR
    void OnTakePicture() {
        //取消已有赋值，变为复制
        ProductsController.Instance.CurrentProduct = null;
        // Pauses AR and moves to End, which shows panel four with its add and save buttons.
        testAr.ARPause();
        SetState(ARStatue.End);
    }

    //替换物品
    void On_Replace() {
        testAr.OnRePlace();
    }
    //删除物品
    void On_Delete() {
        // Only switches to the End panel.
        SetState(ARStatue.End);
    }
    //显示清单
    void On_Save() {
        // While the name prompt is open, the save button is swapped for its select twin, and both
        // prompt callbacks swap them back.
        buttonPanelFour.Button_Save.gameObject.SetActive(false);
        buttonPanelFour.Button_Save_Select.gameObject.SetActive(true);
        // The prompt shows ResourceManager's saveName as the default. The first callback restores
        // the buttons and resumes AR, and the second receives the entered name.
        MessageInput.Show("方案名称", ResourceManager.Instance.saveName, transform.parent, () => {
            buttonPanelFour.Button_Save.gameObject.SetActive(true);
            buttonPanelFour.Button_Save_Select.gameObject.SetActive(false);
            testAr.ARRun();
            }, Button_Save_Back);
    }
    void Button_Save_Back(string projectName)
    {   
        buttonPanelFour.Button_Save.gameObject.SetActive(true);
        buttonPanelFour.Button_Save_Select.gameObject.SetActive(false);
        List<string []> products = new List<string[]>();

        SceneDataController sceneDataController = SceneDataController.Instance;
        // Creates the slide page from the stored slide page id, "3", the scene's id and the
        // entered name, and exits AR when the reply arrives.
        DataManager.Instance.CreateInterface().createSlidePage((obj)=> { testAr.ARExit(); },DataManager.Instance.slide_page_id,"3", sceneDataController._id, projectName);
    }
    void OnSelectProductItem(object obj)
    {
        // Touches work again once the panel is closed, as in the room view.
        ProductsController.Instance.execute = true;
        // A null item means the product panel closed with nothing picked, so the state falls back
        // to what was showing before, and a replace waiting for its product is given up.
        ProductItem arg = (ProductItem)obj;
        if (arg==null)
        {
            testAr.OnSelectProduct(arg);
            if (ProductsController.Instance.CurrentProduct!=null)
            {
                SetState(ARStatue.ProductPlaced);
            }
            else
            {
                SetState(ARStatue.CheckPanelEnd);
            }
            return;
        }
        // A picked item goes straight to testAr with no state change here.
        testAr.OnSelectProduct(arg);
    }
    //退出AR
    void Return() {
        // From CheckPanelEnd or End it asks whether to leave, passing OnCancle, which exits AR,
        // and OnGo, which resumes it. From the placing or placed states it steps back to
        // CheckPanelEnd.
        if (State == ARStatue.CheckPanelEnd||State == ARStatue.End)
        {
            MessageNoTitle.Show("是否要退出AR?", testAr.UIRoot.Center,OnCancle, OnGo);
        }
        if (State == ARStatue.CanPlace || State == ARStatue.CantPlace || State == ARStatue.ProductPlaced)
        {
            SetState(ARStatue.CheckPanelEnd);
        }
        // Runs on every Return, whichever branch was taken.
        ProductsController.Instance.CurrentProduct = null;
    }


    /// <summary>
    /// A null transform means no current product, so the check panel shows. Any other value shows
    /// panel three for the placed product.
    /// </summary>
    void ProductsController_callback_currentProduct(Transform obj)
    {
        if (obj == null)
        {
            SetState(ARStatue.CheckPanelEnd);
           
        }
        else
        {
            SetState(ARStatue.ProductPlaced);
        }
    }


    //表示此时物品可放置
    //处理放置按钮的点击事件
    void On_Place() {
        testAr.OnPlace();
    }


    //主UI集成管理
    public void SetState(ARStatue statue) {
        // Hiding all four first leaves at most one panel on screen. A value that matches no branch
        // leaves all four hidden.
        buttonPanelOne.gameObject.SetActive(false);
        buttonPanelTwo.gameObject.SetActive(false);
        buttonPanelThree.gameObject.SetActive(false);
        buttonPanelFour.gameObject.SetActive(false);
        if (statue == ARStatue.CheckPanelEnd) {
            // No branch turns PanelBackground off, so after the first CheckPanelEnd it stays on.
            PanelBackground.SetActive(true);
            buttonPanelOne.gameObject.SetActive(true);
            testAr.ScanTip.SetActive(false);
        }
        if (statue == ARStatue.CantPlace)
        {
            buttonPanelTwo.gameObject.SetActive(true);
            // Both CantPlace and CanPlace show panel two and differ only in the place toggle's
            // status, false or true.
            buttonPanelTwo.Toggle_Place.SetStatus(false);
        }
        if (statue == ARStatue.CanPlace)
        {
            buttonPanelTwo.gameObject.SetActive(true);
            buttonPanelTwo.Toggle_Place.SetStatus(true);
        }
        if (statue == ARStatue.ProductPlaced)
        {    
            buttonPanelThree.gameObject.SetActive(true);
            testAr.ScanTip.SetActive(false);
        }
        if (statue == ARStatue.End) {
            buttonPanelFour.gameObject.SetActive(true);
        }
        // State is updated only after the panels are switched.
        State = statue;
    }

    public void OnCancle()
    {
        // Leaves AR through testAr.
        testAr.ARExit();
    }

    public void OnGo()
    {
        // Hides the UIRoot image if it is showing, then resumes AR and returns to the check panel.
        if (testAr.UIRoot.Image.IsActive())
        {
            testAr.UIRoot.Image.gameObject.SetActive(false);
        }
        testAr.ARRun();
        SetState(ARStatue.CheckPanelEnd);
    }


}
