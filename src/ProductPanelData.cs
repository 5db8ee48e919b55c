/*
 * Holds the product panel's shared state in one lazily created instance: filter values, the
 * current page of product data and category lookups. Module picks the entry that the per-module
 * hashtable properties read and write, so filling them for a module needs Module set first through
 * SetTypeValue. SetTypeValue changes a filter and resets paging. InitData then loads a response
 * page and moves the page counter on. InitCategory flattens a nested category tree into name and
 * parent lookups, and InitProductCategory turns the three per-module lists into render data keyed
 * by order.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class ProductPanelData
{
    public bool isInitFinish = false;
    /// <summary>
    /// Invoked by SetTypeValue when Module changes, before the new value is stored.
    /// </summary>
    public Action OnClearData;
    /// <summary>
    /// Invoked by InitData when the received page is not below pagetotal.
    /// </summary>
    public Action OnAllInitData;
    #region private
    private static ProductPanelData instance;
    private int _page;
    #endregion

    #region public
    public int pagetotal;
    public int limit;
    //当前类型下的数据是否初始化完成
    public bool CurrentTypeDataInitFinish = false;


    /// <summary>
    /// Render data per type passed to InitProductCategory, with Brand, Makeup and Category entries,
    /// each keyed by the item's order.
    /// </summary>
    public Dictionary<string, Dictionary<CategoryType, Dictionary<int, ProductCategoryItemData>>> CategoryList = new Dictionary<string, Dictionary<CategoryType, Dictionary<int, ProductCategoryItemData>>>();
    public Dictionary<string, Dictionary<CategoryType, Dictionary<CategoryType, Dictionary<CategoryType, int>>>> PageInfo_Temp = new Dictionary<string, Dictionary<CategoryType, Dictionary<CategoryType, Dictionary<CategoryType, int>>>>();
    #endregion




    //分类筛选
    private string Module = "C1";
    private string Brand = string.Empty;
    private string Makeup = string.Empty;
    private string Category = string.Empty;
    public string ReplaceCategory = string.Empty;

    //分类分组
    private Dictionary<string, Hashtable> hashtable_products_dic = new Dictionary<string, Hashtable>();
    /// <summary>
    /// Each per-module dictionary is keyed by Module, and the matching properties below index it
    /// with the current Module.
    /// </summary>
    private Dictionary<string, Hashtable> hashtable_type_dic = new Dictionary<string, Hashtable>();
    private Dictionary<string, Hashtable> hashtable_brandList_dic = new Dictionary<string, Hashtable>();
    private Dictionary<string, Hashtable> hashtable_product_custom_dic = new Dictionary<string, Hashtable>();
    private Dictionary<string, Hashtable> hashtable_functionList_dic = new Dictionary<string, Hashtable>();
    /// <summary>
    /// Selected names per level, then per type; CleanSelectItem clears it and seeds it again.
    /// </summary>
    private Dictionary<int, Dictionary<string, string>> SelectItem = new Dictionary<int, Dictionary<string, string>>();

    /// <summary>
    /// Items of the last page given to InitData. It is the same list object as the response's list
    /// entry, so the Clear in SetTypeValue also empties that entry.
    /// </summary>
    public ArrayList data = new ArrayList();
    public Dictionary<string, string> Map_Category_Name = new Dictionary<string, string>();
    /// <summary>
    /// Filled by InitCategory, mapping each identify to its parent's identify.
    /// </summary>
    public Dictionary<string,string> Map_Category_ParentCategory = new Dictionary<string, string>();
  
    private ProductPanelData()
    {
        Hashtable hashtable = new Hashtable();
        Hashtable category = new Hashtable();
        Hashtable ornament = new Hashtable();
        category["name"] = "家具";
        category["identify"] = "C1";
        ornament["name"] = "饰品";
        ornament["identify"] = "C2";
        hashtable["category"] = category;
        hashtable["ornament"] = ornament;

        // Both modules share one Hashtable instance, so a change made through hashtable_type under
        // C1 also shows under C2.
        hashtable_type_dic.Add("C1", hashtable);
        hashtable_type_dic.Add("C2", hashtable);
    }
    public static ProductPanelData Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new ProductPanelData();
            }
            return instance;
        }
    }
    public Hashtable hashtable_products
    {
        get
        {
            if (hashtable_products_dic.ContainsKey(Module))
            {
                // Returns what CopyHashtable gives for the stored entry, or null when the current
                // Module has none.
                return hashtable_products_dic[Module].CopyHashtable();
            }
            return null;
        }
        set
        {
            Debug.Log("------------------set--------Key  :" + Module);
            // Removing first lets the setter replace an existing entry, where Add alone would
            // throw for a repeated key.
            if (hashtable_products_dic.ContainsKey(Module))
            {
                hashtable_products_dic.Remove(Module);
            }
            hashtable_products_dic.Add(Module,value.CopyHashtable());
        }
    }
    public Hashtable hashtable_type
    {
        get
        {
            // Throws KeyNotFoundException when Module is anything other than C1 or C2, the only
            // keys the constructor adds.
            return hashtable_type_dic[Module];
        }
    }
    public Hashtable hashtable_brandList
    {
        get
        {
            // Throws KeyNotFoundException until the setter has run for the current Module.
            return hashtable_brandList_dic[Module];
        }
        set
        {
           
            // Puts an entry named 全部 with an empty identify ahead of the given items by
            // InsertFirst, which changes the passed table itself. Add throws ArgumentException if
            // this Module was set before, so each module's list can be set only once.
            Hashtable all = new Hashtable();
            all["name"] = "全部";
            all["identify"] = string.Empty;
            value.InsertFirst(all);
            hashtable_brandList_dic.Add(Module, value);
        }
    }
    public Hashtable hashtable_product_custom
    {
        get
        {
            return hashtable_product_custom_dic[Module];
        }
        set
        {
            // Same as hashtable_brandList: the 全部 entry goes first, and a second set for the same
            // Module throws.
            Hashtable all = new Hashtable();
            all["name"] = "全部";
            all["identify"] = string.Empty;
            value.InsertFirst(all);
            hashtable_product_custom_dic.Add(Module, value);
        }
    }
    public Hashtable hashtable_functionList
    {
        get
        {
            return hashtable_functionList_dic[Module];
        }
        set
        {

            // Same as hashtable_brandList: the 全部 entry goes first, and a second set for the same
            // Module throws.
            Hashtable all = new Hashtable();
            all["name"] = "全部";
            all["identify"] = string.Empty;
            value.InsertFirst(all);
            hashtable_functionList_dic.Add(Module, value);
        }
    }
 
    /// <summary>
    /// 记录选中项
    /// </summary>
    /// <param name="level"></param>
    /// <param name="type"></param>
    /// <param name="name"></param>
    public void AddSelectItem(int level, string type, string name)
    {
        if (!SelectItem.ContainsKey(level))
        {
            SelectItem.Add(level, new Dictionary<string, string>());
        }
        if (!SelectItem[level].ContainsKey(type))
        {
            SelectItem[level].Add(type, string.Empty);
        }
        // Repeated calls for the same level and type overwrite the stored name.
        SelectItem[level][type] = name;
    }
    /// <summary>
    /// 获取选上的
    /// </summary>
    /// <param name="level"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public string GetSelectItem(int level, string type)
    {
        if (SelectItem.ContainsKey(level) && SelectItem[level].ContainsKey(type))
        {
            return SelectItem[level][type];
        }
        // Empty when nothing was recorded for this level and type.
        return string.Empty;

    }
    /// <summary>
    /// 清除选上的
    /// </summary>
    public void CleanSelectItem()
    {
        SelectItem.Clear();
        // After clearing, level 1 Btn_Type is seeded with C1, so GetSelectItem(1, "Btn_Type")
        // returns C1 straight after a clean.
        AddSelectItem(1, "Btn_Type",  "C1");
    }

    public int page
    {
        get
        {
            return _page;
        }
        set
        {
            _page = value;
        }
    }
    /// <summary>
    /// 获得筛选结果后的赋值
    /// 清空页码
    /// 清空结果
    /// </summary>
    /// <param name="categoryType"></param>
    /// <param name="value"></param>
    public void SetTypeValue(CategoryType categoryType, string value)
    {
        switch (categoryType)
        {
            case CategoryType.Module:
                // An unchanged value returns here, so neither OnClearData nor the paging reset
                // below runs.
                if (Module == value)
                {
                    return;
                }
                // OnClearData fires before Module is updated, so a listener reading the per-module
                // properties still sees the old module's entries.
                if (OnClearData != null)
                {
                    OnClearData();
                }
                Module = value;
                break;
            case CategoryType.Brand:
                if (Brand == value)
                {
                    return;
                }
                Brand = value;
                break;
            case CategoryType.Makeup:
                if (Makeup == value)
                {
                    return;
                }
                Makeup = value;
                break;
            case CategoryType.Category:
                if (Category == value)
                {
                    return;
                }
                Category = value;
                break;
            // Other CategoryType values store nothing but still fall through to the reset.
            default:
                break;
        }

        //初始化当前数据
        data.Clear();
        //当前页码
        page = 0;
        //总共页码数
        pagetotal = 0;
        // Example: changing Brand from empty to a value leaves data empty, page 0, pagetotal 0 and
        // limit 21, ready for a new first request.
        limit = 21;

        //重新开始搜索时为true表示要重新初始化当前类型下的数据
        CurrentTypeDataInitFinish = true;
    }


    /// <summary>
    /// 获得筛选条件中的数据
    /// </summary>
    /// <param name="categoryType"></param>
    /// <returns></returns>
    public string GetTypeValue(CategoryType categoryType)
    {
        switch (categoryType)
        {
            case CategoryType.Module:
                return Module;
            case CategoryType.Brand:
                return Brand;
            case CategoryType.Makeup:
                return Makeup;
            case CategoryType.Category:
                return Category;
            default:
                break;
        }
        // Reached only for CategoryType values not listed above.
        return string.Empty;
    }
    /// <summary>
    /// 初始化物品数据
    /// </summary>
    /// <param name="hashtable"></param>
    public void InitData(Hashtable hashtable)
    {
        // A missing key gives 0, because the Hashtable indexer returns null and Convert.ToInt32
        // maps null to 0. A missing list leaves data null.
        pagetotal = Convert.ToInt32(hashtable["pagetotal"]);
        page = Convert.ToInt32(hashtable["page"]);
        limit = Convert.ToInt32(hashtable["limit"]);
        data = (ArrayList)hashtable["list"];
        Debug.Log("data:" + data.Count);
        // Example: page 1 of pagetotal 3 sets the flag false and page to 2, the next page to ask
        // for, while page 3 of 3 takes the else branch. With pagetotal 0 and page 0, the first
        // response already counts as the last.
        if (page < pagetotal)
        {
            CurrentTypeDataInitFinish = false;
            page++;
        }
        else
        {
            // On the last page the finish flag becomes true, and a listener for OnAllInitData is
            // told.
            CurrentTypeDataInitFinish = true;
            if (OnAllInitData != null)
            {
                OnAllInitData();
            }
            
            
        }
    }
    /// <summary>
    /// 初始化物品分类
    /// </summary>
    /// <param name="hashtable"></param>
    public void InitCategory(Hashtable hashtable,string parent_identify)
    {
       
        // Walks the tree depth first in the order GetSortKeys returns. An identify that appears
        // more than once anywhere in the tree keeps the name and parent of the last one seen.
        foreach (var key in hashtable.GetSortKeys())
        {
            string identify = hashtable.GetHashtable(key)["identify"].ToString();
            string name = hashtable.GetHashtable(key)["name"].ToString();

            if (Map_Category_ParentCategory.ContainsKey(identify))
            {
                Map_Category_ParentCategory[identify] = parent_identify;
            }
            else
            {
                Map_Category_ParentCategory.Add(identify,parent_identify);
            }

            if (Map_Category_Name.ContainsKey(identify))
            {
                Map_Category_Name[identify] = name;
            }
            else
            {
                Map_Category_Name.Add(identify,name);
            }
            if (hashtable.GetHashtable(key).ContainsKey("items"))
            {
                // Children are visited with this entry's identify as their parent, so the top
                // call's parent_identify lands only on first-level entries.
                InitCategory(hashtable.GetHashtable(key).GetHashtable("items"), identify);
            }

        }
    }

    /// <summary>
    /// 初始化分类渲染数据
    /// </summary>
    /// <param name="type"></param>
    public void InitProductCategory(string type)
    {

            // Built once per type, and later calls with the same type leave the existing data as
            // it is.
            if (!CategoryList.ContainsKey(type))
            {
                
              
                Dictionary<int, ProductCategoryItemData> Brand = new Dictionary<int, ProductCategoryItemData>();
                Dictionary<int, ProductCategoryItemData> Makeup = new Dictionary<int, ProductCategoryItemData>();
                Dictionary<int, ProductCategoryItemData> Category = new Dictionary<int, ProductCategoryItemData>();
                Dictionary<CategoryType, Dictionary<int, ProductCategoryItemData>> Category_temp = new Dictionary<CategoryType, Dictionary<int, ProductCategoryItemData>>();
                Category_temp.Add(CategoryType.Brand, Brand);
                Category_temp.Add(CategoryType.Category, Category);
                Category_temp.Add(CategoryType.Makeup, Makeup);

                // The entry is added before filling, and the three local dictionaries, which hide
                // the same-named fields, are filled in place.
                CategoryList.Add(type, Category_temp);
                // The lists come from the current Module, not from type. Each item is keyed by its
                // order, and Dictionary.Add throws ArgumentException when two items share an
                // order.
                foreach (string key in hashtable_brandList.Keys)
                {
                    ProductCategoryItemData tempData = new ProductCategoryItemData(hashtable_brandList.GetHashtable(key));
                    Brand.Add(tempData.order, tempData);
                }
                foreach (string key in hashtable_product_custom.Keys)
                {
                    ProductCategoryItemData tempData = new ProductCategoryItemData(hashtable_product_custom.GetHashtable(key));
                    Makeup.Add(tempData.order, tempData);
                }
                foreach (string key in hashtable_functionList.Keys)
                {
                    ProductCategoryItemData tempData = new ProductCategoryItemData(hashtable_functionList.GetHashtable(key));
                    Category.Add(tempData.order, tempData);
                }
            }

    }

 
}
