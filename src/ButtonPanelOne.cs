/*
 * Holds the add-product and picture buttons that ARButtonPanel wires.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonPanelOne : MonoBehaviour {
    public Button Button_AddProduct;
    public Button Button_TakePicture;
    void Start () {
	}

	void Update () {
	}
}
