/*
 * Clears the selected product when the UI receives a short press, shorter than half a second, over
 * a point where a 50-unit ray hits nothing on objectLayer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CancelCurrentProduct : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	float ClickTime = 0;
	public ProductsController productsController;
	public LayerMask objectLayer;

	public void OnPointerDown(PointerEventData eventData)
	{

		ClickTime = 0;

	}

	public void OnPointerUp(PointerEventData eventData)
	{
		Ray ray = Camera.main.ScreenPointToRay(eventData.position);
		if (ClickTime < 0.5f && !Physics.Raycast(ray, 50, objectLayer))
		{
			productsController.CurrentProduct = null;
		}
	}

	private void Update()
	{
		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				// On the frame a single touch begins, ClickTime jumps to 1, above the 0.5 limit,
				// until OnPointerDown resets it.
				ClickTime = 1;
			}
		}
		ClickTime += Time.deltaTime;

	}
}
