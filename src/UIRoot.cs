/*
 * Publishes the last-awakened instance through Instance with public top, center, image and loading
 * slots for other code.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRoot : MonoBehaviour
{
    public static UIRoot Instance;
    public Transform Top;
    public Transform Center;
    public Image Image;
    public Transform LoadingImage;
    private void Awake()
    {
        Instance = this;
    }
    void Start()
    {

    }
    void Update()
    {

    }
}
