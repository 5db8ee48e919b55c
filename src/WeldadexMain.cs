using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene changes go through LoadingController by scene name. The button handlers only pick which
/// name or panel to open.
/// </summary>
public class WeldadexMain : MonoBehaviour {
    public Button AddModel;
    public Button BoxTest;
    public Button WeldadexAR;

    void Start () {
        AddModel.onClick.AddListener(OnAddModel);
        BoxTest.onClick.AddListener(OnBoxTest);
        WeldadexAR.onClick.AddListener(OnWeldadexAR);
    }

    #region 初始化视图界面

    void OnAddModel()
    {
        // The scene name "2" has to match a scene name that LoadingController can load.
        LoadingController.Instance.SwitchScene("2");
    }

    void OnBoxTest()
    {
        if (PanelManager.Instance.productPanel != null)
        {
            PanelManager.Instance.productPanel.gameObject.SetActive(true);
        }
        else if (productPanelShow == null)
        {
            // The catalogue's data loads on the first tap, not in Start: DataManager keeps one
            // interface, which AddModel's design request reads back.
            DataManager.Instance.LoadChoseList();
            productPanelShow = StartCoroutine(IEProductPanelShow());
        }
    }

    Coroutine productPanelShow;
    IEnumerator IEProductPanelShow()
    {
        // As in the room view's menu, the panel opens once the catalogue's data is in.
        while (!ProductPanelData.Instance.isInitFinish)
            yield return null;
        PanelManager.Instance.productPanel = ProductPanel.Show(UIRoot.Instance.Center, ProductItemType.Normal);
    }

    void OnWeldadexAR()
    {
        // The scene name "3" has to match the scene that LoadingController loads for the AR view.
        LoadingController.Instance.SwitchScene("3");
    }

    #endregion

    // Update is called once per frame
    void Update () {
		
	}
}
