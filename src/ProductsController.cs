/*
 * Lets the user pick, drag, lift, rotate, copy, replace, delete and inspect placed products by
 * touch. A touch that begins on an object in objectLayer makes it current through CurrentProduct.
 * That setter swaps the Rigidbody kinematic state and the highlighting between the old and new
 * selection, then notifies the three ModelController images through callback_currentProduct. One
 * finger drags the current product: type 0 moves along the ground relative to the camera, and type
 * 1 moves on the wall and is turned to face into it. Two fingers go through RotOrMove, which sorts
 * the gesture once per contact using touchesRecorded, gestureChosen, gestureType and v1; Update
 * resets these whenever fewer than two fingers are down. Copies are placed by raycasting from
 * fixed screen points onto the ground, wall or ceiling layers.
 */
using System.Collections;
using System.Collections.Generic;
using Obnenix.Utils;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;


public partial class ProductsController : MonoBehaviour
{


    /// <summary>
    /// Copied from the selected product's ProductsInfo; 0 drags on the ground, 1 drags on the wall,
    /// and any other value is not dragged by one finger. ObjectRot also uses it to choose the
    /// rotation axis. Clearing the selection leaves the last value in place.
    /// </summary>
    public int type;
    private Transform currentProduct;

    /// <summary>
    /// 当前选物触发的方法
    /// </summary>
    public static event System.Action<Transform> callback_currentProduct;
    /// <summary>
    /// Setting null clears the selection; setting a product makes it physics-driven and
    /// highlighted, and the previous one goes back to kinematic without highlight. Assigning the
    /// current value again re-runs every step.
    /// </summary>
    public Transform CurrentProduct
    {
        get
        {
            return currentProduct;
        }
        set
        {
            if (currentProduct != null)
            {
                currentProduct.GetComponent<Rigidbody>().isKinematic = true;
                currentProduct.GetComponent<ProductHighlightingController>().HighlightingOff();
            }
            currentProduct = value;
            if (currentProduct != null)
            {
                currentProduct.GetComponent<Rigidbody>().isKinematic = false;
                currentProduct.GetComponent<ProductHighlightingController>().HighlightingOn();
            }
            // Listeners run before type is updated below, so during the callback type still holds
            // the previous product's value.
            callback_currentProduct(currentProduct);
            if (currentProduct != null)
            {
                type = currentProduct.GetComponent<ProductsInfo>().productItemData.productsType;
            }
        }
    }
   
    /// <summary>
    /// Every product created or copied here is added to this list; Button_Delete and
    /// ClearAllProducts remove entries from it and destroy their objects.
    /// </summary>
    public List<Transform> products;
    public Button button_Cancel;

    public Button button_Introduction;
    public Button button_Replace;
    public Button button_Copy;
    public Button button_Delete;

    public ModelController image_Move;
    public ModelController image_Rot;
    public ModelController image_ShowHigh;

    /// <summary>
    /// 产品说明面板
    /// </summary>
    public GameObject panal_ProductIntroduce;
    public GameObject panel_Menu;
    public GameObject panal_ProductsController;
    public Sprite defult_Sprite;
    //物件与墙面的layer
    public LayerMask objectLayer;
    public LayerMask wallLayer;
    //判定是否对物件进行操作
    public bool execute = true;



