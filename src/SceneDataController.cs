/*
 * Scene settings that survive scene loads: camera data, floor corners, background sprites and
 * height. Access goes through a lazily found or created singleton. Each frame it watches for
 * Escape (the Android back key) and asks the native side, through Bridging, to exit with empty
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class SceneDataController : MonoBehaviour
{
    /// <summary>
    /// 全景图类型
    /// </summary>
    public string cameraset_type;
    public string _id;
    public float high;

    public Sprite background;
    public float scale = 1;

    public CameraData cameraData;
    /// <summary>
    /// 房间地面四角（世界坐标，v1 到 v4）；[0].y 为地面高度
    /// </summary>
    public List<Vector3> pointers = new List<Vector3>();
    public bool canAdjustBackground;

    static SceneDataController instance;
    /// <summary>
    /// Finds the first SceneDataController in the scene, or adds one to a new GameObject. Unlike
    /// MeshController, it never calls Init.
    /// </summary>
    public static SceneDataController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SceneDataController)) as SceneDataController;
                if (instance == null)
                {
                    var singletonObject = "Singleton of " + typeof(SceneDataController);
                    instance = new GameObject(singletonObject).AddComponent<SceneDataController>();
                }
            }
            return instance;
        }
    }

    //字典接收准备好的素材图
    public Dictionary<string, Sprite> dic_Background = new Dictionary<string, Sprite>();

    private void Awake()
    {
        // Keeps this object, and the data on it, when a new scene loads.
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // On iOS this passes "ExitUnity" to UnityCallIOS. Otherwise it calls GetDesignScheme
            // and Finish on the Android activity.
            Bridging.CallIosMethod("ExitUnity", string.Empty);
        }
    }

    public void Init()
    {
    }
}
