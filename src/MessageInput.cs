/*
 * Text-entry dialog from the "Prefabs/Common/MessageInput" prefab. It is built like Message, but
 * its body is an InputField. OK hands the typed text to a string callback. Cancel runs its
 * callback and then stores the text in ResourceManager.Instance.saveName. Both buttons close the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageInput : MonoBehaviour
{
    private System.Action action_cancle;
    private System.Action<string> action_ok;

    private Button Button_Cancle;
    private Button Button_Ok;

    private Text Text_Title;
    private InputField Text_Contont;
    private void Init()
    {
        // Like Message, this finds its controls by name under its own object.
        Button_Cancle = Message.FindChild(transform, "Button_Cancle").GetComponent<Button>();
        Button_Ok = Message.FindChild(transform, "Button_Ok").GetComponent<Button>();
        Text_Title = Message.FindChild(transform, "Text_Title").GetComponent<Text>();
        // The InputField is found under the name "InputField" but is kept in Text_Contont.
        Text_Contont = Message.FindChild(transform, "InputField").GetComponent<InputField>();
        Button_Cancle.onClick.AddListener(OnCancle);
        Button_Ok.onClick.AddListener(OnOk);
    }
    public static void Show(string title, string contont, Transform parent, System.Action action_cancle = null, System.Action<string> action_ok = null)
    {
        MessageInput mess = GameObject.Instantiate(Resources.Load<MessageInput>("Prefabs/Common/MessageInput"));
        mess.transform.SetParent(parent, false);
        mess.Init();
        mess.Text_Title.text = title;
        // The content becomes the editable starting text of the input.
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
        // This runs after action_cancle, so the cancel callback sees the previous saveName.
        ResourceManager.Instance.saveName=Text_Contont.text;
        Destroy(gameObject);
    }

    private void OnOk()
    {
        if (action_ok != null)
        {
            // The text is read when OK is pressed, so it includes the user's edits.
            action_ok.Invoke(Text_Contont.text);
        }
        Destroy(gameObject);
    }
}
