/*
 * When clicked, hides the parent object and stops the logo and product image coroutines taken from
 * the ProductsInfo component of the current product.
 */
using UnityEngine;
using UnityEngine.EventSystems;




public class ProductIntroduceController : MonoBehaviour, IPointerClickHandler
{


    public void OnPointerClick(PointerEventData eventData)
    {
        transform.parent.gameObject.SetActive(false);

        var logoImageLoad = ProductsController.Instance.CurrentProduct.GetComponent<ProductsInfo>().i_GetLogoImage;
        var productImageLoad = ProductsController.Instance.CurrentProduct.GetComponent<ProductsInfo>().i_GetProductImage;
        StopCoroutine(logoImageLoad);
        StopCoroutine(productImageLoad);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


}
