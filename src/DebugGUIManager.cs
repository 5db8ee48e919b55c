/*
 * Draws two counters as black 25-point labels near the top right on each GUI pass; Awake publishes
 * the latest instance through Instance.
 */
using UnityEngine;


public class DebugGUIManager : MonoBehaviour
{

    public long jiekou;

    public long shilihua;

    public static DebugGUIManager Instance { get; protected set; }

    private void Awake()
    {
        Instance = this;
    }

    void OnGUI()
    {
        GUI.contentColor = Color.black;
        GUIStyle font = new GUIStyle();
        font.fontSize = 25;
        GUI.Label(new Rect(Screen.width * 0.75f, 10, 100, 150), "请求接口：" + jiekou, font);
        GUI.Label(new Rect(Screen.width * 0.75f, 50, 100, 150), "实例化模型：" + shilihua, font);
    }
}
