/*
 * Holds a list of product entries built from a nested Hashtable payload, and converts Unity
 * vectors back into hashtables with axes swapped. InitData clears the list and indexes the "list"
 * entries by their "id". It then walks the two-level "camerset"/"options" table, making one
 * ProductItemData per inner entry and joining it with its list entry for picture, anchor and
 * product. Uids count up from a start value taken from
 * ObnenixUtils.ConvertDateTimeInt(DateTime.Now), and
 * DataManager.Instance.perfectCameraSettingData() runs once the list is rebuilt. IsContainKey
 * searches that list by uid, and the Convert methods map vectors the other way.
 */
using System.Collections.Generic;
using Obnenix.Utils;
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Plain serializable holder of a camera's field of view, clip planes, position and rotation.
/// </summary>
[Serializable]
public class CameraData
{
    public float fov;
    public float near;
    public float far;
    public Vector3 position;
    public Quaternion rotation;
}

/// <summary>
/// Singleton built lazily on first access to Instance; not guarded for use from several threads.
/// </summary>
public class CameraSettingData
{
    /// <summary>
    /// Stays null until the first read of Instance creates the object.
    /// </summary>
    private static CameraSettingData instance;

/// <summary>
/// 后置摄像头的商品信息
/// </summary>
    public List<ProductItemData> LoginProductData = new List<ProductItemData>();
    public static CameraSettingData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CameraSettingData();
            }
            return instance;
        }
    }

 
    /// <summary>
    /// Linear scan comparing each item's uid with key; an empty list gives false.
    /// </summary>
    public bool IsContainKey( long key)
    {
        foreach (ProductItemData item in LoginProductData)
        {
            if (item.uid == key)
            {
                return true;
            }
        }

        return false;
    }

    public void InitData(Hashtable val)
    {
        // Clearing first means each call replaces the list rather than appending to it.
        LoginProductData.Clear();

        // Starting uid: items get consecutive values, so a start of 1000 with three option entries
        // gives uids 1000, 1001 and 1002.
        long index = ObnenixUtils.ConvertDateTimeInt(DateTime.Now);
        Hashtable options = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "camerset"), "options");

        Hashtable productList = ExtensionMethods.GetHashtable(val, "list");
        // Keyed by each list entry's "id" value so options can look up their product by id; when
        // two entries share an id, the later one enumerated overwrites the earlier.
        Hashtable productListDic = new Hashtable();
        if (productList != null)
        {
            foreach (var key in productList.Keys)
            {
                productListDic[ExtensionMethods.GetHashtable(productList, key)["id"]] = ExtensionMethods.GetHashtable(productList, key);
            }
        }
        // Options are two levels deep, groups then entries, and each inner entry yields one item;
        // the order follows Hashtable enumeration, not the payload's order.
        foreach (var key in options.Keys)
        {
            foreach (var key1 in ExtensionMethods.GetHashtable(options, key).Keys)
            {
                ProductItemData data = new ProductItemData();
                data.sourceIndex = 2;
                data.uid = index;
                data.model_Position = CreateVector3(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(options, key), key1), "position"));
                data.model_angle = CreateVector3(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(options, key), key1), "rotation"));
                data.model_scale = CreateVector3(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(options, key), key1), "zoom"));
                data.type = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(options, key), key1)["type"] as string;
                data.name = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(options, key), key1)["name"] as string;
                data.id = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(options, key), key1)["id"] as string;
                data.brand_id = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(options, key), key1)["brand_id"] as string;
                // Order keeps the whole "bomorder" sub-table rather than a single value.
                data.order = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(options, key), key1), "bomorder");
                // Every option id must exist in productListDic, otherwise the cast yields null and
                // indexing it throws.
                data.imageSrc = (productListDic[data.id] as Hashtable)["pic"] as string;
                // An empty "anchor" string is read as 0, so "3" gives 3 and "" gives 0.
                data.productsType = int.Parse((productListDic[data.id] as Hashtable)["anchor"] as string == string.Empty ? "0" : (productListDic[data.id] as Hashtable)["anchor"] as string);
                data.third_classify = (productListDic[data.id] as Hashtable)["product"] as string;

                index++;

                LoginProductData.Add(data);
            }
        }
        // Runs only after every option has been added, so it sees the complete list.
        DataManager.Instance.perfectCameraSettingData();
    }

    /// <summary>
    /// Each axis is turned to a string and parsed; a failed parse leaves 0, and a parsed "NaN" is
    /// reset to 0, so x "1.5", y "abc", z "NaN" gives (1.5, 0, 0).
    /// </summary>
    private Vector3 CreateVector3(Hashtable value)
    {
        string x = value["x"].ToString();
        string y = value["y"].ToString();
        string z = value["z"].ToString();
        float valueX = 0;
        float valueY = 0;
        float valueZ = 0;
        float.TryParse(x, out valueX);
        float.TryParse(y, out valueY);
        float.TryParse(z, out valueZ);
        if (float.IsNaN(valueX))
        {
            valueX = 0;
        }
        if (float.IsNaN(valueY))
        {
            valueY = 0;
        }
        if (float.IsNaN(valueZ))
        {
            valueZ = 0;
        }
        return new Vector3(valueX, valueY, valueZ);

    }



    /// <summary>
    /// Scales by 1000 and swaps y and z, returning strings: (0.5, 1, 2) gives x "500", y "2000", z
    /// "1000".
    /// </summary>
    public Hashtable ConvertPositionL2R(Vector3 vector3)
    {
        Hashtable hashtable = new Hashtable
        {
            { "x", (vector3.x * 1000).ToString() },
            { "y", (vector3.z * 1000).ToString() }, // unity左手坐标系转为世界右手坐标
            { "z", (vector3.y * 1000).ToString() }
        };
        return hashtable;
    }

    /// <summary>
    /// No scaling; y and z are swapped and negated, so (10, 20, 30) gives x "10", y "-30", z "-20".
    /// </summary>
    public Hashtable ConvertRotationL2R(Vector3 vector3)
    {
        Hashtable hashtable = new Hashtable
        {
            { "x", vector3.x.ToString() },
            { "y", ((-1)*(vector3.z)).ToString() }, // unity左手坐标系转为世界右手坐标
            { "z", ((-1)*(vector3.y)).ToString() }
        };
        return hashtable;
    }

    /// <summary>
    /// Same mapping as ConvertRotationL2R but stores floats instead of strings.
    /// </summary>
    public Hashtable ConvertVector3THashtable(Vector3 vector3)
    {
        Hashtable hashtable = new Hashtable
        {
            { "x", vector3.x },
            { "y", (-1)*vector3.z },
            { "z", (-1)*vector3.y }
        };
        return hashtable;
    }

        /// <summary>
        /// Swaps y and z without negating, keeping floats: (1, 2, 3) gives x 1, y 3, z 2.
        /// </summary>
        public Hashtable ConvertVector3THashtableZ(Vector3 vector3)
    {
        Hashtable hashtable = new Hashtable
        {
            { "x", vector3.x },
            { "y", vector3.z},
            { "z", vector3.y}
        };
        return hashtable;
    }
}
