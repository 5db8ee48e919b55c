/*
 * Modal dialog with a title, text and two buttons, built from the "Prefabs/Common/Message" prefab
 * under a given parent. Show creates the dialog, looks up its controls in Init, fills in the text
 * and stores the callbacks. Either button runs its callback, if one was given, and then destroys
 * the dialog. FindChild is the name lookup that the other dialog types share.
 */
using UnityEngine;
using UnityEngine.UI;

public class Message : MonoBehaviour
{
    /// <summary>
    /// Callbacks set by Show after Init. Either one may be null, in which case the button only
    /// closes the dialog.
    /// </summary>
    private System.Action action_cancle;
    private System.Action action_ok;

    private Button Button_Cancle;
    private Button Button_Ok;

    private Text Text_Title;
    private Text Text_Contont;
    private void Init()
    {
        // The controls are looked up under this dialog's own object, so another dialog open
        // beside it keeps its own.
        Button_Cancle = FindChild(transform, "Button_Cancle").GetComponent<Button>();
        Button_Ok = FindChild(transform, "Button_Ok").GetComponent<Button>();
        Text_Title = FindChild(transform, "Text_Title").GetComponent<Text>();
        Text_Contont = FindChild(transform, "Text_Contont").GetComponent<Text>();
        Button_Cancle.onClick.AddListener(OnCancle);
        Button_Ok.onClick.AddListener(OnOk);
    }
    /// <summary>
    /// The active object of this name under parent, at any depth (GameObject.Find within a dialog).
    /// </summary>
    public static Transform FindChild(Transform parent, string name)
    {
        // GetComponentsInChildren also returns parent itself and yields in hierarchy order, so the
        // first match wins. If nothing matches it returns null, and the GetComponent calls in Init
        // would then throw.
        foreach (Transform child in parent.GetComponentsInChildren<Transform>())
        {
            if (child.name == name)
            {
                return child;
            }
        }
        return null;
    }
    public static void Show(string title, string contont, Transform parent, System.Action action_cancle = null, System.Action action_ok = null)
    {
        Message mess = GameObject.Instantiate(Resources.Load<Message>("Prefabs/Common/Message"));
        mess.transform.SetParent(parent, false);
        // Init must come before the text is set, because the Text fields are null until it runs.
        mess.Init();
        mess.Text_Title.text = title;
        mess.Text_Contont.text = contont;
        mess.action_cancle = action_cancle;
        mess.action_ok = action_ok;
    }
    private void OnCancle()
    {
        if (action_cancle != null)
        {
            // The callback runs before Destroy, and the object is only removed at the end of the
            // frame, so the callback can still read the dialog.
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
