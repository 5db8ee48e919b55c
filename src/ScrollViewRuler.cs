using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 高度标尺: the user sets the room height on two scroll views, one in metres and one in
/// centimetres; step two reads ValueM + ValueCM / 100 to work out the scene scale. Each scroll
/// view runs along its own scroll axis from its smallest value (start) to its largest (end).
/// </summary>
public class ScrollViewRuler : MonoBehaviour
{
    public ScrollRect scrollRect_M;     //米
    public ScrollRect scrollRect_CM;    //厘米
    public int MinM = 1;
    public int MaxM = 9;

    public float ValueM = 2;
    public float ValueCM = 0;

    void Start()
    {
        // The rulers start at the values set here.
        if (scrollRect_M != null)
        {
            SetPosition(scrollRect_M, (ValueM - MinM) / (MaxM - MinM));
            scrollRect_M.onValueChanged.AddListener((value) =>
            {
                ValueM = Mathf.Round(Mathf.Lerp(MinM, MaxM, GetPosition(scrollRect_M, value)));
            });
        }
        if (scrollRect_CM != null)
        {
            SetPosition(scrollRect_CM, ValueCM / 99);
            scrollRect_CM.onValueChanged.AddListener((value) =>
            {
                ValueCM = Mathf.Round(Mathf.Lerp(0, 99, GetPosition(scrollRect_CM, value)));
            });
        }
    }

    float GetPosition(ScrollRect scrollRect, Vector2 value)
    {
        // A vertical view starts at the top, where its normalized position is 1.
        return scrollRect.horizontal ? value.x : 1 - value.y;
    }

    void SetPosition(ScrollRect scrollRect, float position)
    {
        if (scrollRect.horizontal)
        {
            scrollRect.horizontalNormalizedPosition = position;
        }
        else
        {
            scrollRect.verticalNormalizedPosition = 1 - position;
        }
    }
}
