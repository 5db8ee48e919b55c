/*
 * Keeps this object turned toward the main camera, re-aiming it with LookAt on every frame in
 * Update.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ARUIController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public Transform target;
    public float speed;
    public float floor_High;
    public void OnPointerDown(PointerEventData eventData){
    }

    public void OnPointerUp(PointerEventData eventData){
    }
    void Update() {

        transform.LookAt(Camera.main.transform);
    }
}
