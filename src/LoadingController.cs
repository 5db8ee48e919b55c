/*
 * Loads a loading scene and then hands the requested scene index to DataManager on the following
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class LoadingController : MonoBehaviour
{
    public static LoadingController Instance;
    private void Awake()
    {
        // The most recent instance to wake becomes the shared one.
        Instance = this;
    }
    public void SwitchScene(string _index)
    {
        //用下面这种写法可以先到第一个场景,这个场景中有进度条,然后在加载下一个场景
        SceneManager.LoadScene(5);
        StartCoroutine(GoToScene(_index));
    }

    //异步加载场景
    IEnumerator GoToScene(string _index)
    {
        yield return null;
        // Convert.ToInt32 throws FormatException if _index is not a number.
        DataManager.Instance.SceneIndex = System.Convert.ToInt32(_index);
        DataManager.Instance.Run();
    }
}
