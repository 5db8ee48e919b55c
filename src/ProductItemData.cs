/*
 * Holds one product's identity and the data loaded for it. A sku or spu reply, read from
 * DataManager's shared tables, fills in the name, brand, model file list, size and (for spu)
 * order, and can then start downloading those files one at a time. Init needs type and id set
 * first. It stores a handler in Action_getWebSkuInfo or Action_getarobj and then starts the
 * matching request. The order table is kept both as a live Hashtable and as a serialized list of
 * MDictionary pairs, so it survives Unity serialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public partial class ProductItemData
{
    public long uid;
    public string third_classify;
    public string type; //sku/spu/sence
    public string id;//在type为sku时为objId,spu时为arObjId
    public string brand_id;
    public int sourceIndex = 1;
    public string imageSrc = string.Empty;
    public string name = string.Empty;
    [SerializeField]
    private int _productsType=0; //1普品 2促销 3非促销 4高价 0无
    /// <summary>
    /// The setter shifts every non-zero value down by one, and the getter returns the stored value
    /// unchanged. For example, setting 3 stores and returns 2, while setting 0 stays 0.
    /// </summary>
    public int productsType
    {
        get
        {
            return _productsType;
        }
        set
        {
            if (value == 0)
            {
                _productsType = value;
            }
            else { _productsType = value - 1; }
        }
    }

    /// <summary>
    /// True when id is null or empty, whatever the other fields hold.
    /// </summary>
    public bool IsNull { get { return string.IsNullOrEmpty(id); } }

    /// <summary>
    /// Not serialized; it is rebuilt lazily from Dorder, which is the serialized form.
    /// </summary>
    private Hashtable Horder;
    [SerializeField]
    List<MDictionary> Dorder = new List<MDictionary>();
    public Hashtable order
    {
        get
        {
            // A copy (Instantiate) has only the serialized Dorder: the table is read back from it.
            if (Horder == null && Dorder.Count > 0)
            {
                Horder = new Hashtable();
                foreach (MDictionary item in Dorder)
                {
                    // Values come back as the strings stored in Dorder, so a numeric 5 set earlier
                    // reads back as "5" after a copy.
                    Horder[item.key] = item.value;
                }
            }
            return Horder;
        }
        set
        {
            // Each assignment replaces the mirror list completely, so Dorder never keeps pairs
            // from an earlier table. Assigning null leaves Dorder empty.
            Horder = value;
            Dorder.Clear();
            if (Horder != null)
            {
                foreach (string key in Horder.Keys)

                {
                    Dorder.Add(new MDictionary(key, Horder[key].ToString()));
                }
            }
        }
    }

    //===============公共变量=======================
    public List<OBJFILE> OBJFILES = new List<OBJFILE>();

    //===============函数==========================
    public void Init(bool isNeedDownFile, System.Action OnFinish)
    {
        // Both branches only store a handler and start a request, and the request's own callback
        // is empty. type values other than "sku" and "spu" do nothing, and OnFinish is then never
        // called.
        if (type == "sku")
        {
            Action_getWebSkuInfo = delegate ()
             {
                 var hash = DataManager.Instance.hashtable_sku.GetHashtable("obj_files");
                 name = JsonUtils.GetString(DataManager.Instance.hashtable_sku, "name");
                 brand_id = JsonUtils.GetString(DataManager.Instance.hashtable_sku, "brand_id");
                 // The list is emptied as the reply is read, so a callback run twice does not add
                 // its files again.
                 OBJFILES.Clear();
                 // Without obj_files the list stays empty; the size is still read and OnFinish runs.
                 if (hash == null) hash = new Hashtable();
                 foreach (var tempID in hash.Keys)
                 {
                     // Only entries that are themselves Hashtables become OBJFILE items; any other
                     // entry is skipped.
                     if (hash[tempID].GetType() == typeof(Hashtable))
                     {
                         Hashtable mTable = (Hashtable)hash[tempID];
                         OBJFILE md = new OBJFILE(mTable);
                         OBJFILES.Add(md);
                     }
                 }
                 // Each axis of size goes through Convert.ToSingle, so x, y and z may arrive as
                 // numbers or numeric strings.
                 var chidu = DataManager.Instance.hashtable_sku.GetHashtable("size");
                 var scale_x = Convert.ToSingle(chidu["x"]);
                 var scale_y = Convert.ToSingle(chidu["y"]);
                 var scale_z = Convert.ToSingle(chidu["z"]);
                 Size = new Vector3(scale_x, scale_y, scale_z);
                 if (isNeedDownFile)
                 {
                     DownFile(OnFinish);
                 }
                 else
                 {
                     if (OnFinish != null)
                         OnFinish();
                 }
             };

            DataManager.Instance.CreateInterface().getWebSkuInfo(delegate (object onj)
            {
                
            }, id);
        }
        if (type == "spu")
        {
            Action_getarobj = delegate ()
            {

                var platforms = DataManager.Instance.hashtable_spu.GetHashtable("platforms");
                name = JsonUtils.GetString(DataManager.Instance.hashtable_spu, "name");
                brand_id = JsonUtils.GetString(DataManager.Instance.hashtable_spu, "brand_id");
                OBJFILES.Clear();
                // Files are gathered from every platform that has a "units" table. Each unit adds
                // one OBJFILE, so a unit listed under two platforms appears twice in OBJFILES.
                foreach (var key in platforms.Keys)
                {
                    if (platforms[key].GetType() == typeof(Hashtable))
                    {
                        var item_platform = (Hashtable)platforms[key];
                        if (item_platform.ContainsKey("units"))
                        {
                            var units = item_platform.GetHashtable("units");
                            foreach (var keyitems in units.Keys)
                            {
                                var item_unit = units.GetHashtable(keyitems);
                                var unit = new OBJFILE(item_unit);

                                OBJFILES.Add(unit);
                            }
                        }
                    }
                }

                var chidu = DataManager.Instance.hashtable_spu.GetHashtable("size");
                // Assigning through the property also refreshes the serialized Dorder mirror.
                order = DataManager.Instance.hashtable_spu.GetHashtable("order");
                var scale_x = Convert.ToSingle(chidu["x"]);
                var scale_y = Convert.ToSingle(chidu["y"]);
                var scale_z = Convert.ToSingle(chidu["z"]);
                Size = new Vector3(scale_x, scale_y, scale_z);
                if (isNeedDownFile)
                {
                    DownFile(OnFinish);
                }
                else
                {
                    if (OnFinish != null)
                        OnFinish();
                }


            };
            DataManager.Instance.CreateInterface().getarobj(delegate (object obj) { }, id, null);
        }
    }

    public System.Action Action_getWebSkuInfo;
    public System.Action Action_getarobj;

    private void DownFile(System.Action OnFinish)//下载文件
    {
        Dictionary<string, bool> TempLoadFile = new Dictionary<string, bool>();//true为图片，false为obj

        // Each path is queued only once, even when several OBJFILES share it, because ContainsKey
        // is checked before adding. An image path maps to true and a model path to false.
        foreach (var item in OBJFILES)
        {
            if (!string.IsNullOrEmpty(item.ValidData.picfile) && !TempLoadFile.ContainsKey(item.ValidData.picfile))
            {
                TempLoadFile.Add(item.ValidData.picfile, true);
            }

            if (!string.IsNullOrEmpty(item.ValidData.objfile) && !TempLoadFile.ContainsKey(item.ValidData.objfile))
            {
                TempLoadFile.Add(item.ValidData.objfile, false);
            }
        }


        // The download runs as a coroutine, so DownFile returns before any file is loaded.
        StartCoroutineManager.Instance.Execute(IDown(TempLoadFile, OnFinish));
    }

    private IEnumerator IDown(Dictionary<string, bool> TempLoadFile, System.Action OnAllDownFinish)//下载文件
    {
        bool oneover = true;

        foreach (var item in TempLoadFile)
        {
            // Loads run one after another. The next LoadFile starts only after the previous
            // callback has set oneover, and the loop checks once per frame. With no files queued,
            // the loop is skipped and completion runs immediately.
            oneover = false;
            ResourceManager.Instance.LoadFile(item.Key, item.Value ? ResourceType.Image : ResourceType.BundleFile, delegate (string file)//加载下载文件
            {
                oneover = true;
            });

            while (!oneover)//加载阻塞
            {
                yield return null;
            }
        }

        if (OnAllDownFinish != null)
            OnAllDownFinish();

        // The record line is written after OnAllDownFinish returns, as id and type joined by "|".
        // For example, id "42" with type "sku" gives "42|sku".
        ResourceManager.Instance.WriteDownLoadData(id + "|" + type + "\n");//将下载记录写入文件
    }
}

[Serializable]
public class MDictionary
{
    public string key;
    public string value;
    public MDictionary(string key, string value)
    {
        this.key = key;
        this.value = value;
    }
}
