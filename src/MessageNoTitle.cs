/*
 * Untitled two-button dialog from the "Prefabs/Common/MessageNoTitle" prefab under a given parent.
 * Show creates it, Init finds its controls, and the text and callbacks are filled in. Cancel and
 * GoOn each run their callback, if set, and then destroy the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageNoTitle : MonoBehaviour
{
    public System.Action action_cancle;
    public System.Action action_ok;

    public Button Button_Cancle;
    public Button Button_GoOn;

    public Text Text_Contont;
    public void Init()
    {
        // These fields are found by name under this dialog, overwriting any Inspector values.
        Button_Cancle = Message.FindChild(transform, "Button_Cancle").GetComponent<Button>();
        Button_GoOn = Message.FindChild(transform, "Button_GoOn").GetComponent<Button>();
        Text_Contont = Message.FindChild(transform, "Text_Contont").GetComponent<Text>();
        Button_Cancle.onClick.AddListener(OnCancle);
        // The GoOn button triggers action_ok.
        Button_GoOn.onClick.AddListener(OnOk);
    }
    /// <summary>
    /// The fields are public but are filled in here after Init. Setting them before Show returns
    /// would be overwritten.
    /// </summary>
    public static void Show(string contont, Transform parent, System.Action action_cancle = null, System.Action action_ok = null)
    {
        MessageNoTitle mess = GameObject.Instantiate(Resources.Load<MessageNoTitle>("Prefabs/Common/MessageNoTitle"));
        mess.transform.SetParent(parent, false);
        mess.Init();
        mess.Text_Contont.text = contont;
        mess.action_cancle = action_cancle;
        mess.action_ok = action_ok;
    }
    private void OnCancle()
    {
        if (action_cancle != null)
        {
            action_cancle.Invoke();
        }
        Destroy(gameObject);
    }

    private void OnOk()
    {
        if (action_ok != null)
        {
            action_ok.Invoke();
        }
        Destroy(gameObject);
    }
}
