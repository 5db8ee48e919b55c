/*
 * Grows two scroll views on demand: when either view's MScrollView reports a scroll end,
 * AddElement adds ten more ProductItem copies under that view's content.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllProductController : MonoBehaviour
{
    public GameObject ProductItem;
    public Dropdown Drd_Type;
    public Dropdown Drd_BrandList;
    public Dropdown Drd_ProductCustomList;
    public Dropdown Drd_FunctionList;
    public ScrollRect ScrollRect_Product;
    public ScrollRect ScrollRect_Record;

    private void Start()
    {
        this.ScrollRect_Product.GetComponent<MScrollView>().OnScrollEnd = AddElement;
        this.ScrollRect_Record.GetComponent<MScrollView>().OnScrollEnd = AddElement;
    }
    bool AddElement(ScrollRect scrollRect)
    {
        // Every scroll end adds ten items, and nothing here caps the total count.
        for (int i = 0; i < 10; i++)
        {
            var go = GameObject.Instantiate(ProductItem);
            go.transform.SetParent(scrollRect.content);
        }
        return false;
    }
}
