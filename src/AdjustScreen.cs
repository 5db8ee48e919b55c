using UnityEngine;
using UnityEngine.UI;

public class AdjustScreen : MonoBehaviour {
    public Image s;
    // Use this for initialization
    void Start() {
        s.sprite= SceneDataController.Instance.background;
        ConfigScreen(SceneDataController.Instance.background);
    }

    // Update is called once per frame
    void Update() {

    }
    public void ConfigScreen(Sprite s)
    {
        // The photo's aspect, width divided by height. The camera viewport is letterboxed to
        // the photo's aspect: a 2.0 photo on a 1.5 screen gets a height of 0.75 with y at 0.125.
        float imageAspect = (float)s.texture.width / s.texture.height;//图片原始高宽比
        float screenAspect = (float)Screen.width / Screen.height;      //当前屏幕高宽比
        if (imageAspect >= screenAspect)
        {
            Camera.main.rect = new Rect(0, (1f - (screenAspect / imageAspect)) / 2, 1, (screenAspect / imageAspect));
        }
        if (imageAspect < screenAspect)//图片铺满
        {
            Camera.main.rect = new Rect((1f - (imageAspect / screenAspect)) / 2, 0.0f, (imageAspect / screenAspect), 1);
        }
    }
}
