/*
 * Queues product records, shows a placeholder box for each straight away, and loads their meshes.
 * At most ProductsLimit products are in flight at once, and at most Limit mesh files per product.
 * AddData puts items in ProductItemDatas and starts the CheckTask coroutine if none is running.
 * CheckTask starts InitOBJFILE for the entry at activeIndex and then advances. When a product's
 * meshes finish, its callback calls RemoveData, which drops the entry and destroys its
 * placeholder, then decrements activeIndex. Loaded products are added to
 * ProductsController.Instance.products and may become its current product.
 */
using System;
using System.Collections.Generic;
using Obnenix.Utils;
using UnityEngine;
using static ProductsController;

public class ModelPool : MonoBehaviour
{
    /// <summary>
    /// True while a CheckTask loop is still starting items. It stops a second loader from starting
    /// alongside it.
    /// </summary>
    private bool loaderRunning;
    /// <summary>
    /// Number of products started and not yet finished. It is also the queue index of the next
    /// product to start.
    /// </summary>
    private int activeIndex;
    public Dictionary<string, string> cache_models = new Dictionary<string, string>();
    public Dictionary<string, Texture2D> cache_pic = new Dictionary<string, Texture2D>();
    private List<ProductItemData> ProductItemDatas = new List<ProductItemData>();
    /// <summary>
    /// Maximum number of mesh files one product loads at once.
    /// </summary>
    public int Limit = 10;
    public static ModelPool Instance { get; protected set; }
    /// <summary>
    /// One placeholder per uid, kept until that product finishes loading. Adding a uid that is
    /// already present makes Dictionary.Add throw.
    /// </summary>
    public Dictionary<long, GameObject> TheBlueBox = new Dictionary<long, GameObject>();
    /// <summary>
    /// Maximum number of products loading at once.
    /// </summary>
    public int ProductsLimit = 5;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Inserts the item at activeIndex, right after those in flight, so it is the next to start.
    /// </summary>
    public void AddData(ProductItemData productItemData)
    {
        CreateBlueBox(productItemData);
        ProductItemDatas.Insert(activeIndex,productItemData);
        // Set before the start: a load with no mesh files completes inside it and clears the flag.
        if (!loaderRunning)
        {
            loaderRunning = true;
            StartCoroutine(CheckTask());
        }
    }

    public void AddData(List<ProductItemData> productItemDatas)
    {
        // Sorts by ascending OBJFILES count, so items with fewer mesh files start first.
        productItemDatas.Sort(
            (left,right) =>
            {
                if (left.OBJFILES.Count > right.OBJFILES.Count)
                {
                    return 1;
                }
                else if(left.OBJFILES.Count==right.OBJFILES.Count)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
        });
        CreateBlueBox(productItemDatas);//放小蓝盒子
        // The sorted list becomes the queue behind the items still queued or loading (moved to its
        // front, so activeIndex still counts those in flight); the caller's list is then held and
        // changed here.
        productItemDatas.InsertRange(0, ProductItemDatas);
        ProductItemDatas.Clear();
        ProductItemDatas = productItemDatas;
        // Set before the start: a load with no mesh files completes inside it and clears the flag.
        if (!loaderRunning)
        {
            loaderRunning = true;
            StartCoroutine(CheckTask());
        }
    }

    public void RemoveData(long uid)
    {
        // An uid with no placeholder makes the TheBlueBox lookup in DestroyBlueBox throw
        // KeyNotFoundException.
        ProductItemDatas.Remove(ProductItemDatas.Find(s => s.uid == uid));
        DestroyBlueBox(uid);
        // loaderRunning is cleared when the queue empties so the next add starts a new loader.
        if (ProductItemDatas.Count == 0) loaderRunning = false;
    }

    private void DestroyBlueBox(long uid)
    {
        var _obj = TheBlueBox[uid];
        TheBlueBox.Remove(uid);
        Destroy(_obj);
    }
    
