using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class StepTwoEventsController : MonoBehaviour
{
    /// <summary>
    /// 返回按钮
    /// </summary>
    public Button button_Return;

    /// <summary>
    /// 结束调整按钮
    /// </summary>
    public Button button_Over;

    public RectTransform arrow;

    MeshController meshController;
    // Start is called before the first frame update
    void Start()
    {
        // Listeners are attached in Start, so both buttons must be assigned in the Inspector.
        button_Return.onClick.AddListener(Return);
        button_Over.onClick.AddListener(Over);
    }

    private void Return()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
