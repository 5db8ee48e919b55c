// Stand-in for the Highlighting System (Unity asset, global namespace): the members the app calls.
// Nothing is drawn; a HighlightableObject keeps its highlighting state as data (constant and
// flashing highlight with their colours, and the renderers it covers).
using UnityEngine;

/// <summary>Makes an object and its children highlightable.</summary>
public class HighlightableObject : MonoBehaviour
{
    /// <summary>Stand-in state: a constant highlight is on, and its colour.</summary>
    public bool IsConstant { get; private set; }
    public Color ConstantColor { get; private set; }

    /// <summary>Stand-in state: a flashing highlight is on, between two colours at a frequency (Hz).</summary>
    public bool IsFlashing { get; private set; }
    public Color FlashingColorMin { get; private set; }
    public Color FlashingColorMax { get; private set; }
    public float FlashingFrequency { get; private set; }

    /// <summary>Stand-in state: the renderers the highlight covers, collected again by ReinitMaterials.</summary>
    public Renderer[] Renderers { get; private set; }

    void Awake()
    {
        ReinitMaterials();
    }

    public void ConstantOn(Color color)
    {
        ConstantColor = color;
        IsConstant = true;
    }

    public void ConstantOff()
    {
        IsConstant = false;
    }

    public void FlashingOn(Color color1, Color color2, float freq)
    {
        FlashingColorMin = color1;
        FlashingColorMax = color2;
        FlashingFrequency = freq;
        IsFlashing = true;
    }

    public void FlashingOff()
    {
        IsFlashing = false;
    }

    /// <summary>Collects the renderers again, after renderers or materials under the object changed.</summary>
    public void ReinitMaterials()
    {
        Renderers = GetComponentsInChildren<Renderer>(true);
    }
}

/// <summary>The demo scripts' base class: gives its object a HighlightableObject, reached through ho.</summary>
public class HighlightingController : MonoBehaviour
{
    protected HighlightableObject ho;

    void Awake()
    {
        ho = GetComponent<HighlightableObject>();
        if (ho == null)
        {
            ho = gameObject.AddComponent<HighlightableObject>();
        }
    }
}
