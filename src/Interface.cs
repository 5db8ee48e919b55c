/*
 * Sends the app's HTTP requests and routes the replies into shared singletons. Each request method
 * builds a Hashtable of parameters and then calls PrepareParam with a command and subcommand,
 * followed by SendAsyn with the caller's callback. When a reply arrives, HandleReceivedData raises
 * the error event and then picks a handler by subcommand. Most handlers copy returnValue.val into
 * DataManager or ProductPanelData, and the spu and sku handlers also run callbacks waiting on that
 * data. createSlidePage reads the current scene state (pointers, placed products,
 * wall/floor/curtain options) so that it can be stored on the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using Obnenix.Url;

/// <summary>
/// Default parameter set for getCameraSettingHouseOptionbyid; its default subcmd matches the case
/// in HandleReceivedData that stores the reply in val.
/// </summary>
public class Signal
{
    public string id = "5b447122ca982e087c8b457f";
    public string type = "add";//type:edit add 是为了参数的兼容(一个参数加个key value 就可以搞定，为了偷懒就这么做了）
    public string uid = "sal5b2a0e155ad2eb";
    public string searchChild = "";
    public string searchStyle = "";
    public string page = "";

    public string cmd = "bcamerasettingmax";
    public string subcmd = "getCameraSettingbyid";
}

public class Interface : HttpInterface
{
    /// <summary>
    /// Filled by the getCameraSettingbyid and getSection replies; it holds the latest of the two.
    /// </summary>
    public Hashtable val;

    public void getCameraSettingHouseOptionbyid(Action<object> _callback, Signal signal)
    {
        Hashtable hash = new Hashtable();
        hash["id"] = signal.id;           //数据id
        hash["type"] = signal.type;
        hash["uid"] = signal.uid;         //一条场景数据id
        hash["searchChild"] = signal.searchChild; //选择分类
        hash["searchStyle"] = signal.searchStyle; //选择
        hash["page"] = signal.page;       //页码
        hash["add_type"] = "soft";
        PrepareParam(signal.cmd, signal.subcmd, hash);
        SendAsyn(_callback);
    }
    public void getproductcategory(Action<object> _callback, string module)
    {
        Hashtable hash = new Hashtable();
        hash["module"] = module;
        PrepareParam("hickorycommon", "productcategory", hash);
        SendAsyn(_callback);
    }

    public void getproductlist(Action<object> _callback, string module, string brand, string makeup, string category)
    {
        Hashtable hash = new Hashtable();
        hash["module"] = module;
        hash["page"] = ProductPanelData.Instance.page;
        hash["limit"] = ProductPanelData.Instance.limit;
        hash["search"] = string.Empty;
        hash["brand"] = brand;
        hash["lifestyle"] = string.Empty;
        hash["makeup"] = makeup;
        hash["category"] = category;
        hash["user_id"] = DataManager.Instance.user_id;

        PrepareParam("hickorycommon", "productlist", hash);
        SendAsyn(_callback);
    }
    public void getWebSkuInfo(Action<object> _callback, string sku_id)
    {
        Hashtable hash = new Hashtable();
        hash["sku_id"] = sku_id;
        PrepareParam("hickorycommon", "getWebSkuInfo", hash);
        SendAsyn(_callback);
    }

    public void getWebSpuInfo(Action<object> _callback, string spu_id)
    {
        Hashtable hash = new Hashtable();
        hash["spu_id"] = spu_id;
        PrepareParam("hickorycommon", "getWebSpuInfo", hash);
        SendAsyn(_callback);
    }
    /// <summary>
    /// order is sent as given, null included.
    /// </summary>
    public void getarobj(Action<object> _callback, string spu_id, Hashtable order = null)
    {
        Hashtable hash = new Hashtable();
        hash["type"] = "spu";
        hash["id"] = spu_id;
        hash["order"] = order;//bom类必须使用到
        PrepareParam("hickorycommon", "getarobj", hash);
        SendAsyn(_callback);
    }

    public void createSlidePage(Action<object> _callback, string slide_page_id, string cameraset_type,string id,string slide_name)
    {

        Hashtable allHashtable = new Hashtable();
        allHashtable["slide_page_id"] = slide_page_id;
        Hashtable hash = new Hashtable();
        hash["user_id"] = DataManager.Instance.user_id;
       
        // Both checks match only the empty string, so a null name is sent as null rather than
        // replaced with the default.
        if (slide_name == string.Empty || slide_name == "")
        {
            slide_name = "未命名";
        }
       
        hash["name"] = slide_name;
        hash["description"] = string.Empty;
        Hashtable pagesetting = new Hashtable();
        pagesetting["width"] = Screen.width;
        pagesetting["height"] = Screen.height;
        hash["pagesetting"] = pagesetting;

        //将小圆点数据传递到服务器中储存
        Hashtable house_page = new Hashtable();
        house_page["applicationType"] = "1";

        Hashtable pointerHashtable = new Hashtable();
        for (int i = 0; i < SceneDataController.Instance.pointers.Count; i++)
        {
            // Points are keyed "0", "1", … by list position and scaled by 850 before conversion.
            pointerHashtable[string.Empty + i] = CameraSettingData.Instance.ConvertVector3THashtable(SceneDataController.Instance.pointers[i] * 850f);
        }
        house_page["points"] = pointerHashtable;
        hash["house_page"] = house_page;

        List<Hashtable> itemlist = new List<Hashtable>();
        Hashtable root = new Hashtable();
        root["type"] = cameraset_type;
        Hashtable data = new Hashtable();
        data["camersetting_id"] = id;

        Hashtable selectHashtable = new Hashtable();
        //将layer0上面的商品储存到服务器中（储存在dataitem里面）
        foreach (Transform v in ProductsController.Instance.products)
        {
            ProductItemData productItemData = v.GetComponent<ProductsInfo>().productItemData;
            Hashtable ht = new Hashtable();
            ht[productItemData.type] = productItemData.id;

            ht["brand_id"] = productItemData.brand_id;
            // Only spu products carry bomorder, and a null order is sent as an empty string; other
            // types carry no bomorder.
            if (productItemData.type == "spu")
            {
                if (productItemData.order != null)
                {
                    ht["bomorder"] = productItemData.order;
                }
                else
                {
                    ht["bomorder"] = string.Empty;
                }
            }

            selectHashtable[productItemData.uid] = ht;
        }
        data["select"] = selectHashtable;
        root["data"] = data;

        Hashtable transform = new Hashtable();
        transform["x"] = 0;
        transform["y"] = 0;
        transform["z"] = 0;
        transform["w"] = Screen.width;
        transform["h"] = Screen.height;
        root["transform"] = transform;
        itemlist.Add(root);

        hash["itemlist"] = itemlist;

        hash["entry_type"] = "mbox";

        Hashtable options = new Hashtable();

        Hashtable item0 = new Hashtable();

        Hashtable item1 = new Hashtable();

        // Second pass over the same products adds converted position and rotation, a unit zoom,
        // and the name and type, again keyed by uid.
        foreach (Transform v in ProductsController.Instance.products)
        {

            ProductItemData productItemData = v.GetComponent<ProductsInfo>().productItemData;
            Hashtable ht = new Hashtable();

            ht["position"] = CameraSettingData.Instance.ConvertPositionL2R(v.position);
            ht["rotation"] = CameraSettingData.Instance.ConvertRotationL2R(v.rotation.eulerAngles);
            ht["zoom"] = CameraSettingData.Instance.ConvertVector3THashtableZ(Vector3.one);
            ht["id"] = productItemData.id;
            ht["name"] = productItemData.name;
            ht["type"] = productItemData.type;

            ht["brand_id"] = productItemData.brand_id;

            if (productItemData.type == "spu")
            {//只有type 为spu 的情况下来判断这个值是否存在 （目前是这样定义的）
                if (productItemData.order != null)
                {
                    ht["bomorder"] = productItemData.order;
                }
                else
                {
                    ht["bomorder"] = string.Empty;
                }
            }

            item1[productItemData.uid] = ht;
        }

        // options gets a key only for a non-empty group, so with no products it is sent as an
        // empty table.
        if (item0.Count > 0)
            options["0"] = item0;
        if (item1.Count > 0)
            options["1"] = item1;

        hash["options"] = options;

        Hashtable house_option = new Hashtable();

        foreach (var item in DataManager.Instance.dic_Wall_Floor_Curtain)
        {
            house_option[item.Key] = item.Value;
        }

        hash["house_option"] = house_option;

        allHashtable["data"] = hash;
        // The outer type comes from SceneDataController, while root["type"] uses the
        // cameraset_type argument.
        allHashtable["type"] = SceneDataController.Instance.cameraset_type;

        PrepareParam("bslidepage", "createSlidePage", allHashtable);
        SendAsyn(_callback);
    }


    protected override void HandleReceivedData(string _cmd, string _subcmd, int _ret, object value_clone)
    {
        // Fires on every reply before dispatch; subcommands not listed below, such as
        // getWebSpuInfo, only raise this event.
        EventManager.Instance.TriggerEvent(EventKey.OnReturnErr, ErrorCode);
        switch (_subcmd)
        {
            case "getCameraSettingbyid":
                OnInitData_CameraSetting();
                break;
            case "productcategory":
                OnInitData_category();
                break;
            case "productlist":
                // The product list handler works on the value_clone argument, while the others
                // read returnValue.
                OnInitData_products(value_clone);
                break;
            case "getSection":
                OnInitData_getSection();
                break;
            case "getWebSkuInfo":
                OnInitData_Sku();
                break;
            case "getarobj":
                OnInitData_Spu();
                break;
            case "createSlidePage":
                OncreateSlidePage();
                break;
        }
    }
    private void OnInitData_CameraSetting()
    {
        val = returnValue.val;
    }
    private void OnInitData_category()
    {
        Debug.Log("----------ErrorCode---------" + ErrorCode);
        // Each section is re-keyed by its "order" field (see SortHashTable), and the function list
        // then seeds the category view under "all".
        ProductPanelData.Instance.hashtable_brandList = returnValue.val.GetHashtable("brandList").SortHashTable("order");
        ProductPanelData.Instance.hashtable_product_custom = returnValue.val.GetHashtable("product_custom").SortHashTable("order");
        ProductPanelData.Instance.hashtable_functionList = returnValue.val.GetHashtable("functionList").SortHashTable("order");
        ProductPanelData.Instance.InitCategory(ProductPanelData.Instance.hashtable_functionList, "all");

    }


    private void OnInitData_getSection()
    {
        val = returnValue.val;
    }

    private void OnInitData_products(object obj)
    {
        Hashtable hashtable = (Hashtable)obj;
        ProductPanelData.Instance.InitData(hashtable);
        DataManager.Instance.hashtable_products = hashtable;
        // The panel is refreshed only if it currently exists; the data is stored either way.
        if (PanelManager.Instance.productPanel)
            PanelManager.Instance.productPanel.OnInitChildItem(null);
    }

    private void OnInitData_Spu()
    {
        DataManager.Instance.hashtable_spu = returnValue.val;
        // Listeners are told which kind of data arrived ("spu" here, "sku" below).
        if (DataManager.Instance.OnPushDta != null)
        {
            DataManager.Instance.OnPushDta("spu");
        }

        if (DataManager.Instance.ProductItemData_AR.Action_getarobj != null)
        {
            DataManager.Instance.ProductItemData_AR.Action_getarobj();
            // Cleared after running so that each stored callback fires once per request that set
            // it.
            DataManager.Instance.ProductItemData_AR.Action_getarobj = null;
        }
    }
    private void OnInitData_Sku()
    {
        DataManager.Instance.hashtable_sku = returnValue.val;
        if (DataManager.Instance.OnPushDta != null)
        {
            DataManager.Instance.OnPushDta("sku");
        }

        if (DataManager.Instance.ProductItemData_AR.Action_getWebSkuInfo != null)
        {
            DataManager.Instance.ProductItemData_AR.Action_getWebSkuInfo();
            DataManager.Instance.ProductItemData_AR.Action_getWebSkuInfo = null;
        }
    }

    private void OncreateSlidePage()
    {
        // slide_page_id changes only on a 200 reply whose value contains "_id"; otherwise the
        // previous id stays.
        if (ErrorCode == 200 && returnValue.val != null && returnValue.val.ContainsKey("_id"))
        {
            DataManager.Instance.slide_page_id = returnValue.val["_id"].ToString();
        }
    }

}
