/*
 * Holds the buttons and model controllers for a selected product. On Start it lets the screen
 * auto-rotate to either landscape side.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonPanelThree : MonoBehaviour {
    public Button button_Introduction;
    public Button button_Replace;
    public Button button_Copy;
    public Button button_Delete;
    public ModelController image_Move;
    public ModelController image_Rot;
    public ModelController image_ShowHigh;
    void Start() {
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
    }
    void Update() {
    }
}
