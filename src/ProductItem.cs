/*
 * A tile in the product list. Setting Info or calling InitData copies a Hashtable entry into
 * productItemData, shows the name and loads the picture, keeping the zhanwei placeholder up until
 * the picture arrives. SetStatus shows Button_AR only when ResourceManager's CatchProduct holds
 * the product id. A tap runs OnClick. When ShowLoadTip is set and files are missing, LoadFile
 * fetches the sku/spu file list, Down and IDown download each file in turn while updating DownTip,
 * and then onclick fires and the download is recorded. Otherwise only the file list is fetched,
 * once, before onclick.
 */
using Obnenix.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProductItem : MonoBehaviour
{
    /// <summary>
    /// Filled by InitData and LoadFile, and written out as JSON by IDown once everything is
    /// downloaded.
    /// </summary>
    public ProductItemData productItemData = new ProductItemData();
    public bool ShowLoadTip = false;
    public DownLoadTip DownTip;
    public Button Button_AR;
    public Image image;
    public Text tname;
    private Button button;
    public GameObject zhanwei;
    public bool ResourceLoadFinish = false;//资源加载完成
    public bool ObjFileLoadFinish = false;//obj下载完成
    public bool OBJFILESInitFinish = false;
    /// <summary>
    /// The raw Hashtable entry last passed to InitData.
    /// </summary>
    public object data;

    public Action<ProductItem> onclick;
    public Action<ProductItem> OnClickCallBack { get { return onclick; } set { onclick = value; } }

    private ProductItemInfo info;
    /// <summary>
    /// Binds the tile to one product-list entry: InitData fills the product data, name and picture.
    /// </summary>
    public ProductItemInfo Info
    {
        get { return info; }
        set
        {
            info = value;
            InitData(info.data, null);
        }
    }

    /// <summary>
    /// File path to kind: true for a picture, false for an obj file. Dictionary keys keep a file
    /// shared by several OBJFILE entries from being downloaded twice, and entries stay across taps.
    /// </summary>
    private Dictionary<string, bool> TempLoadFile = new Dictionary<string, bool>();

    // Use this for initialization
    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
        SetStatus();
    }
    /// <summary>
    /// DownTip is hidden in both cases; only IDown's caller path shows it while downloading.
    /// </summary>
    private void SetStatus()
    {
        if (ResourceManager.Instance.CatchProduct.ContainsKey(productItemData.id))
        {
            ObjFileLoadFinish = true;
            DownTip.gameObject.SetActive(false);
            Button_AR.gameObject.SetActive(true);
        }
        else
        {
            ObjFileLoadFinish = false;
            DownTip.gameObject.SetActive(false);
            Button_AR.gameObject.SetActive(false);
        }
    }
    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// onFinish reports whether the entry has a filesrc. It runs right after the picture request is
    /// sent, not when the picture arrives.
    /// </summary>
    public void InitData(object obj, Action<bool> onFinish)
    { 
        data = obj; 
        image.sprite = null;
        zhanwei.SetActive(true);
        long timestamp = ObnenixUtils.ConvertDateTimeInt(System.DateTime.Now);
        productItemData.uid = timestamp;
        // The data must be a Hashtable with these keys. The id comes from the "$id" field of the
        // nested "_id" table.
        productItemData.type = ((Hashtable)data)["type"].ToString();
        productItemData.third_classify = ((Hashtable)data)["third_classify"].ToString();
        productItemData.id = ((Hashtable)data).GetHashtable("_id")["$id"].ToString();
        productItemData.brand_id = ((Hashtable)data)["brand_id"].ToString();
        productItemData.name = ((Hashtable)data)["name"].ToString();

        tname.text = productItemData.name; 
        // A missing, null or empty anchor gives productsType 0; any other value is parsed as an
        // integer, so "2" gives 2.
        if (((Hashtable)data)["anchor"] == null)
        {
            productItemData.productsType = 0;
        }
        else
        {
            string anchor = ((Hashtable)data)["anchor"].ToString();
            productItemData.productsType = anchor == string.Empty ? 0 : Convert.ToInt32(anchor);
        }
        if (((Hashtable)data).ContainsKey("filesrc") && ((Hashtable)data)["filesrc"]!=null)
        {
            productItemData.imageSrc = ((Hashtable)data)["filesrc"].ToString(); 
            productItemData.productsType = !((Hashtable)data).ContainsKey("anchor") ? 0 : ((Hashtable)data)["anchor"] == null || ((Hashtable)data)["anchor"].ToString() == string.Empty ? 0 : int.Parse(((Hashtable)data)["anchor"].ToString());
            // The callback receives the file key and takes the texture from MTextures. The sprite
            // covers the whole texture with a centred pivot, and the placeholder is then hidden.
            ResourceManager.Instance.LoadFile(productItemData.imageSrc, ResourceType.ImageZip, (file) =>
            {
                Texture2D texture = ResourceManager.Instance.MTextures[file];
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                zhanwei.SetActive(false);
            });
            if(onFinish != null)
            {
                onFinish(true);
            }
        } 
        else
        {
            zhanwei.SetActive(true);
            image.sprite = null;
            if (onFinish != null)
            {
                onFinish(false);
            }
        }
        SetStatus();
    }
    public System.Action OnAllDownFinish;

    private System.Action OnOBJFILESInitFinish;
    /// <summary>
    /// Waits until DataManager.Instance.Finish is true, then sends the sku or spu request that
    /// matches the type. The coroutine ends right after sending, and the reply arrives through the
    /// callback. web_time_a measures the reply time into DebugGUIManager.jiekou. ItemFinish is
    /// false from the start until a reply comes.
    /// </summary>
    IEnumerator LoadFile()
    {
        DataManager.Instance.ItemFinish = false;
        while (!DataManager.Instance.Finish)
        {
            yield return null;
        }
        DownTip.gameObject.SetActive(true);

        long web_time_a = ObnenixUtils.ConvertDateTimeInt(System.DateTime.Now);

        if (productItemData.type == "sku")
        {
            DataManager.Instance.CreateInterface().getWebSkuInfo((onj) => {
                DebugGUIManager.Instance.jiekou = ObnenixUtils.ConvertDateTimeInt(System.DateTime.Now) - web_time_a;
                DataManager.Instance.ItemFinish = true; 
                Hashtable models = (Hashtable)DataManager.Instance.hashtable_sku["obj_files"];
                // Cleared as each reply is read, so a repeated tap does not add the same files twice.
                productItemData.OBJFILES.Clear();
                // With no obj_files the list stays empty; the size is still read and the tap goes on.
                if (models == null) models = new Hashtable();
                foreach (object obj_key in models.Keys)
                {
                    // Only entries whose value is itself a Hashtable become OBJFILE items; other
                    // values are skipped.
                    if (models[obj_key].GetType() == typeof(Hashtable))
                    {
                        Hashtable objfileitem = (Hashtable)models[obj_key];
                        OBJFILE p = new OBJFILE();
                        p.picfile = JsonUtils.GetString(objfileitem, "picfile");
                        p.groupname = JsonUtils.GetString(objfileitem, "groupname");
                        p.objfile = JsonUtils.GetString(objfileitem, "objfile");
                        p.ValidData.picfile = JsonUtils.GetString(objfileitem, "picfile");
                        p.ValidData.objfile = JsonUtils.GetString(objfileitem, "objfile");
                        productItemData.OBJFILES.Add(p);
                    }
                } 
                // The reply must carry a size table with x, y and z, which Convert.ToSingle turns
                // into productItemData.Size.
                Hashtable size = DataManager.Instance.hashtable_sku.GetHashtable("size");
                float x = Convert.ToSingle(size["x"]);
                float y = Convert.ToSingle(size["y"]);
                float z = Convert.ToSingle(size["z"]);
                productItemData.Size = new Vector3(x, y, z);
                // OBJFILESInitFinish is set only when a listener is waiting, and that listener
                // then runs.
                if (OnOBJFILESInitFinish != null)
                {
                    OBJFILESInitFinish = true;
                    OnOBJFILESInitFinish();
                }
            }, productItemData.id);
        }
        if (productItemData.type == "spu")
        {
            DataManager.Instance.CreateInterface().getarobj((obj)=>{
                        DebugGUIManager.Instance.jiekou = ObnenixUtils.ConvertDateTimeInt(System.DateTime.Now) - web_time_a;
            DataManager.Instance.ItemFinish = true;
            Hashtable platforms = (Hashtable)DataManager.Instance.hashtable_spu["platforms"];
            productItemData.OBJFILES.Clear();
            // For spu, each platform that has a units table gives one OBJFILE per unit, built from
            // that unit's Hashtable.
            foreach (object obj_key in platforms.Keys)
            {
                if (platforms[obj_key].GetType() == typeof(Hashtable))
                {
                    Hashtable objfileitem = (Hashtable)platforms[obj_key];
                    if (objfileitem.ContainsKey("units"))
                    {
                        Hashtable units = objfileitem.GetHashtable("units");
                        foreach (object unitKey in units.Keys)
                        {
                            OBJFILE p = new OBJFILE(units.GetHashtable(unitKey));
                            productItemData.OBJFILES.Add(p);
                        }
                    }
                }
            }
            Hashtable size = DataManager.Instance.hashtable_spu.GetHashtable("size");
            productItemData.order = DataManager.Instance.hashtable_spu.GetHashtable("order");
            float x = Convert.ToSingle(size["x"]);
            float y = Convert.ToSingle(size["y"]);
            float z = Convert.ToSingle(size["z"]);
            productItemData.Size = new Vector3(x, y, z); if (OnOBJFILESInitFinish != null)
            {
                OBJFILESInitFinish = true;
                OnOBJFILESInitFinish();
            }
                },productItemData.id, null);
        }
        yield return null;
    }
    /// <summary>
    /// Adds every non-empty picfile and objfile to TempLoadFile, then starts the sequential
    /// download.
    /// </summary>
    void Down()
    {
        foreach (OBJFILE obj in productItemData.OBJFILES)
        {
            if (!string.IsNullOrEmpty(obj.ValidData.picfile) && !TempLoadFile.ContainsKey(obj.ValidData.picfile))
                TempLoadFile.Add(obj.ValidData.picfile, true);

            if (!string.IsNullOrEmpty(obj.ValidData.objfile) && !TempLoadFile.ContainsKey(obj.ValidData.objfile))
                TempLoadFile.Add(obj.ValidData.objfile, false);
        }
        StartCoroutine(IDown());
    }
    /// <summary>
    /// Downloads one file at a time. oneover stays false until the current file's callback runs.
    /// finishnum over the file count drives DownTip, so three files show 0.33, 0.67 and 1.
    /// </summary>
    IEnumerator IDown()
    {
        bool oneover = true;
        int finishnum = 0;
        foreach (KeyValuePair<string, bool> item in TempLoadFile)
        {
            while (!oneover)
            {
                yield return null;
            }
            oneover = false;
            ResourceManager.Instance.LoadFile(item.Key, item.Value ? ResourceType.ImageZip : ResourceType.ObjZip, (file) =>
            {
                finishnum++;
                DownTip.SetValue((finishnum * 1f) / TempLoadFile.Count);
                oneover = true;
            });

        } 
        // The last file is waited for too, before the download counts as finished.
        while (!oneover)
        {
            yield return null;
        }
        if (OnAllDownFinish != null)
        {
            OnAllDownFinish();
        }
        // Appends one line: the product id, "|", then productItemData as JSON.
        ResourceManager.Instance.WriteDownLoadData( productItemData.id + "|" + JsonUtility.ToJson(productItemData) + "\n");
        SetStatus();
    }
    /// <summary>
    /// Three paths. Files not yet ready with the load tip on start a fetch and download. Without
    /// the tip, the file list is fetched once. Otherwise onclick fires at once.
    /// </summary>
    private void OnClick()
    {
        if (ShowLoadTip)
        {
            if (!ResourceLoadFinish || !ObjFileLoadFinish)
            {
                // The chain runs LoadFile's reply, then Down, then IDown, then OnAllDownFinish,
                // which calls onclick and marks both flags finished.
                OnOBJFILESInitFinish = Down;
                OnAllDownFinish = () =>
                {
                    if (onclick != null)
                    {
                        onclick(this);
                    }
                    ResourceLoadFinish = ObjFileLoadFinish = true;
                };
                StartCoroutine(LoadFile());
            }
            else
            {
                if (onclick != null)
                {
                    onclick(this);
                }
            }
        }
        else
        {
            // Without the tip, DownTip, which LoadFile turns on, is hidden again before onclick.
            // Once OBJFILESInitFinish is set, later taps skip the request.
            OnOBJFILESInitFinish = () =>
            {
                DownTip.gameObject.SetActive(false);
                if (onclick != null)
                {
                    onclick(this);
                }
            };
            if (!OBJFILESInitFinish)
            {
                StartCoroutine(LoadFile());
            }
            else
            {
                if (onclick != null)
                {
                    onclick(this);
                }
            }
        }
    }

}
