/*
 * Drives a percent label and a slider from the shared load: first toward
 * DataManager.loadingpercent, then toward the async progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class LoadingPercent : MonoBehaviour
{
    private Text text;
    public Slider slider;
    private AsyncOperation async;
    public int curProgressVaule;
    float cur;
    float f;

    void Start()
    {
        text = GetComponent<Text>();
    }
    void Update()
    {
        int progressVaule = 0;
        if (async == null)
        {
            // Until DataManager exposes an async operation, the display climbs toward
            // loadingpercent and checks again each frame.
            progressVaule = DataManager.Instance.loadingpercent;
            if (curProgressVaule < progressVaule)
            {
                curProgressVaule++;
            }
            text.text = curProgressVaule + "%";
            slider.value = curProgressVaule;
            async = DataManager.Instance.async;
            return;
        }
        // progressVaule starts at 0 each frame, so the counter moves only while progress is ahead
        // of it; at 40 with progress 0.3 it waits.
        if (async.progress < 0.9f && async.progress > curProgressVaule / 100f)
        {
            progressVaule = (int)(async.progress * 100);
        }
        else if (async.progress >= 0.9f)
        {
            progressVaule = 100;
        }

        if (curProgressVaule < progressVaule)
        {
            curProgressVaule++;
        }
        text.text = curProgressVaule + "%";
        slider.value = curProgressVaule;

        if (curProgressVaule == 100)
        {
            // Clears the shared load state and error listeners before activating, so the next load
            // starts from zero.
            DataManager.Instance.async = null;
            DataManager.Instance.loadingpercent = 0;
            EventManager.Instance.RemoveListening(EventKey.OnReturnErr);
            async.allowSceneActivation = true;
        }

    }


}
