/*
 * Downloads a URL with WWW in a coroutine on this component. When the download finishes, it passes
 * this GameObject, a file name and the result to a callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MStartCoroutine : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }
    public delegate void OnFileDownLoaded(GameObject game, string filename, object obj);

    public void DownFile(string m_path, string filename, ResourceType resourceType, OnFileDownLoaded action_return)
    {
        StartCoroutine(IEDownFile(m_path, filename, resourceType, action_return));
    }
    public IEnumerator IEDownFile(string m_path, string filename, ResourceType resourceType, OnFileDownLoaded action_return)
    {
        WWW www = new WWW(m_path);
        while (!www.isDone)
        {
            yield return null;
        }
        if (resourceType == ResourceType.ImageZip || resourceType == ResourceType.Image)
        {
            action_return(gameObject, filename, www.texture);
        }
        else if (resourceType == ResourceType.JsonZip)
        {
            action_return(gameObject, filename, www.text);
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
}
