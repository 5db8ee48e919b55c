/*
 * Resizes another object's RectTransform to match this Text's size on request; Start must have run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

public class MText : MonoBehaviour {
    public GameObject widthChangeEffectObject;

    private Text text;
    // Use this for initialization
    void Start () {
	    text = GetComponent<Text>();
	}

    public void SetEffectObjectSize()
    {
        widthChangeEffectObject.GetComponent<RectTransform>().sizeDelta = text.GetComponent<RectTransform>().sizeDelta;
    }
}
