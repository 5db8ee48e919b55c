/*
 * Builds a category tree from nested Hashtables. Each node copies its text and number fields, with
 * missing keys defaulting to empty or zero, and turns every entry under items into a child node
 * keyed by its order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ProductCategoryItemData
{
    public string name;
    public string cname;
    public string ename;
    public string identify;
    public string description;
    public string pic;
    public string picsrc;
    public string b_pic;
    public string brand_id;
    public int order;
    public int bs_order;
    public int depth;
    public string style;
    public string background;
    public int b_show;
    public int s_show;
    public string icon;

    public Dictionary<int, ProductCategoryItemData> items = new Dictionary<int, ProductCategoryItemData>();

    public ProductCategoryItemData(Hashtable value)
    {
        name = value.ContainsKey("name") ? value["name"].ToString() : string.Empty;
        cname = value.ContainsKey("cname") ? value["cname"].ToString() : string.Empty;
        ename = value.ContainsKey("ename") ? value["ename"].ToString() : string.Empty;
        identify = value.ContainsKey("identify") ? value["identify"].ToString() : string.Empty;
        description = value.ContainsKey("description") ? value["description"].ToString() : string.Empty;
        pic = value.ContainsKey("pic") ? value["pic"].ToString() : string.Empty;
        picsrc = value.ContainsKey("picsrc") ? value["picsrc"].ToString() : string.Empty;
        b_pic = value.ContainsKey("b_pic") ? value["b_pic"].ToString() : string.Empty;
        brand_id = value.ContainsKey("brand_id") ? value["brand_id"].ToString() : string.Empty;
        // Numbers are parsed from the value's text, so an order, bs_order or depth that is present
        // but not numeric throws, while a missing key gives 0.
        order = value.ContainsKey("order") ? Convert.ToInt32(value["order"].ToString()) : 0;
        bs_order = value.ContainsKey("bs_order") ? Convert.ToInt32(value["bs_order"].ToString()) : 0;
        depth = value.ContainsKey("depth") ? Convert.ToInt32(value["depth"].ToString()) : 0;
        style = value.ContainsKey("style") ? value["style"].ToString() : string.Empty;
        background = value.ContainsKey("background") ? value["background"].ToString() : string.Empty;
        // Unlike order, an empty b_show or s_show counts as 0 instead of being parsed.
        b_show = value.ContainsKey("b_show") && !string.IsNullOrEmpty(value["b_show"].ToString()) ? Convert.ToInt32(value["b_show"].ToString()) : 0;
        s_show = value.ContainsKey("s_show") && !string.IsNullOrEmpty(value["s_show"].ToString()) ? Convert.ToInt32(value["s_show"].ToString()) : 0;
        icon = value.ContainsKey("icon") ? value["icon"].ToString() : string.Empty;

        if (value.ContainsKey("items"))
        {
            // Each child is built by this same constructor, so the whole subtree under items is
            // read recursively.
            foreach (string key in value.GetHashtable("items").Keys)
            {
                ProductCategoryItemData data = new ProductCategoryItemData(value.GetHashtable("items").GetHashtable(key));
                // Children are keyed by their order; a sibling whose order is taken gets the next
                // free key, so both are kept.
                int order_key = data.order;
                while (items.ContainsKey(order_key)) order_key++;
                // Example: children with order 2, 2 and 3 take keys 2, 3 and 4, but which child
                // gets which key follows the Hashtable's key order, which is unspecified.
                items.Add(order_key, data);
            }
        }
    }
}
