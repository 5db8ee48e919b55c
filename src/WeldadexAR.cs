using System.Collections;
using System.Collections.Generic;
using GoogleARCore;
using GoogleARCore.Examples.Common;
using UnityEngine;
using UnityEngine.XR.iOS;
#if UNITY_EDITOR
using Input = GoogleARCore.InstantPreviewInput;
#endif

public class WeldadexAR : MonoBehaviour
{
    public ProductItemData CurrentProductItemData;
    public UIRoot UIRoot;
    public ARButtonPanel PanelARButton;

    public GameObject ScanGroup;
    public GameObject ScanTip;
    public GameObject Ground;
    public float maxRayDistance = 30f;
    public float findingSquareDist = 0.5f;
    public List<GameObject> CloneModel = new List<GameObject>();

    private ARCoreSession session;    
    public AndroidPointcloudVisualizer point;
    private List<DetectedPlane> m_NewPlanes = new List<DetectedPlane>();
    private bool isReplace;
    private GameObject tempDeleteGameobject;

   
    private void Awake()
    {
        DataManager.Instance.LoadChoseList();
        GetComponent<ARCoreBackgroundRenderer> ().enabled = true;
        session = GetComponent<ARCoreSession> ();
        Invoke("Begin", 0.3f);
    }

    void Begin()
    {
        ScanGroup.SetActive(true);

        ModelTouch.ModelTouchEvent += OnModelTouchEvent;
    }

    void OnModelTouchEvent(Transform _transform)
    {
        if (_transform == ScanTip.transform)
        {
            OnPlace();
        }
    }

    //创建锚点
    public void AddAnchor(ARPlaneAnchor arPlaneAnchor)
    {
        Vector3 position = UnityARMatrixOps.GetPosition(arPlaneAnchor.transform);
        Quaternion rotation = UnityARMatrixOps.GetRotation(arPlaneAnchor.transform);
        CreateAnchor(position,rotation);
    }

    private void CreateAnchor(Vector3 position,Quaternion quaternion)
    {
        Ground.SetActive(true);
        ScanGroup.SetActive(false);
        PanelARButton.gameObject.SetActive(true);
        PanelARButton.SetState(ARStatue.CheckPanelEnd);

        Ground.transform.position = position;
        Ground.transform.rotation = quaternion;

        if (SceneDataController.Instance.pointers.Count == 0)
        {
            SceneDataController.Instance.pointers.Add(Vector3.zero);
        }
        SceneDataController.Instance.pointers[0] = Ground.transform.position;

        UnityARSessionNativeInterface.ARAnchorAddedEvent -= AddAnchor;
        UnityARSessionNativeInterface.ARAnchorUpdatedEvent -= UpdateAnchor;
        UnityARSessionNativeInterface.ARAnchorRemovedEvent -= RemoveAnchor;

        ARKitWorldTrackingSessionConfiguration config = new ARKitWorldTrackingSessionConfiguration ();
        config.planeDetection = UnityARPlaneDetection.None;
        config.getPointCloudData = false;
        config.enableLightEstimation = true;
        //Provide information about environmental lighting
        UnityARSessionNativeInterface.GetARSessionNativeInterface().RunWithConfig (config);
                
        DelayedMessage.ShowMessage (UIRoot.Top, "识别地面完成", 2);

        if (!DataManager.Instance.ProductItemData_AR.IsNull)
        {
            ScanTip.SetActive(true);
            PanelARButton.SetState(ARStatue.CantPlace);
            this.CurrentProductItemData = DataManager.Instance.ProductItemData_AR;
        }
    }

    public void UpdateAnchor(ARPlaneAnchor arPlaneAnchor)
    {
        Debug.Log("-----------UpdateAnchor--------------" + arPlaneAnchor.identifier);
    }
    
    //  暂停
    public void ARPause()
    {
        ProductsController.Instance.execute = false;
        // The last pause's picture is let go, so pausing again and again keeps one.
        if (UIRoot.Image.sprite != null)
        {
            Destroy(UIRoot.Image.sprite.texture);
            Destroy(UIRoot.Image.sprite);
        }
        Texture2D texture = Camera.main.GetComponentInChildren<MCamera>().TackPicture();
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        UIRoot.Image.sprite = sprite;
        UIRoot.Image.gameObject.SetActive(true);
        DelayedMessage.ShowMessage(UIRoot.Top, "照片已保存至相册", 2);
    }

