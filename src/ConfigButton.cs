/*
 * Drives one background swatch toggle. Turning it on builds the image path from house_option and
 * index and highlights the label. The sprite comes from the shared dic_Background cache if
 * present; otherwise the loader is shown and the image is downloaded. Either way, assigning
 * Picture raises action with the sprite and IDname, which the subscriber uses to apply the
 * background. Turning it off greys the label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConfigButton : MonoBehaviour
{
    public string index;
    public string name;
    public string IDname;
    public string house_option;
    public GameObject littleWindowsController;
    public event Action<Sprite, string> action;
    private Sprite picture;
    public Sprite Picture
    {
        get { return picture; }
        // The event fires on every assignment, so a subscriber must exist before the first set.
        set { picture = value; action(picture, IDname); }
    }

    void Start()
    {
        transform.GetChild(0).GetComponent<Toggle>().onValueChanged.AddListener(ButtonClick);
    }

    private void ButtonClick(bool b)
    {
        if (b)
        {
            string path = DataManager.Instance.ChangeBackgroundPath(house_option, index);
            transform.GetChild(1).GetComponent<Text>().color = new Color(0.12f, 0.5f, 255f);
            // The cache is keyed by full path, so swatches sharing a path share one sprite.
            if (SceneDataController.Instance.dic_Background.ContainsKey(path))
            {
                Picture = SceneDataController.Instance.dic_Background[path];
            }
            else
            {
                // The loading window is only shown here; this class hides it only when the
                // download fails, and after a success the action subscriber is relied on to hide
                // it.
                littleWindowsController.GetComponent<LittleWindowsController>().LoadingShow(true, 0);
                StartCoroutine(LoadTexture(path));
            }

        }
        else
        {
            transform.GetChild(1).GetComponent<Text>().color = new Color(102 / 255f, 102 / 255f, 102 / 255f);
        }

    }
    IEnumerator LoadTexture(string path)
    {
        //http下载  
        string url = DataManager.Instance.GetTheHttp(path, 600);
        WWW www = new WWW(url);
        while (!www.isDone)
        {
            yield return null;
        }
        Debug.Log("load");
        // A failed download hides the loader and keeps nothing, so the next tap fetches it again.
        if (www.error != null)
        {
            Debug.Log(www.error);
            littleWindowsController.GetComponent<LittleWindowsController>().LoadingShow(false, 0);
            yield break;
        }
        Picture = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        // Set, not added: the same swatch turned off and on again may have fetched it twice.
        SceneDataController.Instance.dic_Background[path] = Picture;
    }
}
