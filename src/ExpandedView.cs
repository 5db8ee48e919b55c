/*
 * Slides rect between y 0 when expanded and y 1456 when collapsed, following this object's Toggle,
 * and swaps the two icons to match. Update eases the rect 20% of the remaining way each frame and
 * snaps it once it is close.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpandedView : MonoBehaviour {
    public RectTransform rect;
    public Image image_kai;
    public Image image_guan;
    private bool expanded=true;
    void Start () {
        GetComponent<Toggle>().onValueChanged.AddListener(OnToggleChanged);
    }

    private void OnToggleChanged(bool isOn)
    {
        // isOn shows image_guan and hides image_kai, and off does the reverse.
        expanded = isOn;
        image_guan.enabled = isOn;
        image_kai.enabled = !isOn;
    }

    void Update () {
        if (expanded == true)
        {
            if (rect.localPosition.y != 0)
            {
                // From 1456 the first frame reaches 1164.8, and later frames shrink the gap by a
                // fifth each time until it falls under 0.1 and snaps to 0.
                rect.localPosition = Vector3.Lerp(rect.localPosition, new Vector3(0, 0, 0), 0.2f);
                if (rect.localPosition.y < 0.1)
                {
                    rect.localPosition = new Vector3(0, 0, 0);
                }

            }
        }
        if (expanded == false)
        {
            if (rect.localPosition.y != 1456)
            {

                rect.localPosition = Vector3.Lerp(rect.localPosition, new Vector3(0, 1456, 0), 0.2f);
                // Within 6 units of the top it snaps to 1456, so the != test stops the easing.
                if (rect.localPosition.y > 1450)
                {
                    rect.localPosition = new Vector3(0, 1456, 0);
                }

            }
        }

    }
}
