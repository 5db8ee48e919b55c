using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 资源管理: downloads the products' files from the file server (DataManager.loadingHttp) once,
/// keeps pictures as textures in MTextures and model files under localPath, keeps the download
/// record of the products whose files are all here, and builds a product from its cached files.
/// </summary>
public class ResourceManager
{
    private static ResourceManager instance;
    public static ResourceManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ResourceManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// 方案名称: the name last typed in the save dialog, offered again the next time.
    /// </summary>
    public string saveName { get; set; }

    /// <summary>
    /// 本地保存目录, ending in a separator so a file name can be appended.
    /// </summary>
    public string localPath
    {
        get
        {
            string path = Application.persistentDataPath + "/";
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// 下载记录: product id → what its record line holds after the first '|' (the product data as
    /// JSON, or its type).
    /// </summary>
    public Dictionary<string, string> CatchProduct = new Dictionary<string, string>();

    /// <summary>
    /// 已下载的图片, keyed by the path given to LoadFile.
    /// </summary>
    public Dictionary<string, Texture2D> MTextures = new Dictionary<string, Texture2D>();

    private Dictionary<string, List<Action<string>>> loading = new Dictionary<string, List<Action<string>>>();
    private MStartCoroutine host;

    private ResourceManager()
    {
        saveName = string.Empty;
    }

    private string DownLoadDataPath
    {
        get { return localPath + "DownLoadData.txt"; }
    }

    /// <summary>
    /// Reads the download record into CatchProduct; reading it again gives the same.
    /// </summary>
    public void GetDownLoadData()
    {
        CatchProduct.Clear();
        if (File.Exists(DownLoadDataPath))
        {
            AddDownLoadData(File.ReadAllText(DownLoadDataPath));
        }
    }

    /// <summary>
    /// Appends lines ("id|json" or "id|type") to the download record.
    /// </summary>
    public void WriteDownLoadData(string line)
    {
        File.AppendAllText(DownLoadDataPath, line);
        AddDownLoadData(line);
    }

    private void AddDownLoadData(string text)
    {
        foreach (string item in text.Split('\n'))
        {
            string line = item.TrimEnd('\r');
            if (line.Trim().Length == 0)
            {
                continue;
            }
            int i = line.IndexOf('|');
            if (i < 0)
            {
                CatchProduct[line] = string.Empty;
            }
            else
            {
                CatchProduct[line.Substring(0, i)] = line.Substring(i + 1);
            }
        }
    }

    /// <summary>
    /// Downloads loadingHttp + path unless it is here already; done(path) is called in every case,
    /// also when the download failed. Pictures end up in MTextures[path], the other types as a file
    /// under localPath.
    /// </summary>
    public void LoadFile(string path, ResourceType type, Action<string> done)
    {
        if (IsPicture(type) ? MTextures.ContainsKey(path) : File.Exists(GetLocalFile(path)))
        {
            done(path);
            return;
        }
        string key = (IsPicture(type) ? "image|" : "file|") + path;
        // A file already on its way is not fetched twice; its callbacks wait for the same download.
        if (loading.ContainsKey(key))
        {
            loading[key].Add(done);
            return;
        }
        MonoBehaviour runner = Host;
        loading.Add(key, new List<Action<string>> { done });
        runner.StartCoroutine(IELoadFile(path, type, key));
    }

    private IEnumerator IELoadFile(string path, ResourceType type, string key)
    {
        WWW www = new WWW(DataManager.Instance.loadingHttp + path);
        while (!www.isDone)
        {
            yield return null;
        }
        if (string.IsNullOrEmpty(www.error))
        {
            try
            {
                if (IsPicture(type))
                {
                    MTextures[path] = www.texture;
                }
                else
                {
                    File.WriteAllBytes(GetLocalFile(path), www.bytes);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        else
        {
            Debug.Log("ResourceManager LoadFile " + path + " : " + www.error);
        }
        List<Action<string>> calls = loading[key];
        loading.Remove(key);
        foreach (Action<string> call in calls)
        {
            try
            {
                call(path);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    private static bool IsPicture(ResourceType type)
    {
        return type == ResourceType.Image || type == ResourceType.ImageZip;
    }

    /// <summary>
    /// Where a downloaded model file is kept: its name under localPath.
    /// </summary>
    private string GetLocalFile(string path)
    {
        string name = path;
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            name = name.Replace(c, '_');
        }
        return localPath + name;
    }

    /// <summary>
    /// The object the downloads run on; it lives across scenes.
    /// </summary>
    private MStartCoroutine Host
    {
        get
        {
            if (host == null)
            {
                GameObject go = new GameObject("ResourceManager");
                Object.DontDestroyOnLoad(go);
                host = go.AddComponent<MStartCoroutine>();
            }
            return host;
        }
    }

    /// <summary>
    /// 创建物品: the product as ModelPool lays it out in the room view: on the layer
    /// ProductsController selects objects on, a Rigidbody, ModelPool's collider, and one child per
    /// OBJFILE whose model CreateModel loads (pictures downloaded here are in ModelPool's cache for
    /// it) and that shows once loaded.
    /// </summary>
    public GameObject CreateProductModel(ProductItemData productItemData)
    {
        GameObject product = new GameObject(productItemData.id);
        if (ProductsController.Instance != null)
        {
            int mask = ProductsController.Instance.objectLayer;
            for (int i = 0; i < 32; i++)
            {
                if ((mask & (1 << i)) != 0)
                {
                    product.layer = i;
                    break;
                }
            }
        }
        Rigidbody rigidbody = product.AddComponent<Rigidbody>();
        rigidbody.useGravity = false;
        rigidbody.isKinematic = true;
        product.AddComponent<BoxCollider>();
        ModelPool.SetColliderSize(product, productItemData);

        foreach (OBJFILE item in productItemData.OBJFILES)
        {
            Texture2D tex;
            if (item.ValidData.picfile != null && MTextures.TryGetValue(item.ValidData.picfile, out tex))
            {
                ModelPool.Instance.cache_pic[item.ValidData.picfile] = tex;
            }
            GameObject unit = new GameObject(item.ValidData.objfile);
            unit.transform.SetParent(product.transform, false);
            unit.AddComponent<CreateModel>().LoadModel(item, (pic) =>
            {
                foreach (MeshRenderer mr in unit.GetComponentsInChildren<MeshRenderer>(true))
                {
                    mr.enabled = true;
                }
            });
        }
        return product;
    }
}
