/*
 * Runs a product browsing panel. Show creates it from a prefab and Init wires four filter toggles:
 * type, brand, custom attribute and category. Each toggle opens a popup grid of buttons built by
 * ChangeToggle. Choosing a button updates the module, brand, makeup and category working fields.
 * OnSelectItem compares these fields with the values stored in ProductPanelData to decide whether
 * to clear the list and request a first page through getProductlist. Product items are built one
 * per frame from ProductPanelData.data into the scroll view, and initOver keeps scroll-end paging
 * from overlapping a load in progress. Close raises OnProductPanelClose with the selected item and
 * hides the panel, and OnDisable then destroys the built items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProductPanel : MonoBehaviour
{
    /// <summary>
    /// Working copies of the current filter. OnSelectItem compares them with the ProductPanelData
    /// values before storing them, and getProductlist sends exactly these four values.
    /// </summary>
    private string module_tem = "C1"; //模块类型 默认 C1
    private string brand_tem = string.Empty; //品牌ID
    private string makeup_tem = string.Empty; //定制类型
    private string category_tem = string.Empty; //品类ID


    public GameObject LoadPanel;

    public ProductItemType productItemType;//产品详情

    /// <summary>
    /// The last clicked product item; Close passes it with the close event and then resets it to
    /// null.
    /// </summary>
    private ProductItem ProductItemSelect;


    /// <summary>
    /// 关闭按钮
    /// </summary>
    public Button Button_Close;

    /// <summary>
    /// If the prefab is saved active, Unity calls OnEnable inside Instantiate, so OnEnable runs
    /// before productItemType is assigned and before Init.
    /// </summary>
    public static ProductPanel Show(Transform parent, ProductItemType productItemType)
    {
        ProductPanel productPanel = Instantiate(Resources.Load<ProductPanel>("Prefabs/ProductPanel/ProductPanel"));
        // Passing false keeps the prefab's local layout instead of its world position.
        productPanel.transform.SetParent(parent, false);
        productPanel.productItemType = productItemType;
        productPanel.Init();
        return productPanel;
    }

    /// <summary>
    /// Each filter toggle gets a Hashtable whose "identify" is its own name. ChangeToggle and
    /// OnSelectItem later read that value as the key for ProductPanelData's select items.
    /// </summary>
    private void Init()
    {
        // The history toggle is switched off and gets no click handler here.
        Btn_History.Disable = true;

        //上拉刷新
        ScrollRect_Product.GetComponent<MScrollView>().OnScrollEnd = AddElement;

        //类型 按钮
        Btn_Type.onClick = MToggleClick;
        Hashtable hashtable_Btn_Type = new Hashtable();
        hashtable_Btn_Type.Add("identify", "Btn_Type");
        Btn_Type.data = hashtable_Btn_Type;

        //选择商品/清空选择物品
        ProductPanelData.Instance.CleanSelectItem();

        //品牌 按钮
        Btn_BrandList.onClick = MToggleClick;
        Hashtable hashtable_Btn_Brand = new Hashtable();
        hashtable_Btn_Brand.Add("identify", "Btn_BrandList");
        Btn_BrandList.data = hashtable_Btn_Brand;


        //定制属性 按钮
        Btn_ProductCustomList.onClick = MToggleClick;
        Hashtable hashtable_Btn_ProductCustomList = new Hashtable();
        hashtable_Btn_ProductCustomList.Add("identify", "Btn_ProductCustomList");
        Btn_ProductCustomList.data = hashtable_Btn_ProductCustomList;

        //品类 按钮
        Btn_FunctionList.onClick = MToggleClick;
        Hashtable hashtable_Btn_FunctionList = new Hashtable();
        hashtable_Btn_FunctionList.Add("identify", "Btn_FunctionList");
        Btn_FunctionList.data = hashtable_Btn_FunctionList;

        Button_Close.onClick.AddListener(Close);
        Panel_ShaiXuan_Second_BG.onClick.AddListener(CloseToggles);
        // Plain assignment replaces any handlers set earlier, so only the most recently
        // initialised panel receives these callbacks.
        ProductPanelData.Instance.OnClearData = OnClearData;
        ProductPanelData.Instance.OnAllInitData = OnAllInitData;
    }





    void Start()
    {
        Debug.Log("--------Start-----------");
    }

    /// <summary>
    /// Restores the default filter (module C1, the rest empty), clears selections and default
    /// labels, and rebuilds the first page from cached data without a request.
    /// </summary>
    void ResetToBegin()
    {
        Debug.Log("--------ResetToBegin-----------");
        ProductPanelData.Instance.SetTypeValue(CategoryType.Module, "C1");
        module_tem = "C1";
        ProductPanelData.Instance.SetTypeValue(CategoryType.Brand, string.Empty);
        ProductPanelData.Instance.SetTypeValue(CategoryType.Makeup, string.Empty);
        ProductPanelData.Instance.SetTypeValue(CategoryType.Category, string.Empty);

        ProductPanelData.Instance.CleanSelectItem();

        Btn_Type.SetValue("家具");
        Btn_BrandList.SetValue("品牌");
        Btn_ProductCustomList.SetValue("定制属性");
        Btn_ProductCustomList.Disable = false;
        Btn_FunctionList.SetValue("品类");

        InitFirstPage();
    }

    /// <summary>
    /// initOver stays false until the coroutine finishes, so AddElement cannot start a paging
    /// request while cached items are still being built.
    /// </summary>
    private void InitFirstPage()
    {
        Debug.Log("--------------------InitFirstPage----------------");
        initOver = false;
        // DataManager and ProductPanelData share the same cached product table, and data is
        // rebuilt from it only when it is not null.
        DataManager.Instance.hashtable_products = ProductPanelData.Instance.hashtable_products;
        if (ProductPanelData.Instance.hashtable_products != null)
        {
            ProductPanelData.Instance.InitData(ProductPanelData.Instance.hashtable_products);
        }

        // The running coroutine is kept in initChildItem so getProductlist can stop it before a
        // new request.
        StartCoroutine(initChildItem = InitChildItem(ProductPanelData.Instance.data, () =>
        {
            initOver = true;
        }));
    }


    /// <summary>
    /// Public entry that builds items from the current ProductPanelData.data, then hides the
    /// loading panel and runs Finish. Unlike InitFirstPage, it does not touch initOver.
    /// </summary>
    public void OnInitChildItem(Action Finish)
    {
        StartCoroutine(initChildItem = InitChildItem(ProductPanelData.Instance.data, () =>
        {
            SetLoadPanelStatus(false);
            if (Finish != null)
            {
                Finish();
            }
        }));
    }




    /// <summary>
    /// A pending ReplaceCategory opens the panel already filtered to that category and hides the
    /// category popups. Otherwise the whole filter is reset.
    /// </summary>
    private void OnEnable()
    {
        if (ProductPanelData.Instance.ReplaceCategory != string.Empty)
        {
            PanelButtons_Two.SetActive(false);
            PanelButtons_Three.SetActive(false);
            GetProductsBycategory();
        }
        else
        {
            ResetToBegin();
        }
    }

    /// <summary>
    /// Destroying the built items here means the next enable starts from an empty list.
    /// </summary>
    private void OnDisable()
    {
        OnClearData();

    }


    /// <summary>
    /// Click handler for the four top toggles. It returns the new status. Closing hides all three
    /// popup panels and the background. Opening shows the background, whose click closes every
    /// toggle, and fills the popup for that toggle.
    /// </summary>
    bool MToggleClick(MToggle mToggle, bool mstatus)
    {
        mToggle.On = mstatus;
        if (mstatus == false)
        {
            mToggle.Close();

            PanelButtons_One.SetActive(false);
            PanelButtons_Two.SetActive(false);
            PanelButtons_Three.SetActive(false);

            Panel_ShaiXuan_Second_BG.gameObject.SetActive(false);

            return false;
        }
        else
        {
            Panel_ShaiXuan_Second_BG.gameObject.SetActive(true);
            InitList(mToggle);
        }
        return true;
    }

    /// <summary>
    /// Closes only the toggles that are open, so closed ones do not run MToggleClick again.
    /// </summary>
    void CloseToggles()
    {
        if (Btn_Type.On)
            MToggleClick(Btn_Type, false);
        if (Btn_BrandList.On)
            MToggleClick(Btn_BrandList, false);
        if (Btn_ProductCustomList.On)
            MToggleClick(Btn_ProductCustomList, false);
        if (Btn_FunctionList.On)
            MToggleClick(Btn_FunctionList, false);
    }

    /// <summary>
    /// 创建刷新子项
    /// </summary>
    /// <param name="mToggle"></param>
    bool OnSelectItem(MToggle mToggle, bool _status)
    {
        // Finds the top filter toggle that owns the clicked button. A level 1 parent is the top
        // toggle itself; deeper buttons use the grandparent. For example, a category leaf's parent
        // is a level-2 category button whose parent is Btn_FunctionList.
        MToggle topHandBtn = Btn_Type;
        if (mToggle.parentToggle.level == 1)
        {
            topHandBtn = mToggle.parentToggle;
        }
        else
        {
            topHandBtn = mToggle.parentToggle.parentToggle;
        }

        if (topHandBtn == Btn_Type)
        {
            // Null button data yields an empty module value.
            module_tem = (Hashtable)mToggle.data == null ? string.Empty : ((Hashtable)mToggle.data)["identify"].ToString();
            // A new module resets brand, custom and category to empty and rebuilds the first page
            // from the cached table.
            if (module_tem != ProductPanelData.Instance.GetTypeValue(CategoryType.Module))
            {

                ProductPanelData.Instance.CleanSelectItem();
                //品牌 按钮
                Btn_BrandList.SetValue("品牌");
                //定制属性 按钮
                Btn_ProductCustomList.SetValue("定制属性");
                //品类 按钮
                Btn_FunctionList.SetValue("品类");

                brand_tem = string.Empty;
                makeup_tem = string.Empty;
                category_tem = string.Empty;

                ProductPanelData.Instance.SetTypeValue(CategoryType.Module, module_tem);
                ProductPanelData.Instance.SetTypeValue(CategoryType.Brand, brand_tem);
                ProductPanelData.Instance.SetTypeValue(CategoryType.Makeup, makeup_tem);
                ProductPanelData.Instance.SetTypeValue(CategoryType.Category, category_tem);

                InitFirstPage();
            }
            Btn_Type.SetValue(module_tem == string.Empty ? "类型" : ((Hashtable)mToggle.data)["name"].ToString());


            //选择模块
            ProductPanelData.Instance.AddSelectItem(1, ((Hashtable)mToggle.parentToggle.data)["identify"].ToString(), ((Hashtable)mToggle.data)["identify"].ToString());

            // Type popup buttons are created at level 3, so a click here also closes the popup.
            if (mToggle.level == 3)
            {
                // The custom attribute toggle is disabled while the module is C2 and enabled for
                // any other module.
                if (ProductPanelData.Instance.GetTypeValue(CategoryType.Module) == "C2")
                {
                    Btn_ProductCustomList.Disable = true;
                }
                else
                {
                    Btn_ProductCustomList.Disable = false;
                }

                MToggleClick(Btn_Type, false);
            }
            // The type branch returns early and skips the reload comparison below. A module change
            // has already been handled through InitFirstPage.
            return true;
        }
        //品牌
        if (topHandBtn == Btn_BrandList)
        {
            // Brand buttons are also level 3, so the choice is recorded and the popup closes in
            // one click.
            brand_tem = (Hashtable)mToggle.data == null ? string.Empty : ((Hashtable)mToggle.data)["identify"].ToString();
            Btn_BrandList.SetValue(brand_tem == string.Empty ? "品牌" : ((Hashtable)mToggle.data)["name"].ToString());
            //选择模块
            ProductPanelData.Instance.AddSelectItem(1, ((Hashtable)mToggle.parentToggle.data)["identify"].ToString(), ((Hashtable)mToggle.data)["identify"].ToString());

            if (mToggle.level == 3)
            {
                MToggleClick(Btn_BrandList, false);
            }
        }

        if (topHandBtn == Btn_ProductCustomList)
        {
            makeup_tem = (Hashtable)mToggle.data == null ? string.Empty : ((Hashtable)mToggle.data)["identify"].ToString();
            Btn_ProductCustomList.SetValue(makeup_tem == string.Empty ? "定制属性" : ((Hashtable)mToggle.data)["name"].ToString());
            //选择模块
            ProductPanelData.Instance.AddSelectItem(1, ((Hashtable)mToggle.parentToggle.data)["identify"].ToString(), ((Hashtable)mToggle.data)["identify"].ToString());

            if (mToggle.level == 3)
            {
                MToggleClick(Btn_ProductCustomList, false);
            }
        }

        if (topHandBtn == Btn_FunctionList)
        {
            // Category choices come from the level-3 grid built in SecondClick.
            category_tem = (Hashtable)mToggle.data == null ? string.Empty : ((Hashtable)mToggle.data)["identify"].ToString();

            if (mToggle.level == 3)
            {
                MToggleClick(Btn_FunctionList, false);
            }

            // Buttons whose data carries "cname" record their choice in slot 2, keyed by the
            // parent level-2 button. Without "cname", no selection is recorded.
            if (((Hashtable)mToggle.data).ContainsKey("cname"))
            {
                //选择模块
                ProductPanelData.Instance.AddSelectItem(2, ((Hashtable)mToggle.parentToggle.data)["identify"].ToString(), ((Hashtable)mToggle.data)["identify"].ToString());
                // An empty cname with the identify "all" restores the default label; otherwise the
                // label comes from Map_Category_Name.
                if (((Hashtable)mToggle.data)["cname"].ToString() == string.Empty && category_tem == "all")
                {
                    Btn_FunctionList.SetValue("品类");
                }
                else
                {
                    Btn_FunctionList.SetValue(ProductPanelData.Instance.Map_Category_Name[((Hashtable)mToggle.data)["identify"].ToString()]);
                }
            }
            else
            {
                Btn_FunctionList.SetValue(ProductPanelData.Instance.Map_Category_Name[((Hashtable)mToggle.data)["identify"].ToString()]);
            }
        }


        // If all four values match the stored filter, nothing is reloaded. Otherwise the list is
        // cleared and page 0 is requested. For example, if brand was empty and "B" is picked,
        // brand_tem differs and a new request starts.
        if (ProductPanelData.Instance.GetTypeValue(CategoryType.Module) == module_tem &&
            ProductPanelData.Instance.GetTypeValue(CategoryType.Category) == category_tem &&
            ProductPanelData.Instance.GetTypeValue(CategoryType.Brand) == brand_tem &&
            ProductPanelData.Instance.GetTypeValue(CategoryType.Makeup) == makeup_tem)
        {
        }
        else
        {
            //Clear and create
            OnClearData();
            //新的筛选从第一页开始
            ProductPanelData.Instance.page = 0;
            getProductlist(null);
        }

        // The values are stored only after the comparison, so the comparison always sees the
        // previous filter.
        ProductPanelData.Instance.SetTypeValue(CategoryType.Module, module_tem);
        ProductPanelData.Instance.SetTypeValue(CategoryType.Brand, brand_tem);
        ProductPanelData.Instance.SetTypeValue(CategoryType.Makeup, makeup_tem);
        ProductPanelData.Instance.SetTypeValue(CategoryType.Category, category_tem);

        return true;
    }

    /// <summary>
    /// Consumes ReplaceCategory: it filters by that category under the default module, then empties
    /// it so the next OnEnable performs a full reset.
    /// </summary>
    public void GetProductsBycategory()
    {
        Btn_FunctionList.SetValue(ProductPanelData.Instance.Map_Category_Name[ProductPanelData.Instance.ReplaceCategory]);
        module_tem = "C1"; //模块类型 默认 C1
        brand_tem = string.Empty; //品牌ID
        makeup_tem = string.Empty; //定制类型
        category_tem = ProductPanelData.Instance.ReplaceCategory; //品类ID
        ProductPanelData.Instance.SetTypeValue(CategoryType.Module, module_tem);
        ProductPanelData.Instance.SetTypeValue(CategoryType.Brand, brand_tem);
        ProductPanelData.Instance.SetTypeValue(CategoryType.Makeup, makeup_tem);
        ProductPanelData.Instance.SetTypeValue(CategoryType.Category, category_tem);
        ProductPanelData.Instance.ReplaceCategory = string.Empty;

        getProductlist(null);
    }

    /// <summary>
    /// Shows the loading panel and stops any item build in progress so a stale page does not keep
    /// adding items. It then requests products with the current working fields, and Finish runs
    /// inside the request callback.
    /// </summary>
    private void getProductlist(Action Finish)
    {
        Debug.Log("----------------------------getProductlist1--------------------------");
        SetLoadPanelStatus(true);

        if (initChildItem != null)
            StopCoroutine(initChildItem);

        DataManager.Instance.CreateInterface().getproductlist(OBJ =>
        {
            if (Finish != null)
            {
                Finish();
            }
        }, module_tem, brand_tem, makeup_tem, category_tem);
    }




    [Header("刷新物品")]
    public MToggle Btn_History;
    public MToggle Btn_Type;
    public MToggle Btn_BrandList;
    public MToggle Btn_ProductCustomList;
    public MToggle Btn_FunctionList;
    public Button Panel_ShaiXuan_Second_BG;


    public ScrollRect ScrollRect_Product;
    public ScrollRect ScrollRect_Record;
    Action OnDataInitFinish;
    /// <summary>
    /// Every product GameObject built by InitChildItem, kept so OnClearData can destroy them.
    /// </summary>
    List<GameObject> productList = new List<GameObject>();
    private IEnumerator initChildItem;


    /// <summary>
    /// For each entry, it creates a ProductItemInfo, adds it to the shared ProductItem entity list
    /// and clones the prefab named after the info's item type into the scroll content.
    /// </summary>
    IEnumerator InitChildItem(ArrayList data, Action Finish)
    {
        Debug.Log("------InitChildItem------" + data);
        if (data != null)
        {
            foreach (Hashtable ht in data)
            {
                Debug.Log("----20---" + ht["pics"]);
                List<ProductItemInfo> infos = BaseItemInfo.GetEntitiesByType(ProductItemType.ProductItem) as List<ProductItemInfo>;
                ProductItemInfo info = new ProductItemInfo(ht);
                infos.Add(info);

                ProductItem item = null;
                item = Resources.Load<ProductItem>("Prefabs/ProductPanel/" + info.productItemType.ToString()).Clone();
                // SetParent keeps world transform here, so the scale is reset to one on the next
                // line.
                item.transform.SetParent(ScrollRect_Product.content);
                item.transform.localScale = Vector3.one;

                item.Info = info;
                // Forces an immediate layout rebuild so the item has its final size before the
                // next frame's item is added.
                LayoutRebuilder.ForceRebuildLayoutImmediate(item.transform.GetComponent<RectTransform>());
                productList.Add(item.gameObject);
                item.OnClickCallBack = OnClick_ProductItem;
                // Items show a load tip only when the panel was opened with the DownTip type.
                item.ShowLoadTip = productItemType == ProductItemType.DownTip;

                // One item is added per frame so a long page does not stall the UI; Finish runs
                // only after the last item, or at once when data is null.
                yield return null;
            }

        }
        if (Finish != null)
        {
            Finish();
        }
    }





    /// <summary>
    /// Destroy is deferred to the end of the frame, but the list is emptied at once so no reference
    /// is reused.
    /// </summary>
    void OnClearData()
    {
        Debug.Log("-----OnClearData--------");
        while (productList.Count > 0)
        {
            Destroy(productList[0]);
            productList.RemoveAt(0);
        }
    }

    void OnAllInitData()
    {
        Debug.Log("--------OnAllInitData--------");

    }

    /// <summary>
    /// In load-tip mode a click selects the item, and the panel closes with selections cleared only
    /// once the item's file has loaded. Otherwise the first click selects and a second click on the
    /// same item closes.
    /// </summary>
    void OnClick_ProductItem(ProductItem productItem)
    {

        if (productItem.ShowLoadTip)
        {
            ProductItemSelect = productItem;
            if (productItem.ObjFileLoadFinish)
            {
                Debug.Log("--------ResetToBegin  true----------");
                ProductPanelData.Instance.CleanSelectItem();
                Close();
            }
        }
        else
        {
            if (ProductItemSelect != productItem)
            {
                ProductItemSelect = productItem;
            }
            else
            {
                Close();
            }
        }
    }



    void SetLoadPanelStatus(bool status)
    {
        LoadPanel.SetActive(status);
    }

    /// <summary>
    /// The event is raised before the selection is cleared. Deactivating the panel triggers
    /// OnDisable, which destroys the items.
    /// </summary>
    void Close()
    {
        EventManager.Instance.TriggerEvent(EventKey.OnProductPanelClose, ProductItemSelect);
        ProductItemSelect = null;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// True while no load is in progress; AddElement and InitFirstPage use it as a gate.
    /// </summary>
    bool initOver = true;



    /// <summary>
    /// Scroll-end handler that requests another page only when no load is running and
    /// ProductPanelData reports the current type is not fully loaded. It always returns false.
    /// </summary>
    public bool AddElement(ScrollRect scrollRect)
    {
        if (initOver)
        {
            if (!ProductPanelData.Instance.CurrentTypeDataInitFinish)
            {
                initOver = false;
                getProductlist(() =>
                {
                    initOver = true;
                });
            }
        }
        return false;
    }


    #region 三个类型创建
    public GameObject PanelButtons_One;
    public GameObject PanelButtons_Two;
    public GameObject PanelButtons_Three;
    public GameObject PanelButtons_Two_Empty;

    public GameObject perfab_button_one;
    public Transform button_one_parent;
    public GameObject perfab_button_two;
    public Transform button_two_parent;
    public GameObject perfab_button_three;
    public Transform button_three_parent;

    List<GameObject> button_one_all = new List<GameObject>();
    List<GameObject> button_two_all = new List<GameObject>();
    List<GameObject> button_three_all = new List<GameObject>();
    /// <summary>
    /// Type, brand and custom use the first panel with level 3 buttons handled by OnSelectItem.
    /// Category uses the second panel with level-2 buttons handled by SecondClick, which later
    /// fills the third panel.
    /// </summary>
    public void InitList(MToggle mToggle)
    {

        float distance_x_one = perfab_button_one.GetComponent<RectTransform>().sizeDelta.x;
        float distance_x_two = perfab_button_two.GetComponent<RectTransform>().sizeDelta.x;

        if (mToggle == Btn_Type)
        {
            PanelButtons_One.SetActive(true);
            PanelButtons_Two.SetActive(false);
            PanelButtons_Three.SetActive(false);
            ChangeToggle(perfab_button_one, distance_x_one, -100, 8, ProductPanelData.Instance.hashtable_type, button_one_parent, 3, button_one_all, mToggle, OnSelectItem);
        }
        if (mToggle == Btn_BrandList)
        {
            PanelButtons_One.SetActive(true);
            PanelButtons_Two.SetActive(false);
            PanelButtons_Three.SetActive(false);
            ChangeToggle(perfab_button_one, distance_x_one, -100, 8, ProductPanelData.Instance.hashtable_brandList, button_one_parent, 3, button_one_all, mToggle, OnSelectItem);
        }
        if (mToggle == Btn_ProductCustomList)
        {
            PanelButtons_One.SetActive(true);
            PanelButtons_Two.SetActive(false);
            PanelButtons_Three.SetActive(false);
            ChangeToggle(perfab_button_one, distance_x_one, -100, 8, ProductPanelData.Instance.hashtable_product_custom, button_one_parent, 3, button_one_all, mToggle, OnSelectItem);
        }

        if (mToggle == Btn_FunctionList)
        {
            PanelButtons_One.SetActive(false);
            PanelButtons_Two.SetActive(true);
            PanelButtons_Three.SetActive(true);
            ChangeToggle(perfab_button_two, distance_x_two, -100, 8, ProductPanelData.Instance.hashtable_functionList, button_two_parent, 2, button_two_all, mToggle, SecondClick);
        }
    }

    /// <summary>
    /// Handles a level-2 category button and ignores buttons without data. An empty identify clears
    /// the category filter and reloads only if a category was set. Any other identify builds the
    /// third level of buttons.
    /// </summary>
    bool SecondClick(MToggle mToggle, bool status)
    {
        if (mToggle.data == null)
        {
            return false;
        }



        ProductPanelData.Instance.AddSelectItem(1, ((Hashtable)mToggle.parentToggle.data)["identify"].ToString(), ((Hashtable)mToggle.data)["identify"].ToString());

        if (((Hashtable)mToggle.data)["identify"].ToString() == string.Empty)
        {
            PanelButtons_Two.SetActive(false);
            PanelButtons_Three.SetActive(false);

            if (category_tem != string.Empty)
            {
                category_tem = string.Empty;
                OnClearData();
                //新的筛选从第一页开始
                ProductPanelData.Instance.page = 0;
                getProductlist(null);
            }
            ProductPanelData.Instance.SetTypeValue(CategoryType.Category, category_tem);
            Btn_FunctionList.SetValue("品类");
            Btn_FunctionList.Close();
        }

        else
        {
            PanelButtons_Two.SetActive(true);
            PanelButtons_Three.SetActive(true);
            // A leading entry with the level-2 identify lets the user pick the whole group.
            Hashtable _hashtable_three = new Hashtable();
            _hashtable_three["name"] = "全部商品";
            _hashtable_three["identify"] = ((Hashtable)mToggle.data)["identify"].ToString();

            // The items are copied so inserting the leading entry does not change
            // ProductPanelData's table. With no items, the empty placeholder shows and
            // ChangeToggle just hides the old buttons.
            Hashtable data = ((Hashtable)mToggle.data).GetHashtable("items").CopyHashtable();

            if (data != null)
            {
                data.InsertFirst(_hashtable_three);
                PanelButtons_Two_Empty.SetActive(false);
            }
            else
            {
                if (((Hashtable)mToggle.data)["identify"].ToString() == string.Empty)
                {
                    data = new Hashtable();
                    data.InsertFirst(_hashtable_three);
                    PanelButtons_Two_Empty.SetActive(false);
                }
                else
                {
                    PanelButtons_Two_Empty.SetActive(true);
                }
            }
            // These level-3 buttons have this level-2 button as their parent, so OnSelectItem's
            // grandparent lookup reaches Btn_FunctionList.
            ChangeToggle(perfab_button_three, 230, -100, 8, data, button_three_parent, 3, button_three_all, mToggle, OnSelectItem);
        }
        return true;
    }

    /// <summary>
    /// Reuses pooled buttons: all are hidden, then one is reactivated per sorted key, and a new one
    /// is instantiated only when the pool is too short. Positions start at the prefab's local
    /// position and step by distance_x.
    /// </summary>
    void ChangeToggle(GameObject button_prefab, float distance_x, float distance_y, int count_x, Hashtable hashtable, Transform button_parent, int _level, List<GameObject> button_control, MToggle PToggle, Func<MToggle, bool, bool> clickCallBack)
    {
        foreach (GameObject tem in button_control)
        {
            tem.SetActive(false);
        }
        if (hashtable == null)
        {
            return;
        }

        int index = 0;
        Vector3 old_position = button_prefab.transform.localPosition;
        Vector3 _position = old_position;


        foreach (var key in hashtable.GetSortKeys())
        {
            GameObject button;
            if (button_control.Count > index)
            {
                button = button_control[index];
            }
            else
            {
                button = GameObject.Instantiate(button_prefab, Vector3.zero, Quaternion.identity, button_parent);
                button_control.Add(button);
            }
            button.SetActive(true);
            button.transform.localPosition = _position;
            Text[] texts = button.GetComponentsInChildren<Text>(true);

            string ItemValue = hashtable.GetHashtable(key)["identify"].ToString();

            // The stored selection for the parent toggle's level and identify decides which button
            // is shown as on.
            string selectValue = ProductPanelData.Instance.GetSelectItem(PToggle.level, ((Hashtable)PToggle.data)["identify"].ToString());

            // The category's third panel stays hidden until a level-2 category has been selected.
            if (PToggle == Btn_FunctionList)
            {
                if (selectValue == string.Empty)
                {
                    PanelButtons_Three.SetActive(false);
                }
                else
                {
                    PanelButtons_Three.SetActive(true);
                }
            }

            foreach (Text _text in texts)
            {
                _text.text = hashtable.GetHashtable(key)["name"].ToString();
            }
            button.GetComponent<MToggle>().SetStatus(selectValue == ItemValue);
            button.GetComponent<MToggle>().data = hashtable.GetHashtable(key);
            button.GetComponent<MToggle>().level = _level;
            button.GetComponent<MToggle>().parentToggle = PToggle;
            // The click handler is reassigned on each reuse, so a pooled button always calls the
            // current popup's handler.
            button.GetComponent<MToggle>().onClick = clickCallBack;
            _position = _position + new Vector3(distance_x, 0, 0);
            // Wraps every count_x buttons: with count_x 8 and a 230 wide button, the ninth button
            // returns to the prefab's x and drops 100 units.
            if ((index + 1) % count_x == 0)
            {
                _position.x = old_position.x;
                _position = _position + new Vector3(0, distance_y, 0);
            }
            index++;
        }
    }

    #endregion

}