    // 继续
    public void ARRun()
    {
        PanelARButton.SetState(ARStatue.CheckPanelEnd);

        ProductsController.Instance.execute = true;
        UIRoot.Image.gameObject.SetActive(false);
    }

    public void OnSelectProduct(ProductItem productItem)
    {
        if (productItem != null)
        {
			if (!isReplace)
			{
                ScanTip.SetActive(true);
                PanelARButton.SetState(ARStatue.CantPlace);
                this.CurrentProductItemData = productItem.productItemData;
            }else
			{
				if(tempDeleteGameobject != null)
				{
					Destroy(tempDeleteGameobject);
					tempDeleteGameobject = null;
				}

				isReplace = false;
				this.CurrentProductItemData = productItem.productItemData;
				OnPlace();
			}
        }
        else if (isReplace)
        {
            // 替换 given up: the old product stays as it was
            ProductsController.Instance.products.Add(tempDeleteGameobject.transform);
            tempDeleteGameobject = null;
            isReplace = false;
        }
    }

    void OnDestroy()
    {
        // The touch event is static: a left or reloaded AR scene must not stay on it.
        ModelTouch.ModelTouchEvent -= OnModelTouchEvent;
    }

    public void OnPlace()
    {
        Debug.Log("-------------OnPlace-----------"+this.CurrentProductItemData.id);

        PanelARButton.SetState(ARStatue.ProductPlaced);

        GameObject go = ResourceManager.Instance.CreateProductModel(CurrentProductItemData);
        go.transform.position = ScanTip.transform.position;
        go.AddComponent<ProductsInfo>();
        go.GetComponent<ProductsInfo>().productItemData = CurrentProductItemData;
        go.AddComponent<ProductHighlightingController>();

        ProductsController.Instance.CurrentProduct = go.transform;
        ProductsController.Instance.products.Add(go.transform);
    }

	public void OnRePlace(){
		Debug.Log("-------------OnRePlace-----------"+this.CurrentProductItemData.id);

		ScanTip.transform.position = ProductsController.Instance.CurrentProduct.position;
		ProductsController.Instance.products.Remove(ProductsController.Instance.CurrentProduct);
		tempDeleteGameobject = ProductsController.Instance.CurrentProduct.gameObject;
		isReplace = true;
	}
		
    public void RemoveAnchor(ARPlaneAnchor arPlaneAnchor)
    {
    }

    void Update()
    {
        if (PanelARButton.State == ARStatue.CantPlace || PanelARButton.State == ARStatue.CanPlace)
        {
            Vector3 screenCenter = new Vector3(Screen.width/2,Screen.height/2,findingSquareDist);
            Ray ray = Camera.main.ScreenPointToRay(screenCenter);
            RaycastHit raycastHit;

            if (Physics.Raycast(ray, out raycastHit))
            {
                PanelARButton.SetState(ARStatue.CanPlace);
                ScanTip.transform.position = raycastHit.point;
                ScanTip.transform.localScale = new Vector3(CurrentProductItemData.Size.x / 10000.0f, 1, CurrentProductItemData.Size.y / 10000.0f);
            }
            else
            {
                PanelARButton.SetState(ARStatue.CantPlace);
            }
        }

        if (Session.Status != SessionStatus.Tracking || !point.enabled) {
            return;
        }
        Session.GetTrackables<DetectedPlane> (m_NewPlanes, TrackableQueryFilter.New);
        if (m_NewPlanes.Count == 1) {
            session.SessionConfig.PlaneFindingMode = DetectedPlaneFindingMode.Disabled;
            point.enabled = false;
            CreateAnchor(m_NewPlanes[0].CenterPose.position,Quaternion.identity);
        }
    }

    public void UnsubscribeEvents()
    {
        UnityARSessionNativeInterface.ARAnchorAddedEvent -= AddAnchor;
        UnityARSessionNativeInterface.ARAnchorUpdatedEvent -= UpdateAnchor;
        UnityARSessionNativeInterface.ARAnchorRemovedEvent -= RemoveAnchor;
    }
		
	public void Destroy(){
		UnsubscribeEvents ();
	}

	public void ARExit ()
	{
        StartCoroutine(Exit());
	}

	IEnumerator Exit ()
	{
        yield return new WaitForEndOfFrame();
		GL.Clear(true, true, Color.black);
		Bridging.CallIosMethod ("ExitUnity", "success");
    }
}