    /// <summary>
    /// Assigned in Awake, so the last ProductsController to wake is the one other code reaches.
    /// </summary>
    public static ProductsController Instance { get; protected set; }
    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        button_Cancel.onClick.AddListener(Button_Cancel);
        button_Introduction.onClick.AddListener(Button_Introduction);
        button_Replace.onClick.AddListener(Button_Replace);
        button_Copy.onClick.AddListener(Button_Copy);
        button_Delete.onClick.AddListener(Button_Delete);
        // Handlers go on a static event, so they outlive this component unless OnDestroy removes
        // them.
        callback_currentProduct += image_Move.ProductsController_callback_currentProduct;
        callback_currentProduct += image_Rot.ProductsController_callback_currentProduct;
        callback_currentProduct += image_ShowHigh.ProductsController_callback_currentProduct;//把model controller里面的方法注册到选物回调中
    }
    public Vector3 v_Up;
    /// <summary>
    /// Only rotates the product when the wall direction actually changes. It is only assigned
    /// inside Update's CurrentProduct != null branch.
    /// </summary>
    private Vector3 V_Up
    {
        get
        {
            return v_Up;
        }
        set
        {
            if (v_Up != value)
            {
                v_Up = value;
                CurrentProduct.forward = value;
            }
        }
    }/// <summary>
     /// 在销毁的时候移除方法
     /// </summary>
    private void OnDestroy()
    {
        // Without removing these, the static event would keep calling the ModelControllers after
        // this controller is destroyed.
        callback_currentProduct -= image_Move.ProductsController_callback_currentProduct;
        callback_currentProduct -= image_Rot.ProductsController_callback_currentProduct;
        callback_currentProduct -= image_ShowHigh.ProductsController_callback_currentProduct;

    }
    private void Update()
    {


        //鼠标UI检测

        if (execute && ZheDang.Instance.CheckGuiRaycastObjects() == false)
        {
            // One finger selects on Began and then drags. Tapping empty space does not deselect;
            // only Button_Cancel, Button_Delete and ClearAllProducts clear the selection.
            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
                {
                    Ray r = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                    Vector3 viewportPoint = Camera.main.ScreenToViewportPoint(Input.GetTouch(0).position);
                    float x = viewportPoint.x;
                    float y = viewportPoint.y;
                    //touch.phase是否触摸的为began移动为moved，
                    //r初始化相机到touch点的射线。
                    //viewportPoint触点转化为viewport的向量，方便计算。分别转为xy坐标。


                    RaycastHit hit;
                    // Selection needs a Began touch, an object hit within 50 units, and a viewport
                    // position strictly inside 0..1 on both axes.
                    if (touch.phase == TouchPhase.Began && Physics.Raycast(r, out hit, 50f, objectLayer) && x > 0 && x < 1 && y > 0 && y < 1)
                    {
                        CurrentProduct = hit.transform;//向currentproduct传递射线点击的物体
                    }


                    if (CurrentProduct != null)
                    {

                        if (type == 1)//根据product_item中提取出来的type判断此物品是否摆放在墙上。
                        {
                            // The ray goes from the camera through the product's own screen
                            // position to the nearest wall within 100 units. The wall normal is
                            // negated so the product's forward points into the wall; for example,
                            // normal (1,0,0) gives forward (-1,0,0).
                            Ray rr = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(CurrentProduct.position));
                            RaycastHit hit2;
                            if (Physics.Raycast(rr, out hit2, 100f, wallLayer))
                            {
                                V_Up = hit2.normal * -1f;
                            }
                        }
                        // The camera's forward flattened to the horizontal: looking down at 45°
                        // along +z, (0,-0.71,0.71) becomes (0,0,1), and groundRight = up × that =
                        // (1,0,0). A camera looking straight down yields a zero vector, so the
                        // vertical swipe then moves nothing.
                        Vector3 groundForward = Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up).normalized;
                        Vector3 groundRight = Vector3.Cross(Vector3.up, groundForward).normalized;

                        Vector3 v_up = Vector3.up;
                        // For a wall product facing (-1,0,0), forward × up = (0,0,-1); the -1
                        // applied in case 1 turns it into (0,0,1), so a horizontal swipe slides
                        // along the wall.
                        Vector3 v_front = Vector3.Cross(CurrentProduct.forward, v_up).normalized;

                        switch (type)
                        {

                            case 0:
                                // Swipe pixels scaled by frame time and 0.2: a 10-pixel move in a
                                // 1/60 s frame shifts the product about 0.033 units.
                                CurrentProduct.Translate((Input.GetTouch(0).deltaPosition.x * groundRight + Input.GetTouch(0).deltaPosition.y * groundForward) * Time.deltaTime * 0.2f, Space.World);
                                break;
                            case 1:
                                CurrentProduct.Translate((Input.GetTouch(0).deltaPosition.x * v_front * -1 + Input.GetTouch(0).deltaPosition.y * v_up) * Time.deltaTime * 0.2f, Space.World);   //(posit_x * 前方向的Vector3 * -1 + posit_y * 上方向的Vector3)
                                break;
                            case 2:
                                break;
                            default:
                                break;
                        }
                    }
                }

            }//判定手指数量，一个手指触发物体


            // The else branch also runs on every one-finger or selection-less frame, so a fresh
            // two-finger contact always starts by recording its positions again.
            if (Input.touchCount >= 2 && CurrentProduct != null)//判断手指触点大于等于2，并且物体被选中
            {
                RotOrMove();
            }

            else
            {
                touchesRecorded = false;
                gestureChosen = false;
                gestureType = 0;
            }
        }
    }

    private void Button_Delete()
    {
        if (CurrentProduct != null)
        {
            // Removed from the list first so the list never holds the destroyed product; Destroy
            // is deferred to the end of the frame, so the setter below can still reach its
            // components.
            products.Remove(CurrentProduct);
            Destroy(CurrentProduct.gameObject);
            CurrentProduct = null;
        }
    }

    /// <summary>
    /// 复制当前产品
    /// </summary>
    public void Button_Copy()
    {

        // Requires a selection. Instantiate copies the source's transform, so the copy starts at
        // the original's position until it is placed.
        GameObject go = Instantiate(CurrentProduct.gameObject);
        // This local shadows the type field and is read from the copy, which equals the source's
        // type.
        int type = go.GetComponent<ProductsInfo>().productItemData.productsType;
        go.GetComponent<ProductsInfo>().productItemData.uid = Obnenix.Utils.ObnenixUtils.ConvertDateTimeInt(System.DateTime.Now);
        switch (type)
        {
            case 0:
                // Integer division; on 1920×1080 the ground scan starts at (960,108) and moves
                // upward, the wall scan starts mid-screen, and the ceiling copy is placed at once
                // from 5/6 height with no scan.
                Vector3 screenpointer = new Vector3(Screen.width / 2, Screen.height / 10, 0);
                this.StartCoroutine(MoveAndCreatProduct(go.transform, screenpointer, layerMask_Ground));
                break;
            case 1:
                screenpointer = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                this.StartCoroutine(MoveAndCreatProduct(go.transform, screenpointer, layerMask_Wall));
                break;
            case 2:
                screenpointer = new Vector3(Screen.width / 2, Screen.height * 5 / 6, 0);
                this.CreateProduct(go.transform, screenpointer, layerMask_Ceiling);
                break;

            default:
                break;
        }
        // Runs before the coroutine finishes, so the copy is selected, and the original made
        // kinematic, while placement is still in progress.
        CurrentProduct = go.transform;
        products.Add(go.transform);
    }

    public void Button_CopyAR()
    {
        GameObject go = Instantiate(CurrentProduct.gameObject);
        go.GetComponent<ProductsInfo>().productItemData.uid = Obnenix.Utils.ObnenixUtils.ConvertDateTimeInt(System.DateTime.Now);
        // The launch position is computed from the original before CurrentProduct is switched to
        // the copy: a random point on a 0.5-unit circle around it, at the same height.
        Vector2 circlepoint = GetCirclePoint(0.5f);
        Vector3 launchPosition = CurrentProduct.transform.position + new Vector3(circlepoint.x, 0, circlepoint.y);
        CurrentProduct = go.transform;
        CurrentProduct.transform.position = launchPosition;
        products.Add(go.transform);
    }



    #region 新建产品方法
    /// <summary>
    /// 计算一个随机点
    /// </summary>
    /// <param name="m_Radius"></param>
    /// <returns></returns>
    public Vector2 GetCirclePoint(float m_Radius)
    {
        // The upper bound is 2π as a float. An angle of π/2 yields (0, 0.5) for a radius of 0.5.
        float randomradian = (float)GetRandomValue(0, 6.28318548202515);  //生成一个随机数，  计算2pi得到的值，2*圆周率 是一个圆的弧度
        float x = m_Radius * Mathf.Cos(randomradian);   //半径*cos求得
        float y = m_Radius * Mathf.Sin(randomradian);   //半径*sin求得
        Vector2 circlepoint = new Vector2(x, y);    // 圆周点
        return circlepoint;  //返回圆周点
    }
    /// <summary>
    ///  生成一个随机数
    /// </summary>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public double GetRandomValue(double min, double max)
    {
        // NextDouble lies in [0,1), so the result lies in [min,max). Because random is seeded with
        // 1000, the sequence is the same on every run.
        double randomvalue = random.NextDouble() * (max - min) + min; //计算随机值
        return randomvalue;     //返回随机值
    }

    /// <summary>
    /// 利用协程方法生成新产品
    /// </summary>
    /// <param name="screenpointer">屏幕点</param>
    /// <param name="layer">层级</param>
    /// <returns></returns>
    IEnumerator MoveAndCreatProduct(Transform trans, Vector3 screenpointer, LayerMask layer)
    {
        // Casts at most one ray per frame, raising the screen point until the layer is hit or the
        // point would pass the top of the screen.
        Ray r = Camera.main.ScreenPointToRay(screenpointer);    //把屏幕点打到世界坐标中
        float i = 0; //设置浮点型变量i，设置默认值为0.
        RaycastHit hit; //打射线，
        while (!Physics.Raycast(r, out hit, 100f, layer) && screenpointer.y + i < Screen.height) //判定  如果射线没有打到那个层级的物件，而且判断当前屏幕点依然没有到达屏幕的最上方
        {
            // The step grows each pass because i grows: from y=108 the points are 108, 158, 258,
            // 408 and so on (+0, +50, +100, +150).
            screenpointer = new Vector3(screenpointer.x, screenpointer.y + i, 0);   
            r = Camera.main.ScreenPointToRay(screenpointer);   //在没到屏幕最上方之前，用新的屏幕点重新生成射线
            i += 50;   //  在此基础上+50  实现屏幕点点向上实现，
            yield return null;    //重复步骤，生成新的中间点，        继续侦测层级，
        }
        // Casts again at the final point, so if the scan ran out without a hit, CreateProduct
        // shows the warning.
        CreateProduct(trans, screenpointer, layer);
    }


    /// <summary>
    /// 创建产品方法
    /// </summary>
    /// <param name="trans">transform</param>
    /// <param name="screenpointer">屏幕点</param>
    /// <param name="layer">层级</param>
    private void CreateProduct(Transform trans, Vector3 screenpointer, LayerMask layer)
    {
        Ray r = Camera.main.ScreenPointToRay(screenpointer);//首先进行射线测算，from屏幕点打到 世界坐标系
        RaycastHit hit;
        if (Physics.Raycast(r, out hit, 100f, layer)) //Physics.Raycast则是让射线打到layer种，类似AR object的碰撞
        {
            // Only the ground case changes orientation; wall and ceiling copies keep the rotation
            // copied from the source.
            trans.position = hit.point;     //产品的坐标位置，同步然后点坐标
            if (layer == layerMask_Ground)  //判定layer位置，如果位置符合，则产品朝向镜头方向。
                                            //要让沿y轴没有旋转【好看点】对产品头像作修饰
            {
                // Facing direction is camera-to-product with y dropped, so the product turns away
                // from the camera about the vertical axis only.
                Vector3 v = trans.position - Camera.main.transform.position;
                trans.forward = new Vector3(v.x, 0, v.z);
            }

        }
        else
        {
            Debug.Log("未检测到");
            //若未检测到则警告
            CurrentProduct = CurrentProduct;
            panel_Menu.GetComponent<MenuButtonsController>().NoFloorWarning();
        }
    }
    #endregion

    /// <summary>
    /// 替换当前产品
    /// </summary>
    public void Button_Replace()
    {
        //界面关闭与执行替换
        ProductPanelData.Instance.AddSelectItem(1, "Btn_FunctionList", "all");
        // Requires a selection; its third_classify becomes the category to replace within.
        ProductPanelData.Instance.ReplaceCategory = CurrentProduct.GetComponent<ProductsInfo>().productItemData.third_classify;

        // Touch handling stays off once execute is false; nothing in this class sets it back to
        // true.
        execute = false;
        StartCoroutine(IEProductPanelShow());
        panal_ProductsController.SetActive(false);
    }

    IEnumerator IEProductPanelShow()
    {
        // As in the room view's menu, the panel opens once the catalogue's data is in.
        while (!ProductPanelData.Instance.isInitFinish)
            yield return null;
        // Waits for the catalogue to finish initialising, then reuses the existing panel or
        // creates one.
        if (PanelManager.Instance.productPanel != null)
        {
            PanelManager.Instance.productPanel.gameObject.SetActive(true);
        }
        else
        {
            // A new panel is created under UIRoot's centre, put on top via SetAsLastSibling, and
            // stretched to its parent's edges by zero offsets.
            PanelManager.Instance.productPanel = ProductPanel.Show(UIRoot.Instance.Center, productItemType);
            PanelManager.Instance.productPanel.transform.localScale = Vector3.one;
            PanelManager.Instance.productPanel.transform.SetAsLastSibling();
            PanelManager.Instance.productPanel.GetComponent<RectTransform>().offsetMax = Vector3.zero;
            PanelManager.Instance.productPanel.GetComponent<RectTransform>().offsetMin = Vector3.zero;
        }
    }




    /// <summary>
    /// 打开介绍界面
    /// </summary>
    private void Button_Introduction()
    {
        // Needs a selection. The panel's second child holds the product image at 0, the name text
        // at 1 and the logo at 2. These are handed to ProductsInfo so its downloads write straight
        // into the panel.
        panal_ProductIntroduce.SetActive(true);
        //加载产品介绍
        CurrentProduct.GetComponent<ProductsInfo>().image_Product = panal_ProductIntroduce.transform.GetChild(1).GetChild(0).GetComponent<Image>();
        CurrentProduct.GetComponent<ProductsInfo>().image_Logo = panal_ProductIntroduce.transform.GetChild(1).GetChild(2).GetComponent<Image>();
        CurrentProduct.GetComponent<ProductsInfo>().name = panal_ProductIntroduce.transform.GetChild(1).GetChild(1).GetComponent<Text>();
        // Placeholders are shown first; GetInfo either replaces them from its cache at once or
        // after the request returns.
        panal_ProductIntroduce.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = defult_Sprite;
        panal_ProductIntroduce.transform.GetChild(1).GetChild(2).GetComponent<Image>().sprite = defult_Sprite;
        panal_ProductIntroduce.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = "加载中";
        CurrentProduct.GetComponent<ProductsInfo>().GetInfo();
    }

    /// <summary>
    /// 退出页面
    /// </summary>
    private void Button_Cancel()
    {
        //取消当前被选中状态
        CurrentProduct = null;
        panal_ProductIntroduce.SetActive(false);
    }





    /// <summary>
    /// 清除modelobject中的所有物体
    /// </summary>
    public void ClearAllProducts()
    {
        // The selection is cleared first so the setter can still reach the current product's
        // components before the products are destroyed.
        CurrentProduct = null;
        for (int i = 0; i < products.Count; i++)
        {
            Destroy(products[i].gameObject);
        }
        products.Clear();
    }







    //_______________________________OPERATITION
    //手持旋转和移动,地面上的
    /// <summary>
    /// 陆地上的物体操作部分，分辨旋转，改变位置
    /// </summary>
    void RotOrMove()
    {
        //使用v1变量储存第一帧两个触点坐标差的值//
        if (touchesRecorded == false)  //touchesRecorded的类型是bool。判断touchesRecorded是否是true或者false
        {
            // The first two-finger frame only records the finger positions and the
            // finger-to-finger vector, and returns, so classification starts on the next frame.
            v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
            touch0Start = Input.GetTouch(0).position;
            touch1Start = Input.GetTouch(1).position;
            touchesRecorded = true;
            return;
        }
        //首先是一次判断方法：判断触电围更改   gestureChosen含义是是否被确定任务
        if (gestureChosen == false)
        {
            //两指都移动
            if (Input.GetTouch(0).position - touch0Start != Vector2.zero && Input.GetTouch(1).position - touch1Start != Vector2.zero)
            {
                //判断是否同时向相同方向移动
                if (Vector3.Angle((Input.GetTouch(0).position - touch0Start), (Input.GetTouch(1).position - touch1Start)) < 90)
                {
                    //执行移动函数。
                    gestureType = 1;
                    // Both fingers moved in roughly the same direction, for example (0,40) and
                    // (5,38), about 7° apart: a vertical lift.
                    gestureChosen = true;
                    return;
                }
                else if (Vector3.Angle((Input.GetTouch(0).position - touch0Start), (Input.GetTouch(1).position - touch1Start)) >= 90)
                {
                    //执行旋转函数
                    v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
                    // The fingers moved more than 90° apart, such as (-30,0) and (30,0) in a
                    // pinch: rotation, with v1 reset so rotation starts from now.
                    gestureType = 2;
                    gestureChosen = true;
                    return;
                }
            }

            //判断任意手指是否移动
            if (Input.GetTouch(0).position - touch0Start == Vector2.zero && Input.GetTouch(1).position - touch1Start != Vector2.zero)
            {
                //判断两触点坐标差方向和上一帧进行对比
                if (Vector2.Angle(v1, Input.GetTouch(1).position - Input.GetTouch(0).position) > 5)
                {
                    //执行旋转
                    v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
                    // One finger held still while the other turned the finger-to-finger vector
                    // more than 5°. If neither test passes, the gesture stays undecided and is
                    // tried again next frame.
                    gestureType = 2;
                    gestureChosen = true;
                    return;
                }
            }
            if (Input.GetTouch(0).position - touch0Start != Vector2.zero && Input.GetTouch(1).position - touch1Start == Vector2.zero)
            {
                //判断两触点坐标差方向和上一帧进行对比
                if (Vector2.Angle(v1, Input.GetTouch(1).position - Input.GetTouch(0).position) > 5)
                {
                    v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
                    gestureType = 2;
                    gestureChosen = true;
                    return;
                }
            }
        }

        //判断部分，执行方法


        if (gestureType == 1)
        {
            ObjectMove();
        }

        if (gestureType == 2)
        {
            ObjectRot();
        }



    }

    /// <summary>
    /// 控制物体位置
    /// </summary>
    void ObjectMove()
    {
        //判断位置
        if (CurrentProduct.position.y <= SceneDataController.Instance.pointers[0].y && Input.GetAxis("Mouse Y") < 0 || Mathf.Abs((Input.GetTouch(1).position - Input.GetTouch(0).position).magnitude - v1.magnitude) > 100)
        {
            // No lift on this frame if the product is at or below pointers[0].y while the Mouse Y
            // axis is negative, or if the finger spread differs from v1 by more than 100 pixels.
            return;
        }
        // The top limit is 2.5 units above pointers[0].y. Otherwise the lift is touch 0's vertical
        // delta × frame time × 0.3.
        if (CurrentProduct.position.y >= SceneDataController.Instance.pointers[0].y + 2.5f && Input.GetAxis("Mouse Y") > 0)
        {
            return;
        }
        //执行位置
        CurrentProduct.position += new Vector3(0, Input.GetTouch(0).deltaPosition.y * Time.deltaTime * 0.3f);

    }



    /// <summary>
    /// 判断是物体缩放还是旋转
    /// </summary>
    void RotOrScale()
    {
        // Unlike RotOrMove, it classifies on the same frame it records the positions. A change in
        // spread above 100 pixels means scale; a turn above 5° means rotate.
        if (touchesRecorded == false)
        {
            v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
            //判断方法
            touchesRecorded = true;
        }
        if (gestureChosen == false)
        {
            if (Mathf.Abs((Input.GetTouch(1).position - Input.GetTouch(0).position).magnitude - v1.magnitude) > 100)
            {
                v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
                gestureType = 1;
                // Saves the scale at the moment scaling is chosen, since ObjectScl adds to it; v1
                // is reset just above so the spread change starts at zero.
                scl = CurrentProduct.localScale;
                gestureChosen = true;
            }
            else if (Vector2.Angle(v1, Input.GetTouch(1).position - Input.GetTouch(0).position) > 5)
            {
                v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
                gestureType = 2;
                gestureChosen = true;
            }
        }
        //分类方法
        if (gestureType == 1)
        {
            ObjectScl();
        }
        if (gestureType == 2)
        {
            ObjectRot();
        }
    }

    /// <summary>
    /// 缩放物品
    /// </summary>
    void ObjectScl()
    {
        // Spread change in pixels × 0.01, added to the saved x scale and clamped to 1..5, then
        // applied uniformly. From scale 1, a spread 250 pixels wider gives 3.5.
        float s = (Input.GetTouch(1).position - Input.GetTouch(0).position).magnitude - v1.magnitude;
        {
            s *= 0.01f;
            s = Mathf.Clamp(s + scl.x, 1, 5f);
            CurrentProduct.localScale = new Vector3(s, s, s);
        }
    }

    /// <summary>
    /// 旋转物品
    /// </summary>
    void ObjectRot()
    {
        v2 = Input.GetTouch(1).position - Input.GetTouch(0).position;
        float angle = Vector2.Angle(v1, v2);
        // Vector2.Angle is unsigned, so the z of the cross product supplies the direction. A
        // counter-clockwise turn on screen gives positive z and becomes a negative angle:
        // v1=(100,0), v2=(100,10) gives about -5.7°.
        if (Vector3.Cross(new Vector3(v1.x, v1.y, 0), new Vector3(v2.x, v2.y, 0)).z > 0)
        {
            angle = -1 * angle;
        }

        if (type == 0)
        {
            // The angle is doubled and applied on the right of the rotation, so it turns about the
            // product's own axes: local Y for ground products, and local Z for wall products,
            // whose forward points into the wall.
            CurrentProduct.rotation *= Quaternion.Euler(0f, angle * 2, 0f);
        }
        else if (type == 1)
        {
            CurrentProduct.rotation *= Quaternion.Euler(0, 0, angle * 2);
        }
        // v1 is updated every frame, so each frame rotates only by the change since the previous
        // frame.
        v1 = Input.GetTouch(1).position - Input.GetTouch(0).position;
    }



    /// <summary>
    /// The finger 0 to finger 1 vector that gestures are measured against; v2 is the current one,
    /// and touch0Start and touch1Start are the positions recorded on the first two-finger frame.
    /// </summary>
    Vector2 v1;
    Vector2 v2;
    Vector2 touch0Start;
    Vector2 touch1Start;

    /// <summary>
    /// 是否已记录初始触点
    /// </summary>
    bool touchesRecorded = false;

    /// <summary>
    /// 是否开始进入操作
    /// </summary>
    bool gestureChosen = false;

    /// <summary>
    /// 当前操作类型
    /// </summary>
    int gestureType = 0;

    #region ar专用判断
    //_______________________________OPERATITION
    public LayerMask layerMask_Ground, layerMask_Wall, layerMask_Ceiling;
    #endregion


    System.Random random = new System.Random(1000);
    /// <summary>
    /// Passed to ProductPanel.Show when the replacement panel is first created.
    /// </summary>
    public ProductItemType productItemType;
}
