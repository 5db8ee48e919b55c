using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 列表项数据的基类. Every kind of list item has one shared registry of its entries.
/// </summary>
public class BaseItemInfo
{
    public ProductItemType productItemType;

    private static Dictionary<ProductItemType, IList> entities = new Dictionary<ProductItemType, IList>();

    /// <summary>
    /// The shared registry of one item type, made on first use: a List&lt;ProductItemInfo&gt; for
    /// ProductItem.
    /// </summary>
    public static IList GetEntitiesByType(ProductItemType productItemType)
    {
        IList list;
        if (!entities.TryGetValue(productItemType, out list))
        {
            list = productItemType == ProductItemType.ProductItem ? (IList)new List<ProductItemInfo>() : new List<BaseItemInfo>();
            entities.Add(productItemType, list);
        }
        return list;
    }
}

/// <summary>
/// 商品列表的一项: one entry of ProductPanelData's product list. Its type names the tile prefab.
/// </summary>
public class ProductItemInfo : BaseItemInfo
{
    public Hashtable data;

    public ProductItemInfo(Hashtable ht)
    {
        data = ht;
        productItemType = ProductItemType.ProductItem;
    }
}
