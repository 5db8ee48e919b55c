/*
 * Shows a text popup from the "Prefabs/Common/DelayedMessage" prefab under a parent, then destroys
 * it after a delay. ShowMessage creates the popup, binds the child "text" in Init, sets the
 * content and schedules removal.
 */
using UnityEngine;
using UnityEngine.UI;

public class DelayedMessage : MonoBehaviour
{
    Text text;
    public void Init()
    {
        text = transform.Find("text").GetComponent<Text>(); 
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public static void ShowMessage(Transform parent, string contont, float delaytime)
    {

        DelayedMessage dm = GameObject.Instantiate(Resources.Load<DelayedMessage>("Prefabs/Common/DelayedMessage"));
        dm.transform.SetParent(parent, false);
        dm.Init();
        dm.text.text = contont;
        dm.Hide(delaytime);
    }
    private void Hide(float delaytime)
    {
        // OnDes is called by its name in this string after delaytime seconds, so renaming OnDes
        // means changing this string too.
        Invoke("OnDes", delaytime);
    }
    private void OnDes()
    {
        Destroy(gameObject);
    }
}