    private System.Collections.IEnumerator CheckTask()
    {
        // Start time, used for the elapsed value stored in DebugGUIManager once every load has
        // finished.
        var startTime = ObnenixUtils.ConvertDateTimeInt(DateTime.Now);
        // Each InitOBJFILE runs as its own coroutine, so this loop waits only while ProductsLimit
        // loads are in flight.
        while (ProductItemDatas.Count > 0 && activeIndex < ProductItemDatas.Count)
        {
            StartCoroutine(InitOBJFILE(ProductItemDatas[activeIndex], (uid) =>
            {
                RemoveData(uid);
                // Runs after RemoveData, so later entries have shifted down one place. For
                // example, with queue [A,B,C] and activeIndex 2, A finishing leaves [B,C] with
                // activeIndex 1, which points at C, the next unstarted entry.
                activeIndex -= 1;
            }));
            activeIndex += 1;
            while (activeIndex >= ProductsLimit) yield return null;
        }
        // Every queued item is started: an item added from here on needs a new loader.
        loaderRunning = false;

        while (activeIndex > 0) yield return null;
        yield return null;
        // Stores the time from this loader's start until no loads remain.
        DebugGUIManager.Instance.shilihua = ObnenixUtils.ConvertDateTimeInt(DateTime.Now) - startTime;
    }

    /// <summary>
    /// Spawns the Cube resource with position divided by 1000 and Y and Z swapped; for example,
    /// model_Position (1500, 200, 3000) becomes (1.5, 3.0, 0.2). The Z and Y angles are negated. It
    /// then adds one CreateModel child per OBJFILES entry, waits until each reports back, calls
    /// _callback with the uid and enables the mesh renderers.
    /// </summary>
    private System.Collections.IEnumerator InitOBJFILE(ProductItemData productItemData, Action<long> _callback)
    {
        int running = 0; //当前执行个数，
        GameObject _gameObject = Instantiate(Resources.Load<GameObject>("Cube"),
            new Vector3(productItemData.model_Position.x / 1000.0f,
                productItemData.model_Position.z / 1000.0f,
                productItemData.model_Position.y / 1000.0f),
            Quaternion.Euler(new Vector3(
                productItemData.model_angle.x,
                productItemData.model_angle.z * -1,
                productItemData.model_angle.y * -1)));
        _gameObject.name = productItemData.id.ToString();
        SetColliderSize(_gameObject, productItemData);

        ProductsController.Instance.products.Add(_gameObject.transform);
        // sourceIndex 1 marks the item to select. It is selected and highlighted before loading,
        // then set as current again once loaded.
        if (productItemData.sourceIndex == 1)
        {
            ProductsController.Instance.CurrentProduct = _gameObject.transform;
            ProductsController.Instance.CurrentProduct.GetComponent<ProductHighlightingController>().HighlightingOn();
        }

        _gameObject.GetComponent<ProductsInfo>().productItemData = productItemData;
        foreach (var item in productItemData.OBJFILES)
        {
            running++;
            GameObject go = new GameObject(item.ValidData.objfile);
            go.transform.SetParent(_gameObject.transform, false);
            // The loader's callback decrements running. The loop pauses while Limit files are
            // loading.
            go.AddComponent<CreateModel>().LoadModel(item, (name) => { running--; });
            while (running >= Limit) yield return null;
        }

        while (running > 0) yield return null;
        // Removes the queue entry and its placeholder. The renderers below are enabled in the same
        // frame.
        _callback(productItemData.uid);
        for (int i = 0; i < _gameObject.transform.childCount; i++)
        {
            // Assumes each mesh child has the nested child path set up by the model loader; one
            // whose download failed has none.
            if (_gameObject.transform.GetChild(i).childCount > 0)
                _gameObject.transform.GetChild(i).GetChild(0).GetChild(0).GetComponent<MeshRenderer>().enabled = true;
        }

        if (productItemData.sourceIndex == 1)
        {
            ProductsController.Instance.CurrentProduct = _gameObject.transform;
        }
    }

