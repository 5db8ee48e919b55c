/// <summary>
/// 物品高亮: the selected product is highlighted, the others are not. It is a HighlightingToggle
/// (which adds the HighlightableObject in Awake) under the names the product scripts call; a
/// product starts unhighlighted until it is selected.
/// </summary>
public class ProductHighlightingController : HighlightingToggle
{
    public ProductHighlightingController()
    {
        OnAtbegin = false;
    }

    public void HighlightingOn()
    {
        TurnOn();
    }

    public void HighlightingOff()
    {
        TurnOff();
    }

    /// <summary>
    /// 重新收集材质: called after a mesh has been added under the product.
    /// </summary>
    public void ResetHighlighting()
    {
        ho.ReinitMaterials();
    }
}
