/*
 * Attaches a HighlightableObject in Awake and drives its constant highlight. The highlight turns
 * on with _Color on enable when OnAtbegin is set, turns off on disable, and can also be toggled
 * through TurnOn and TurnOff.
 */
using UnityEngine;

public class HighlightingToggle : MonoBehaviour
{
    protected HighlightableObject ho;
    public Color _Color = Color.green;
    public bool OnAtbegin = true;

    void Awake()
    {
        ho = gameObject.AddComponent<HighlightableObject>();
    }
    void OnEnable()
    {
        if (OnAtbegin)
        {
            ho.ConstantOn(_Color);
        }
    }
    void OnDisable()
    {
        ho.ConstantOff();
    }
    public void TurnOn()
    {
        ho.ConstantOn(_Color);
    }
    public void TurnOn(Color color)
    {
        ho.ConstantOn(color);
    }
    public void TurnOff()
    {
        ho.ConstantOff();
    }
}
