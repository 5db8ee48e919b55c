using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The place toggle shows whether the product can be placed at the moment.
/// </summary>
public class ButtonPanelTwo : MonoBehaviour {
    public MToggle Toggle_Place;
    public Button Button_Place;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
