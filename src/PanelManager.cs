/*
 * Publishes this scene's product panel through a static Instance set in Start.
 */
using UnityEngine;

public class PanelManager : MonoBehaviour {
    public static PanelManager Instance;
    public ProductPanel productPanel;
    // Use this for initialization
    void Start ()
	{
	    Instance = this;
	}
}
