/*
 * Moves a counter one step per frame toward the progress of the shared scene load, and allows the
 * scene to activate once the counter reaches 100.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Loading : MonoBehaviour
{
    private int curProgressVaule;
    private int progressVaule;


    void Update()
    {
        if (DataManager.Instance.async == null)
        {
            return;
        }
        // Progress at or below 0.5 leaves the target unchanged; 0.7 gives 70; Unity stops at 0.9
        // until activation is allowed, so 0.9 counts as 100.
        if (DataManager.Instance.async.progress < 0.9f && DataManager.Instance.async.progress > 0.5f)
        {
            progressVaule = (int)(DataManager.Instance.async.progress * 100);
        }
        else if (DataManager.Instance.async.progress >= 0.9f)
        {
            progressVaule = 100;
        }

        if (curProgressVaule < progressVaule)
        {
            curProgressVaule++;
        }

        if (curProgressVaule >= 100)
        {
            DataManager.Instance.async.allowSceneActivation = true;
        }
    }


}
