/*
 * Raycasts from a single touch into the layers in layerMask. It reports the Transform it hits
 * through a static ModelTouchEvent that any listener can use.
 */
using UnityEngine;

public class ModelTouch : MonoBehaviour
{
    /// <summary>
    /// Static, so every ModelTouch in the scene invokes the same event. It stays null until some
    /// other code assigns it.
    /// </summary>
    public static ModelTouchEvent ModelTouchEvent;
    // Start is called before the first frame update
    public LayerMask layerMask;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0)
        {
            // Only a one-finger touch counts; two or more fingers raise nothing.
            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                // Stationary is included, so a finger held still on a model raises the event every
                // frame.
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary)
                {
                    RaycastHit hit;
                    Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                    {
                        if (ModelTouchEvent != null)
                        {
                            ModelTouchEvent.Invoke(hit.transform);
                        }
                    }
                }
            }
        }
    }
}
public class ModelTouchEvent : MonoEvent<Transform>
{
}
