/*
 * Holds the add-product and two save buttons that ARButtonPanel wires.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonPanelFour : MonoBehaviour {
    public Button Button_AddProduct;
    public Button Button_Save;
    public Button Button_Save_Select;

    void Start () {
		
	}
	void Update () {
		
	}
}
