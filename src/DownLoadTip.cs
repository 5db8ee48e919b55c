using UnityEngine;
using UnityEngine.UI;
public class DownLoadTip : MonoBehaviour
{
    public Image TipImage;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void SetValue(float value)
    {
        // Image clamps fillAmount to 0–1. Pass a fraction, e.g. 0.25 for a quarter.
        TipImage.fillAmount = value;
    }
}
