using System.Collections;
using System.Collections.Generic;
using ObnenixSDK.UI;
using System;
using Obnenix.Utils;
using Obnenix.Url;
using UnityEngine;
using UnityEngine.SceneManagement;
using Obnenix.Global;
using Obnenix.Super;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DataManager : MonoBehaviour
{
    public ProductItemData ProductItemData_AR;
    public string loadingHttp = "http://files.example/page/app/readFile/read/blockid/2/filename/";
    public Hashtable val;
    public Hashtable hashtable_products;
    public Hashtable hashtable_spu;
    public Hashtable hashtable_sku;
    private Action<object> _callback;
    public int SceneIndex = 0;
    [HideInInspector]
    public string user_id = string.Empty;
    [HideInInspector]
    public string slide_page_id = string.Empty;
    [HideInInspector]
    public string type = string.Empty;
    [HideInInspector]
    public string uid;
    [HideInInspector]
    public string product_id;
    [HideInInspector]
    public string product_third_classify;

    public Dictionary<string, DropDownItemData> dropDownItemData = new Dictionary<string, DropDownItemData>();
    public Dictionary<string, string> dic_Wall_Floor_Curtain = new Dictionary<string, string>();
    public string textureBytes = string.Empty;


    public List<ProductItemData> LoginProductData;

    public static DataManager Instance { get; protected set; }
    private Interface netInterface;
    public Interface CreateInterface()
    {
        netInterface = new Interface();
        return netInterface;
    }
    public Interface NetInterface
    {
        get
        {
            return netInterface;
        }
    }
    private void Awake()
    {
        LoginProductData = CameraSettingData.Instance.LoginProductData;
        Instance = this;
        DontDestroyOnLoad(gameObject);
        GlobalData.GetOne();
        GetJsonInfo();
    }

    private void GetJsonInfo()
    {
        string jsonText = string.Empty;
        Hashtable json = null;
#if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
            jsonText = jo.Call<string>("GetInterfaceData");
            json = JsonSerializer.Decode<Hashtable>(jsonText);
        }
        else
        {
            Debug.Log("AndroidJavaObject:null");
        }
        SceneIndex = int.Parse(json["SceneIndex"].ToString());
        uid = json["uid"].ToString();
        user_id = uid;

        if (json.ContainsKey("type"))
        {
            type = json["type"].ToString();
        }
        if (json.ContainsKey("slide_page_id"))
        {
            slide_page_id = json["slide_page_id"].ToString();
        }
        if (json.ContainsKey("TextureBytes"))
        {
            textureBytes = json["TextureBytes"].ToString();
        }
        if (json.ContainsKey("product_id"))
        {
            product_id = json["product_id"].ToString();
        }
        if (json.ContainsKey("product_third_classify"))
        {
            product_third_classify = json["product_third_classify"].ToString();
        }
#endif
    }

    //主板退出
    public void Return()
    {
        EventManager.Instance.RemoveListening(ObnenixSDK.EventKey.OnReturnErr);
        Bridging.CallIosMethod("ExitUnity", string.Empty);
    }

    public void GetWhichScene()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        if (jo != null)
        {
            SceneIndex = jo.Call<int>("GetWhichScene");
        }
    }

    public string GetTexturePath()
    {
        string path = string.Empty;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        if (jo != null)
        {
            path = jo.Call<string>("GetTexturePath");
        }
        return path;
    }

    public Hashtable GetInterfaceData()
    {
        string jsonText;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        if (jo != null)
        {
            jsonText = jo.Call<string>("GetInterfaceData");
            return JsonSerializer.Decode<Hashtable>(jsonText);
        }
        else
        {
            Debug.Log("AndroidJavaObject:null");
            return null;
        }
    }

    #region ErrCode
    // 报错提醒
    private void ErrorCodeReturnWarning(object obj)
    {
        //提示错误
        int code = (int)obj;
        if (code != 0 && code != 200)
        {
            Instantiate(Resources.Load("Prefabs/Panel_Warning"), UIRoot.Instance.transform);
            if (UIRoot.Instance.LoadingImage)
            {
                UIRoot.Instance.LoadingImage.gameObject.SetActive(false);
            }
        }

        Physics.IgnoreLayerCollision(12, 12);
    }

    #endregion
    public int loadingpercent;
    public void DoFinish()
    {
        loadingpercent += 80 / ToDoSomethingIndex;

    }

    public void DoFinish(int howmany)
    {
        for (int i = 0; i < howmany; i++)
        {
            DoFinish();
        }
    }
    public int ToDoSomethingIndex = 5;
    public void Run()
    {
        EventManager.Instance.RegisterEvent(ObnenixSDK.EventKey.OnReturnErr, ErrorCodeReturnWarning);
        ResourceManager.Instance.GetDownLoadData();
        _callback = InitData;
        LoadScene();
    }

    private Action OnProductPanelDataFinishC2;
    private Action OnProductPanelDataFinishC1;
    private Action OnGetproductlistFinishC2;
    private Action OnGetproductlistFinishC1;
    public void LoadChoseList()
    {
        OnProductPanelDataFinishC2 = delegate ()
        {
            CreateInterface().getproductlist((OBJ) =>
           {
               ProductPanelData.Instance.hashtable_products = hashtable_products;
               OnGetproductlistFinishC2();
           }, "C2", string.Empty, string.Empty, string.Empty);
        };
        OnGetproductlistFinishC2 = delegate ()
        {
            ProductPanelData.Instance.SetTypeValue(CategoryType.Module, "C1");
            CreateInterface().getproductcategory((OBJ) =>
            {
                ProductPanelData.Instance.InitProductCategory("C1");
                OnProductPanelDataFinishC1();
            }, "C1");
        };
        OnProductPanelDataFinishC1 = delegate ()
        {
            CreateInterface().getproductlist((OBJ) =>
            {
                ProductPanelData.Instance.hashtable_products = hashtable_products;
                OnGetproductlistFinishC1();
            }, "C1", string.Empty, string.Empty, string.Empty);
        };

        OnGetproductlistFinishC1 = delegate ()
        {
            ProductPanelData.Instance.isInitFinish = true;
        };

        if (ProductPanelData.Instance.isInitFinish)
        {
            return;
        }
        ProductPanelData.Instance.SetTypeValue(CategoryType.Module, "C2");
        CreateInterface().getproductcategory((OBJ) =>
        {
            ProductPanelData.Instance.InitProductCategory("C2");
            OnProductPanelDataFinishC2();
        }, "C2");
    }

    public void LoadScene()
    {
        if (SceneIndex == 1)
        {
            SceneDataController.Instance.cameraset_type = "4";
            string path = textureBytes;
            if (path != null)
            {
                DoFinish();
                StartCoroutine(LoadLocalTexture(path));
            }
            else
            {
                Debug.Log("----GetTexturePath is NULL----");
            }
        }
        else if (SceneIndex == 2)
        {
            Signal signal = new Signal
            {
                id = slide_page_id,
                type = type,
                uid = uid,
                searchChild = string.Empty,
                searchStyle = string.Empty,
                page = string.Empty,
                cmd = "bcamerasettingmax",
                subcmd = "getCameraSettingbyid"
            };
            CreateInterface().getCameraSettingHouseOptionbyid(_callback, signal);
        }
        else if (!string.IsNullOrEmpty(product_id))//添加商品模式
        {
            ProductItemData_AR.uid = ObnenixUtils.ConvertDateTimeInt(DateTime.Now);
            ProductItemData_AR.id = product_id;
            ProductItemData_AR.type = type;
            ProductItemData_AR.third_classify = product_third_classify;
            ProductItemData_AR.Init(true, () =>
            {
                StartCoroutine(LoadScene(SceneIndex));
            });
        }
        else
        {
            ProductItemData_AR.id = string.Empty;
            StartCoroutine(LoadScene(SceneIndex));
        }

        slide_page_id = slide_page_id == null ? string.Empty : slide_page_id;
        if (type == "add" || type == "clone")
        {
            slide_page_id = string.Empty;
        }
    }

    void Start()
    {
        Run();
    }

    /// <summary>
    /// 连接的初始化
    /// </summary>
    /// <param name="obj"></param>
    void InitData(object obj)
    {
        DoFinish();
        val = NetInterface.val;

        ConfigCameraData();
        ConfigPointers();
        ConfigDefaultBackground();
    }

    void DownLoadProductsMesh()
    {
    }

    void ConfigPointers()
    {
        if (SceneDataController.Instance.cameraset_type == "1")
        {
            ////Bcamerasetting
            SceneDataController.Instance.cameraset_type = "3";
            List<Vector3> pointers = new List<Vector3>();
            string bottom = ExtensionMethods.GetHashtable(val, "perspective")["bottom"].ToString();
            float high_0 = float.Parse(bottom) / 1000;

            string top = ExtensionMethods.GetHashtable(val, "perspective")["top"].ToString();
            float high_1 = float.Parse(top) / 1000;

            float high = high_1 - high_0;

            Hashtable table = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "perspective"), "point");
            foreach (object _id in table.Keys)
            {
                string _x = (string)ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "perspective"), "point"), _id)["x"];
                string _y = (string)ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "perspective"), "point"), _id)["y"];
                float x = float.Parse(_x) / 1000;
                float y = float.Parse(_y) / 1000;
                pointers.Add(new Vector3(x, high_0, y));
            }
            SceneDataController.Instance.pointers = pointers;
            SceneDataController.Instance.high = high;
        }
        else if (SceneDataController.Instance.cameraset_type == "2" || SceneDataController.Instance.cameraset_type == "4" || SceneDataController.Instance.cameraset_type == "6")
        {
            ////Barlayout
            List<Vector3> pointers = new List<Vector3>();

            string bottom = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "arlayout"), "perspective")["bottom"].ToString();
            float high_0 = float.Parse(bottom) / 1000;

            string top = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "arlayout"), "perspective")["top"].ToString();
            float high_1 = float.Parse(top) / 1000;

            float high = high_1 - high_0;

            Hashtable table = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "arlayout"), "perspective"), "point");
            foreach (object _id in table.Keys)
            {
                string _x = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "arlayout"), "perspective"), "point"), _id)["x"].ToString();
                string _y = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "arlayout"), "perspective"), "point"), _id)["y"].ToString();
                float x = float.Parse(_x) / 1000;
                float y = float.Parse(_y) / 1000;
                pointers.Add(new Vector3(x, high_0, y));
            }
            SceneDataController.Instance.pointers = pointers;
            SceneDataController.Instance.high = high;
        }
    }

    void ConfigDefaultBackground()
    {
        dic_Wall_Floor_Curtain.Clear();
        if (val.Contains("house_option") && ExtensionMethods.GetHashtable(val, "house_option").Keys.Count > 0)
        {
            SceneDataController.Instance.canAdjustBackground = true;

            //index为墙纸，瓷砖，窗帘going等地的编号，不是地址，
            foreach (string key in ExtensionMethods.GetHashtable(val, "house_option").Keys)
            {
                int default_selected = int.Parse(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "house_option"), key)["default_selected"].ToString());
                dic_Wall_Floor_Curtain.Add(key, default_selected.ToString());
            }
        }
        else
        {
            SceneDataController.Instance.canAdjustBackground = false;
        }

        //根据相机的序号作为key标准取
        dic_Wall_Floor_Curtain.Add("camera", ExtensionMethods.GetHashtable(val, "camerset")["default_camera"].ToString());
        StartCoroutine(LoadTexture(GetBackgroundPath()));
    }

    public string ChangeBackgroundPath(string key, string val)
    {
        dic_Wall_Floor_Curtain[key] = val;
        return GetBackgroundPath();
    }

    string GetBackgroundPath()
    {
        string back_ground = string.Empty;
        if (SceneDataController.Instance.cameraset_type == "1" || SceneDataController.Instance.cameraset_type == "3")
        {
            List<string> list = new List<string>();
            foreach (string key in dic_Wall_Floor_Curtain.Keys)
            {
                list.Add(key + "-" + dic_Wall_Floor_Curtain[key]);
            }
            list.Sort();
            string _id = list[0];
            for (int i = 1; i < list.Count; i++)
            {
                _id += ("_" + list[i]);
            }
            back_ground = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "camerset"), "cache"), "hard_background"), _id)["filesrc"].ToString();

        }
        else if (SceneDataController.Instance.cameraset_type == "2" || SceneDataController.Instance.cameraset_type == "4" || SceneDataController.Instance.cameraset_type == "6")
        {
            back_ground = ExtensionMethods.GetHashtable(val, "arlayout")["filesrc"].ToString();
        }
        return back_ground;
    }

    void ConfigCameraData()
    {
        string out_camera = ExtensionMethods.GetHashtable(val, "camerset")["default_camera"].ToString();
        Hashtable camera_setting = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "camerset"), "camera_setting"), out_camera);

        float x = float.Parse(ExtensionMethods.GetHashtable(camera_setting, "position")["x"].ToString()) / 1000;
        float y = float.Parse(ExtensionMethods.GetHashtable(camera_setting, "position")["y"].ToString()) / 1000;
        float z = float.Parse(ExtensionMethods.GetHashtable(camera_setting, "position")["z"].ToString()) / 1000;

        float rot_x = float.Parse(ExtensionMethods.GetHashtable(camera_setting, "rotation")["x"].ToString());
        float rot_y = float.Parse(ExtensionMethods.GetHashtable(camera_setting, "rotation")["y"].ToString());
        float rot_z = float.Parse(ExtensionMethods.GetHashtable(camera_setting, "rotation")["z"].ToString());
        SceneDataController.Instance.cameraset_type = ExtensionMethods.GetHashtable(val, "camerset")["cameraset_type"].ToString();
        SceneDataController.Instance._id = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "camerset"), "_id")["$id"].ToString();

        List<Vector3> pointers = new List<Vector3>();
        pointers.Add(new Vector3(-7, 3, -1));
        pointers.Add(new Vector3(-5, 3, -13));
        pointers.Add(new Vector3(14, 3, -5));
        pointers.Add(new Vector3(6, 3, 5));
        SceneDataController.Instance.pointers = pointers;
        SceneDataController.Instance.high = 2;
        SceneDataController.Instance.scale = 1;

        float far;
        if (camera_setting.ContainsKey("far_clip") && camera_setting["far_clip"].ToString() != string.Empty)
        {
            far = float.Parse(camera_setting["far_clip"].ToString())/1000;
        }
        else
        {
            far = 50;
        }

        float near;
        if (camera_setting.ContainsKey("near_clip") && camera_setting["near_clip"].ToString() != string.Empty)
        {
            near = float.Parse(camera_setting["near_clip"].ToString())/1000;
        }
        else
        {
            near = 0.1f;
        }

        SceneDataController.Instance.cameraData = new CameraData
        {
            far= far,
            near= near,
            fov = float.Parse(camera_setting["fov"].ToString()),
            position = new Vector3(x, z, y),
            rotation = Quaternion.Euler(90 - rot_x, -1 * rot_z, -1 * rot_y)
        };

    }

    /// <summary>
    /// 加载本地照片
    /// </summary>
    /// <param name="path">地址</param>
    /// <returns></returns>
    IEnumerator LoadLocalTexture(string path)
    {
        Debug.Log("-----LoadLocalTexture begin----" + path);
        string url = "file://" + path;
        WWW www = new WWW(url);

        while (!www.isDone)
        {
            yield return null;
        }
        if (www.error != null)
        {
            Debug.Log("ERR:" + www.error);
            // No photo: the warning, whose return hands back to the host, instead of marking a
            // placeholder.
            Instantiate(Resources.Load("Prefabs/Panel_Warning"), UIRoot.Instance.transform);
            if (UIRoot.Instance.LoadingImage)
            {
                UIRoot.Instance.LoadingImage.gameObject.SetActive(false);
            }
            yield break;
        }
        SceneDataController.Instance.background = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        if (SceneDataController.Instance.dic_Background.ContainsKey(path))
        {
            SceneDataController.Instance.dic_Background[path] = SceneDataController.Instance.background;
        }
        else
        {
            SceneDataController.Instance.dic_Background.Add(path, SceneDataController.Instance.background);
        }
        DoFinish();
        StartCoroutine(LoadScene(1));
    }
    public float f = 0.0f;
    private float f1;
    private float f2;
    /// <summary>
    /// 加载图片
    /// </summary>
    /// <param name="path">路径</param>
    /// <returns></returns>
    IEnumerator LoadTexture(string path)
    {
        string url = GetTheHttp(path, 2048);
        Debug.Log(url);
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
        request.timeout = 10;
        yield return request.SendWebRequest();
        if (request.error != null)
        {
            Debug.Log(request.error);
            Instantiate(Resources.Load("Prefabs/Panel_Warning"), UIRoot.Instance.transform);
            if (UIRoot.Instance.LoadingImage)
            {
                UIRoot.Instance.LoadingImage.gameObject.SetActive(false);
            }
        }
        else
        {
            Texture2D texture = DownloadHandlerTexture.GetContent(request);

            int width = texture.width;
            int height = texture.height;

            SceneDataController.Instance.background = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            if (SceneDataController.Instance.dic_Background.ContainsKey(path))
            {
                SceneDataController.Instance.dic_Background[path] = SceneDataController.Instance.background;
            }
            else
            {
                SceneDataController.Instance.dic_Background.Add(path, SceneDataController.Instance.background);
            }
            DoFinish();
            StartCoroutine(LoadScene(2));
        }
    }
    public AsyncOperation async;
    public IEnumerator LoadScene(int SceneIndex)
    {
        Debug.Log("--------DataManager LoadScene----------" + SceneIndex);
        async = SceneManager.LoadSceneAsync(SceneIndex);
        async.allowSceneActivation = false;
        yield return async;
    }
    /// <summary>
    /// 加载orderfromtype的标牌
    /// </summary>
    /// <param name="house_option">key</param>
    /// <returns></returns>
    public List<SubMaxFile> LoadSign(string house_option)
    {
        List<SubMaxFile> datas = new List<SubMaxFile>();
        if (ExtensionMethods.GetHashtable(val, "house_option").Contains(house_option))
        {
            Hashtable swatches = ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(ExtensionMethods.GetHashtable(val, "house_option"), house_option), "sub_max_file");
            string index = dic_Wall_Floor_Curtain[house_option];
            foreach (string key in swatches.Keys)
            {
                bool isDefault = false;
                if (key == index)
                {
                    isDefault = true;
                }
                string icon = ExtensionMethods.GetHashtable(swatches, key)["icon"] as string;
                string name = ExtensionMethods.GetHashtable(swatches, key)["name"] as string;
                datas.Add(new SubMaxFile { icon = icon, name = name, index = key, isDefault = isDefault });
            }
            return datas;
        }
        else
        {
            return null;
        }
    }

    public void addUserPhoto(Action<object> _callback)
    {
        SceneDataController sceneData = SceneDataController.Instance;
        Hashtable val = new Hashtable();
        val["cameraset_type"] = SceneDataController.Instance.cameraset_type;
        val["user_id"] = user_id;
        val["width"] = Screen.width;
        val["height"] = Screen.height;
        Hashtable camera = new Hashtable();
        camera["fov"] = sceneData.cameraData.fov;
        camera["near"] = sceneData.cameraData.near * 1000;
        camera["far"] = sceneData.cameraData.far * 1000;
        camera["position"] = CameraSettingData.Instance.ConvertPositionL2R(sceneData.cameraData.position);
        Vector3 euler = sceneData.cameraData.rotation.eulerAngles;
        camera["rotation"] = CameraSettingData.Instance.ConvertRotationL2R(new Vector3(90 - euler.x, euler.y, euler.z));
        val["camera"] = camera;
        Hashtable perspective = new Hashtable();
        perspective["proportion"] = sceneData.scale;
        Hashtable position = new Hashtable();
        position["x"] = 0;
        position["y"] = 0;
        position["z"] = 0;
        perspective["position"] = position;
        if (SceneDataController.Instance.cameraset_type != "6")
        {
            Hashtable rotation = new Hashtable();
            rotation["x"] = 0;
            rotation["y"] = MeshController.Instance.g1.transform.root.eulerAngles.y * -1;
            rotation["z"] = 0;
            perspective["rotation"] = rotation;
        }
        Hashtable point = new Hashtable();
        {
            Hashtable item = new Hashtable();
            item["x"] = sceneData.pointers[0].x * 1000;
            item["y"] = sceneData.pointers[0].z * 1000;
            point["1"] = item;
        }
        {
            Hashtable item = new Hashtable();
            item["x"] = sceneData.pointers[1].x * 1000;
            item["y"] = sceneData.pointers[1].z * 1000;
            point["2"] = item;
        }
        {
            Hashtable item = new Hashtable();
            item["x"] = sceneData.pointers[2].x * 1000;
            item["y"] = sceneData.pointers[2].z * 1000;
            point["3"] = item;
        }
        {
            Hashtable item = new Hashtable();
            item["x"] = sceneData.pointers[3].x * 1000;
            item["y"] = sceneData.pointers[3].z * 1000;
            point["4"] = item;
        }
        perspective["point"] = point;
        perspective["top"] = (sceneData.pointers[0].y + sceneData.high) * 1000;
        perspective["bottom"] = sceneData.pointers[0].y * 1000;
        val["perspective"] = perspective;
        addUserPhoto(ConvertPicture(SceneDataController.Instance.background.texture), val, (obj) =>
        {
            if (_callback != null)
            {
                _callback(obj);
            }
        });
    }

    void addUserPhoto(byte[] bytes, Hashtable val, Action<object> _callback)
    {
        Hashtable msg = new Hashtable();
        msg["val"] = val;
        msg["cmd"] = "bcamerasettingmax";
        msg["subcmd"] = "addUserPhoto";
        string text = JsonSerializer.Encode(msg);
        Debug.Log("senddata" + text);
        StartCoroutine(IaddUserPhoto(bytes, text, _callback));
    }

    IEnumerator IaddUserPhoto(byte[] bytes, string input, Action<object> _callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("input", input);
        form.AddBinaryData("file", bytes);
        WWW w = new WWW(Connection.GetConnection().serveraddress, form);
        while (!w.isDone)
        {
            yield return null;
        }
        if (w.error != null)
        {
            print(w.error);
        }
        else
        {
            print("IaddUserPhoto return: " + w.text);
            Msg reply = JsonSerializer.Decode<Msg>(w.text);
            SceneDataController.Instance._id = reply.val["$id"].ToString();
            slide_page_id = string.Empty;
        }
        if (_callback != null)
        {
            _callback(w.error);
        }
    }

    public bool itemFinish = true;
    public bool ItemFinish
    {
        get
        {
            return itemFinish;
        }
        set
        {
            itemFinish = value;
        }
    }

    public bool finish = true;
    public bool Finish
    {
        get
        {
            return finish;
        }
        set
        {
            finish = value;
        }
    }

    public Action OnCameraSettingDataFinish;
    private Action OnDownLoadProductsFinish;
    public int all_count;

    public void perfectCameraSettingData()
    {
        StartCoroutine(IEperfectCameraSettingData());
    }

    IEnumerator IEperfectCameraSettingData()
    {
        long startTime = ObnenixUtils.ConvertDateTimeInt(DateTime.Now);
        foreach (ProductItemData productItemData in CameraSettingData.Instance.LoginProductData)
        {
            while (Finish == false || ItemFinish == false)
            {
                yield return null;
            }
            OnPushDta = PushDta;
            Finish = false;
            temp_productItemData = productItemData;
            if (productItemData.type == "sku")
            {
                CreateInterface().getWebSkuInfo((onj) =>
                {
                }, productItemData.id);
            }
            if (productItemData.type == "spu")
            {
                CreateInterface().getarobj((obj) =>
                {

                }, productItemData.id, productItemData.order);
            }
            while (Finish == false || ItemFinish == false)
            {
                yield return null;
            }
        }
        DebugGUIManager.Instance.jiekou = ObnenixUtils.ConvertDateTimeInt(DateTime.Now) - startTime;
        if (OnCameraSettingDataFinish != null)
        {
            OnCameraSettingDataFinish();
            OnCameraSettingDataFinish = null;
        }
    }
    ProductItemData temp_productItemData;
    public Action<string> OnPushDta;

    void PushDta(string type)
    {
        OnPushDta = null;
        if (type == "sku")
        {
            Hashtable files = ExtensionMethods.GetHashtable(hashtable_sku, "obj_files");
            // A sku without model files still has its size read and ends the wait.
            if (files == null)
            {
                files = new Hashtable();
            }
            foreach (object s in files.Keys)
            {

                if (files[s].GetType() == typeof(Hashtable))
                {
                    Hashtable product = (Hashtable)files[s];
                    OBJFILE oBJFILE = new OBJFILE(product);
                    temp_productItemData.OBJFILES.Add(oBJFILE);
                }
            }
            Hashtable size = ExtensionMethods.GetHashtable(hashtable_sku, "size");
            float size_x = System.Convert.ToSingle(size["x"].ToString());
            float size_y = System.Convert.ToSingle(size["y"].ToString());
            float size_z = System.Convert.ToSingle(size["z"].ToString());
            temp_productItemData.Size = new Vector3(size_x, size_y, size_z);

            finish = true;
        }

        if (type == "spu")
        {
            Hashtable platforms = ExtensionMethods.GetHashtable(hashtable_spu, "platforms");
            foreach (object s in platforms.Keys)
            {
                if (platforms[s].GetType() == typeof(Hashtable))
                {
                    Hashtable product = (Hashtable)platforms[s];
                    string units_id = string.Empty;
                    string sku_id = string.Empty;
                    string material_id = string.Empty;
                    float width = 50;
                    float weight = 50;
                    Vector3 pos = Vector3.zero;
                    Vector3 size = Vector3.zero;
                    if (product.ContainsKey("units"))
                    {
                        Hashtable files = ExtensionMethods.GetHashtable(product, "units");
                        foreach (object s1 in files.Keys)
                        {
                            OBJFILE oBJFILE = new OBJFILE(ExtensionMethods.GetHashtable(files, s1));
                            temp_productItemData.OBJFILES.Add(oBJFILE);
                        }
                    }
                }
            }
            Hashtable size1 = ExtensionMethods.GetHashtable(hashtable_spu, "size");
            float size_x = System.Convert.ToSingle(size1["x"]);
            float size_y = System.Convert.ToSingle(size1["y"]);
            float size_z = System.Convert.ToSingle(size1["z"]);
            temp_productItemData.Size = new Vector3(size_x, size_y, size_z);

            finish = true;
        }
    }

    public string GetTheHttp(string path, int size)
    {
        size = size * Screen.width / 2048;
        return loadingHttp + path + "/size/" + size.ToString();
    }

    public string GetTheHttp(string path)
    {
        return loadingHttp + path;
    }

    public byte[] ConvertPicture(Texture2D t)
    {
        return t.EncodeToPNG();
    }
}
