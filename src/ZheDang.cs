/*
 * Reports whether the pointer is over UI: CheckGuiRaycastObjects casts the current mouse position
 * through the GraphicRaycaster on the same object and returns true on any hit.
 * ProductsController's Update skips all touch handling while it returns true. Awake sets the
 * static Instance and caches the raycaster.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
/*处理触点和UI层面问题*/
public class ZheDang : MonoBehaviour
{
    public static ZheDang Instance;
    private EventSystem eventSystem;
    private GraphicRaycaster RaycastInCanvas;
    void Awake()
      
    {
        Instance = this;
        RaycastInCanvas = this.gameObject.GetComponent<GraphicRaycaster>();
    }
    void Update()
    {
        if (CheckGuiRaycastObjects())////基本判断，检查触点是否在ui上空
        {
            return;                              //返回
        }
    }



  //检查UI重合状态
    public bool CheckGuiRaycastObjects()
    {
        //点的意味是此时是否有点击点
        PointerEventData eventData = new PointerEventData(eventSystem);
        //每一帧返回呀初始状态的按下状态和触点
        eventData.pressPosition = Input.mousePosition;
        // Both positions are the current mouse position, so the test checks where the pointer is
        // now, not where a press began.
        eventData.position = Input.mousePosition;
        //每一帧初始化list
        List<RaycastResult> list = new List<RaycastResult>();
        //射线找ui碰撞，如果有，返回list
        RaycastInCanvas.Raycast(eventData, list);
        // Only this object's canvas is tested; UI on other canvases does not count.
        return list.Count > 0;//如果list大于0，则list说明射线找到了碰撞，说明饿了ui上空
    }
}
