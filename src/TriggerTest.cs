/*
 * Keeps the object over a surface. While the left mouse button is held, horizontal mouse movement
 * turns it about Y. Each frame a ray from the camera through its own screen position is tested
 * against layer: a hit records the point, and a miss snaps the object back to the last recorded
 * point.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class TriggerTest : MonoBehaviour {

    public LayerMask layer;
    public float speed=0.5f;
    // Use this for initialization
    void Start () {
		
	}
	
    List<Vector3> pos = new List<Vector3>();
	// Update is called once per frame
	void Update () {

        if (Input.GetMouseButton(0))
        {
            transform.Rotate(0, Input.GetAxis("Mouse X"), 0);
        }
		Ray r = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(transform.position));
        RaycastHit hit;
        if (Physics.Raycast(r,out hit,100f,layer))
        {
            lastHitPoint = hit.point;
        }
        else
        {
            transform.position = lastHitPoint;
        }
	}

    void OnTriggerEnter(Collider other)
    {
        
    }





}