    /// <summary>
    /// Sizes the product's BoxCollider from productItemData.Size (mm, Y and Z swapped).
    /// </summary>
    public static void SetColliderSize(GameObject _gameObject, ProductItemData productItemData)
    {
        // Type 1 boxes are centred half the depth behind the pivot on local Z. Type 0 boxes are
        // centred half the height above the pivot; for example, Size (800, 600, 2000) gives size
        // (0.8, 2.0, 0.6) and centre (0, 1.0, 0). Other types keep the prefab's collider.
        if (productItemData.productsType == 1)
        {
            _gameObject.GetComponent<BoxCollider>().size = new Vector3(
                productItemData.Size.x / 1000.0f,
                productItemData.Size.z / 1000.0f,
                productItemData.Size.y / 1000.0f);
            _gameObject.GetComponent<BoxCollider>().center = new Vector3(0, 0, productItemData.Size.y / -2000.0f);
        }
        else if (productItemData.productsType == 0)
        {
            _gameObject.GetComponent<BoxCollider>().size = new Vector3(
                productItemData.Size.x / 1000.0f,
                productItemData.Size.z / 1000.0f,
                productItemData.Size.y / 1000.0f);
            _gameObject.GetComponent<BoxCollider>().center = new Vector3(0, productItemData.Size.z / 2000.0f, 0);
        }
    }

    private void CreateBlueBox(List<ProductItemData> productItems)
    {
        foreach (var productItem in productItems)
        {
            CreateBlueBox(productItem);
        }
    }

    /// <summary>
    /// Placed like the loaded product. Its child is sized and offset to match the collider
    /// SetColliderSize gives that type, and other types keep the prefab's child as it is.
    /// </summary>
    private void CreateBlueBox(ProductItemData item)
    {
        GameObject _gameObject;
        if (item.productsType == 1)
        {
            _gameObject = Instantiate(Resources.Load<GameObject>("BlueCube"), 
                new Vector3(item.model_Position.x / 1000.0f,item.model_Position.z / 1000.0f,
                    item.model_Position.y / 1000.0f),
                Quaternion.Euler(new Vector3(item.model_angle.x, item.model_angle.z * -1,
                    item.model_angle.y * -1)));
            _gameObject.transform.GetChild(0).localPosition = new Vector3(0, 0, item.Size.y / -2000.0f);
            _gameObject.transform.GetChild(0).localScale = new Vector3(item.Size.x / 1000.0f,
                                                                item.Size.z / 1000.0f,
                                                                item.Size.y / 1000.0f);
        }
        else if (item.productsType == 0)
        {
            _gameObject = Instantiate(Resources.Load<GameObject>("BlueCube"),
                new Vector3(item.model_Position.x / 1000.0f, item.model_Position.z / 1000.0f,
                    item.model_Position.y / 1000.0f),
                Quaternion.Euler(new Vector3(item.model_angle.x,item.model_angle.z * -1,
                    item.model_angle.y * -1)));
            _gameObject.transform.GetChild(0).localPosition = new Vector3(0, item.Size.z / 2000.0f, 0);
            _gameObject.transform.GetChild(0).localScale = new Vector3(item.Size.x / 1000.0f,
                                                                item.Size.z / 1000.0f,
                                                                item.Size.y / 1000.0f);
        }
        else
        {
            _gameObject = Instantiate(Resources.Load<GameObject>("BlueCube"),
                new Vector3(item.model_Position.x / 1000.0f, item.model_Position.z / 1000.0f, item.model_Position.y / 1000.0f),
                Quaternion.Euler(new Vector3(item.model_angle.x, item.model_angle.z * -1, item.model_angle.y * -1)));
        }
        TheBlueBox.Add(item.uid, _gameObject);
    }
}
