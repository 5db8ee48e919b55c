/*
 * A keyboard toggle for flashing: pressing L calls ho.FlashingOn with the start colour, end colour
 * and frequency set here, and pressing K calls ho.FlashingOff.
 */
using UnityEngine;

public class ProductsFlashingController :HighlightingController {
    public Color flashingStartColor = Color.blue;
    public Color flashingEndColor = Color.cyan;
    public float flashingFrequency = 2f;

	
	void Start () {
		
	}
	
	
	void Update () {

        if (Input.GetKeyDown(KeyCode.L))
        {
            FlashOn();
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            FlashOff();
        }
    }

    void FlashOn()
    {
        ho.FlashingOn(flashingStartColor, flashingEndColor, flashingFrequency);
    }

    void FlashOff()
    {
        ho.FlashingOff();
    }
}
