/*
 * Hosts the small modal dialogs: operation introduction, clear-all confirmation, loading, and
 * save-and-quit. Each Show method sets productsController.execute to false, and each closing
 * button sets it back to true and hides this object. Saving goes through MessageInput. It hands
 * the entered name to Button_Save, which creates a slide page and, on completion, calls the iOS
 * bridge method "ExitUnity".
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LittleWindowsController : MonoBehaviour
{
    public GameObject panal_OperationIntroduce;
    public GameObject panal_ClearAll;
    public GameObject panal_Loading;

    public Button button_Close;
    public Button button_Wait;
    public Button button_Sure;

    public ProductsController productsController;

    bool firstTime = true;

    void OnEnable()
    {
        // Listeners are added on enable and removed on disable, so repeated toggling does not
        // register a button twice.
        button_Close.onClick.AddListener(Button_Close);
        button_Wait.onClick.AddListener(Button_Wait);
        button_Sure.onClick.AddListener(Button_Sure);
    }
    void OnDisable()
    {
        button_Close.onClick.RemoveListener(Button_Close);
        button_Wait.onClick.RemoveListener(Button_Wait);
        button_Sure.onClick.RemoveListener(Button_Sure);
    }

    void Button_Save(string projectName)
    {
        SceneDataController sceneData = SceneDataController.Instance;
        // The callback ignores the result object and exits to the host app when the request
        // completes.
        DataManager.Instance.CreateInterface().createSlidePage((obj) => 
        {
            Bridging.CallIosMethod("ExitUnity", "success");
        },  DataManager.Instance.slide_page_id, "3", sceneData._id, projectName);
    }

    void Button_GoOn()
    {
        productsController.execute = true;

        gameObject.SetActive(false);
    }

    void Button_Sure()
    {
        productsController.execute = true;

        productsController.ClearAllProducts();

        panal_ClearAll.SetActive(false);

        gameObject.SetActive(false);
    }
    void Button_Wait()
    {
        productsController.execute = true;

        panal_ClearAll.SetActive(false);

        gameObject.SetActive(false);
    }
    void Button_Close()
    {
        productsController.execute = true;

        panal_OperationIntroduce.SetActive(false);

        gameObject.SetActive(false);
    }

    public void ShowOperationIntroduce()
    {
        productsController.execute = false;

        if (firstTime)
        {
            panal_OperationIntroduce.SetActive(true);
        }
    }

    public void ShowClearAll()
    {
        productsController.execute = false;

        panal_ClearAll.SetActive(true);
    }
    public void ShowSaveAndQuit()
    {
        productsController.execute = false;

        // Button_GoOn resumes product handling and hides the dialog. Button_Save receives the
        // entered name as its string argument.
        MessageInput.Show("方案名称", ResourceManager.Instance.saveName, transform.parent, Button_GoOn, Button_Save);
    }

    public void LoadingShow(bool show)
    {
        panal_Loading.SetActive(show);
        gameObject.SetActive(show);
    }

    /// <summary>
    /// Showing clears this object's background image to fully transparent. Hiding restores it to
    /// black at 0.38 alpha.
    /// </summary>
    public void LoadingShow(bool show,int renyizhi)
    {
        panal_Loading.SetActive(show);
        if (show)
        {
            GetComponent<Image>().color = new Color(0, 0, 0, 0);
        }
        else
        {
            GetComponent<Image>().color = new Color(0, 0, 0, 0.38f);
        }
        gameObject.SetActive(show);
    }
}
