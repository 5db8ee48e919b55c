/*
 * Holds one placed product's data and loads its introduction content on demand. GetInfo shows the
 * cached sprites and name once all three exist; otherwise it requests section data through
 * Interface with InitData as the callback. InitData takes the first section item whose identify is
 * type + "_base", starts two coroutines that download the product image and the logo into sprites,
 * and writes the name. The Image and Text targets must be assigned before GetInfo, as
 * Button_Introduction does, and Start must have run first because it creates NetInterface and
 * attaches InitData to _callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Obnenix.Utils;
using UnityEngine.Networking;
using System;


/// <summary>
/// 用于存储产品数据，类似单个样板间
/// </summary>
public class ProductsInfo : MonoBehaviour
{
    ///后台返回的数据
    public Hashtable val;
    //传取得图片
    public Image image_Product;
    public Image image_Logo;
    public Text name;
    private Sprite sprite_Product;
    private Sprite sprite_Logo;
    private string text_Name;

    public ProductItemData productItemData;

    private System.Action<object> _callback;
    Interface NetInterface;
    public IEnumerator i_GetProductImage;
    public IEnumerator i_GetLogoImage;
    void Start()
    {
        NetInterface = new Interface();
        _callback += InitData;
        
    }
    //设置获得库里面产品的部分,回调函数
    void InitData(object obj)
    {
       
        // The data is read from NetInterface after the request, not from the callback's argument.
        val = NetInterface.val;//val 来自于interface
        Debug.Log("-----------jin2");
        //先使用alist来储存val，使用foreach for each 方法
        Hashtable tbtable = new Hashtable();
        foreach (Hashtable o in (ArrayList)val["sectionitem"])
        {
            //对identify进行判断，类型一致为base
            if ((string)o["identify"] == (productItemData.type + "_base"))
            {
                //if information matches the information in json, save to
                tbtable=o;
                // The first matching item is used; later items with the same identify are ignored.
                break;
            }
        }
        //设置基本参数
        i_GetProductImage= GetProductImage((string)tbtable.GetHashtable("data")["image"]);
        i_GetLogoImage = GetLogoImage((string)tbtable.GetHashtable("data")["subbrand_logo"]);
        
        StartCoroutine(i_GetProductImage);
        StartCoroutine(i_GetLogoImage);
        text_Name = tbtable.GetHashtable("data")["name"] as string;
        name.text = text_Name;
    }
    IEnumerator GetProductImage(string path)
    {
        string path01 = DataManager.Instance.GetTheHttp(path, 600);/// 产品的链接 600 是指获取的图像边长
        WWW www = new WWW(path01);
        //要监听www事件，当事件结束，开始执行sprite，
        while (!www.isDone)
        {
            yield return null;
        }
        //while show the spirite, cut the picture, the standard
        sprite_Product = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        image_Product.sprite = sprite_Product;
        www.Dispose();

    }
    IEnumerator GetLogoImage(string path)
    {
        string path01 = DataManager.Instance.GetTheHttp(path);
        WWW www = new WWW(path01);
        while (!www.isDone)
        {
            yield return null;
        }
        sprite_Logo = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        image_Logo.sprite = sprite_Logo;
        www.Dispose();
        // Scales the logo to 99 pixels tall while keeping its proportions: a 300×150 texture gives
        // a factor of 0.66, so 198×99.
        float times = 99f / sprite_Logo.texture.height;
        image_Logo.rectTransform.sizeDelta = new Vector2(sprite_Logo.texture.width * times, sprite_Logo.texture.height * times);

    }
    public void GetInfo()
    {
        if (sprite_Logo != null && sprite_Product != null && text_Name != null)
        {
            image_Logo.sprite = sprite_Logo;
            // On the cached path the logo is sized at twice its texture size instead of the
            // 99-pixel height used on first load.
            image_Logo.rectTransform.sizeDelta = new Vector2(sprite_Logo.texture.width * 2, sprite_Logo.texture.height * 2);
            image_Product.sprite = sprite_Product;
            name.text = text_Name;
        }
        else
        {  //这个就是最后的获取库内的数据

            Debug.Log("-----------jin");
            // Data arrives asynchronously through _callback, so the panel keeps its placeholders
            // until InitData runs.
            NetInterface.getCameraSettingHouseOptionbyid(_callback, new Signal
            {
                id = productItemData.id,
                type = productItemData.type,
                uid = string.Empty,
                searchChild = string.Empty,
                searchStyle = string.Empty,
                page = string.Empty,
                cmd = "hickorycommon",
                subcmd = "getSection"
            });
        }
    }
}
