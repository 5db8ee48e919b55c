/*
 * Turns a quick tap on empty space into deselection. A first touch that begins where a 100-unit
 * ray misses objectLayer is remembered with its position and a timer. When every touch has lifted,
 * the selection is cleared if under 0.2 s have passed and the remembered point still misses
 * objects.
 */
using UnityEngine;

public partial class ClickToCancel : MonoBehaviour
{
    bool pointerDown;
    float tapTime;
    public LayerMask objectLayer;
    private void Awake()
    {
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame

    //设计一次点击取消模型选中
    void Update()
    {
        // Frames where ZheDang reports a GUI hit are skipped entirely, so neither timing nor
        // release is processed.
        if (ZheDang.Instance.CheckGuiRaycastObjects())
            return;
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                Ray raypoint = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                
                if (!Physics.Raycast(raypoint, 100, objectLayer))
                {
                    pointerDown = true;
                    pointer = Input.GetTouch(0).position;
                    tapTime = 0;
                }

            }
        }
        if (pointerDown)
        {
            tapTime += Time.deltaTime;
            if (Input.touchCount == 0)
            {
                pointerDown = false;
                // Re-tests the remembered start point, not where the finger lifted, in case an
                // object moved under it.
                Ray raypoint = Camera.main.ScreenPointToRay(new Vector3(pointer.x, pointer.y, 10));
                if (tapTime < 0.2f && !Physics.Raycast(raypoint, 100, objectLayer))
                {
                    ProductsController.Instance.CurrentProduct = null;
                    
                }
            }

        }

    }
}
