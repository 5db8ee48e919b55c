// Start-up and loading into the saved design, a design with an AR layout, the catalogue panel and the main
// menu, driven through the start (example/) against the backend stand-in.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obnenix.Global;
using Obnenix.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using WeldadexExample;
using Xunit;

public class StartupCatalogueTests : JobTest
{
    static int Scene { get { return SceneManager.GetActiveScene().buildIndex; } }

    /// <summary>Runs frames until the room view has opened with the catalogue data; returns the highest
    /// loading percent the app counted on the way.</summary>
    int OpenRoomView()
    {
        int most = 0;
        Until(() =>
        {
            most = Mathf.Max(most, DataManager.Instance.loadingpercent);
            return Scene == 2 && ProductPanelData.Instance.isInitFinish;
        }, "no room view", 60);
        return most;
    }

    // ---------- start-up and loading, then the saved design ----------

    [Fact]
    public void StartUpReadsHostDataAndConfigLoadsTheCatalogueAndOpensTheSavedDesignAtTheFullPercent()
    {
        Boot();
        bool heldAtNinety = false;
        string shown = null;
        Until(() =>
        {
            LoadingPercent lp = Object.FindObjectOfType<LoadingPercent>();
            AsyncOperation op = DataManager.Instance.async;
            if (op != null && op.progress >= 0.9f && !op.isDone && Scene == 0) heldAtNinety = true;
            if (lp != null) shown = lp.GetComponent<UnityEngine.UI.Text>().text;
            return Scene == 2;
        }, "no room view", 60);
        // the design's products, read from its camera setting as the room view woke (ModelPool empties that list)
        List<ProductItemData> design = new List<ProductItemData>(CameraSettingData.Instance.LoginProductData);
        Assert.True(heldAtNinety, "the room view was not held at 0.9 while the percent climbed");
        Assert.Equal("100%", shown);
        Assert.Null(DataManager.Instance.async);
        Assert.Equal(0, DataManager.Instance.loadingpercent);

        // host data: what GetInterfaceData handed over, and the design it names loaded
        DataManager dm = DataManager.Instance;
        Assert.Equal(new[] { "2", "user-1", "user-1", "edit", "page-t1" }, new[] { dm.SceneIndex.ToString(), dm.uid, dm.user_id, dm.type, dm.slide_page_id });
        Assert.Equal(Settings.Resolve("photo.png"), dm.textureBytes);
        Assert.Equal("cam-t1", SceneDataController.Instance._id);
        Assert.Null(Player.Find("Panel_Warning"));
        // config: src/Resources/config.json (connection type 0: the intranet server)
        GlobalData gd = GlobalData.GetOne();
        Assert.Equal("Weldadex", gd.m_config.GameName);
        Assert.Equal("http://127.0.0.1:8765/", gd.getServerAddress()[0]);

        // catalogue data for both modules (C2 first, then C1, which stays selected)
        Until(() => ProductPanelData.Instance.isInitFinish, "catalogue data not loaded");
        ProductPanelData pd = ProductPanelData.Instance;
        Assert.Equal(new[] { "C1", "C2" }, pd.CategoryList.Keys.OrderBy(k => k));
        Assert.Equal("C1", pd.GetTypeValue(CategoryType.Module));
        Assert.Equal(21, ((System.Collections.ArrayList)pd.hashtable_products["list"]).Count);
        Assert.Equal(4, pd.CategoryList["C1"][CategoryType.Brand].Count); // 全部 + three brands
        Assert.Equal("Armchairs", pd.Map_Category_Name["sofa_single"]);
        Assert.Equal("living_sofa", pd.Map_Category_ParentCategory["sofa_single"]);
        Assert.Equal("Pendants", pd.Map_Category_Name["pendant"]);

        // the saved design: camera, menu, and each product with its models read from OBJ text
        Until(RoomViewTests.Loaded, "products not loaded", 60);
        Assert.True(Vector3.Distance(SceneDataController.Instance.cameraData.position, Camera.main.transform.position) < 1e-3f);
        Assert.NotNull(Player.Find("Panel_Menu"));
        Assert.NotEmpty(design);
        Assert.Equal(design.Select(d => d.id).OrderBy(id => id), ProductsController.Instance.products.Select(p => p.name).OrderBy(id => id));
        foreach (Transform p in ProductsController.Instance.products)
        {
            MeshFilter[] meshes = p.GetComponentsInChildren<MeshFilter>();
            Assert.Equal(p.GetComponent<ProductsInfo>().productItemData.OBJFILES.Count, meshes.Length);
            Assert.All(meshes, mf => Assert.True(mf.sharedMesh.vertices.Length >= 8, p.name + " has an empty model"));
        }
    }

    [Fact]
    public void TheNextStartReadsTheLocalSaveAndSkipsTheFirstStartsSync()
    {
        // local save: the first start finds no sync pack, marks its files written and saves that
        Boot();
        Assert.Equal(0, GlobalData.GetOne().bFilesOver);
        Until(() => GlobalData.GetOne().bFilesOver == 1, "the first start's sync did not end");
        string folder = Settings.DataFolder;
        Do("quit");
        Boot(edit: s => s.DataFolder = folder);
        // read back at once from PLS.bin: no sync coroutine to wait for
        Assert.Equal(1, GlobalData.GetOne().bFilesOver);
        Assert.True(ObnenixLocalSave.Instance().getBool("LocalFileGetState"));
    }

    [Fact]
    public void AFirstStartWhoseBundledPackCannotBeWrittenLocallyIsNotMarkedWritten()
    {
        Boot(edit: s =>
        {
            string assets = Path.Combine(s.DataFolder, "app", Application.identifier, "assets", "SyncFiles");
            Directory.CreateDirectory(assets);
            File.WriteAllText(Path.Combine(assets, "pack.zip"), "pack");
            // a folder where the pack is to be written: the write fails
            Directory.CreateDirectory(Path.Combine(s.DataFolder, "Android", "data", Application.identifier, "files", "pack.zip"));
        });
        Until(() => GlobalData.GetOne().bFilesOver == 1, "the first start's sync did not end");
        Assert.False(ObnenixLocalSave.Instance().hasKey("LocalFileGetState"));
    }

    [Fact]
    public void AnUnknownDesignShowsTheWarningWhoseReturnHandsBackToTheHost()
    {
        Boot(edit: s => s.Interface.slide_page_id = "no-such-page");
        Until(() => Player.Find("Panel_Warning") != null, "no warning for the backend's error code");
        Assert.Same(UIRoot.Instance.transform, Player.Find("Panel_Warning").transform.parent);
        Assert.False(UIRoot.Instance.LoadingImage.gameObject.activeSelf);
        Do("frames 5");
        Assert.Equal(0, Scene);
        Assert.Null(DataManager.Instance.async);

        Do("click Panel_Warning/Panel/Button_Return");
        Assert.True(Player.Activity.IsFinished);
        Assert.Equal(string.Empty, Player.Activity.LastDesignScheme);
    }

    [Fact]
    public void WithoutABackendTheWarningShowsAndItsReturnHandsBackToTheHost()
    {
        Boot();
        Obnenix.Url.Connection.GetConnection().serveraddress = "http://127.0.0.1:" + WeldadexServer.Backend.FreePort() + "/";
        Until(() => Player.Find("Panel_Warning") != null, "no warning for a failed request");
        Do("click Panel_Warning/Panel/Button_Return");
        Assert.True(Player.Activity.IsFinished);
        Assert.Equal(string.Empty, Player.Activity.LastDesignScheme);
    }

    [Fact]
    public void TheDownloadRecordReadAtStartMarksThoseProductsTilesForAR()
    {
        Boot(edit: s =>
        {
            string files = Path.Combine(s.DataRoot, "Android", "data", Application.identifier, "files");
            Directory.CreateDirectory(files);
            File.WriteAllText(Path.Combine(files, "DownLoadData.txt"), "p101|{\"id\":\"p101\"}\r\np103|spu\n\n");
        });
        OpenRoomView();
        Assert.Equal(new[] { "p101", "p103" }, ResourceManager.Instance.CatchProduct.Keys.OrderBy(k => k));
        Assert.Equal("spu", ResourceManager.Instance.CatchProduct["p103"]);

        OpenCatalogue();
        foreach (ProductItem tile in Tiles())
        {
            bool recorded = tile.productItemData.id == "p101" || tile.productItemData.id == "p103";
            Assert.Equal(recorded, tile.Button_AR.gameObject.activeSelf);
            Assert.Equal(recorded, tile.ObjFileLoadFinish);
        }
    }

    // ---------- a saved design with an AR layout (camera-set type 2) ----------

    [Fact]
    public void AnArLayoutDesignTakesItsRoomAndBackgroundFromTheArLayout()
    {
        Boot(edit: s => s.Interface.slide_page_id = "page-t2");
        Until(() => Scene == 2 && GameObject.Find("Down") != null, "no room view", 60);
        SceneDataController sd = SceneDataController.Instance;
        Assert.Equal("2", sd.cameraset_type);
        // arlayout.perspective: corners (mm, y as depth), bottom 0, top 2600
        Vector3[] corners = { new Vector3(2, 0, 0), new Vector3(2, 0, 4), new Vector3(-2, 0, 4), new Vector3(-2, 0, 0) };
        Assert.Equal(4, sd.pointers.Count);
        foreach (Vector3 c in corners) Assert.Contains(sd.pointers, p => Vector3.Distance(p, c) < 1e-4f);
        Assert.Equal(2.6f, sd.high, 4);
        Assert.Equal(2.6f, GameObject.Find("Up").GetComponent<MeshFilter>().sharedMesh.vertices[0].y, 4);
        // the background is arlayout.filesrc (photo_t2.png, 32x24), not a hard_background swatch set
        byte[] png = File.ReadAllBytes(Path.Combine(Repo, "stubs", "Server", "data", "files", "photo_t2.png"));
        Texture2D expected = new Texture2D(2, 2);
        expected.LoadImage(png);
        Assert.Equal(new[] { expected.width, expected.height }, new[] { sd.background.texture.width, sd.background.texture.height });
        Assert.Same(sd.background, GameObject.Find("Image_Background").GetComponent<UnityEngine.UI.Image>().sprite);
        // no house options: the menu without scene adjust
        Assert.False(sd.canAdjustBackground);
        Assert.NotNull(Player.Find("Panel_ThreeButtons"));
        Assert.Null(Player.Find("Panel_FourButtons"));
    }

    // ---------- the catalogue panel ----------

    static List<ProductItem> Tiles()
    {
        GameObject content = Player.Find("ScrollRect_Product/Viewport/Content");
        return content == null ? new List<ProductItem>() : content.GetComponentsInChildren<ProductItem>().Where(t => t != null).ToList();
    }

    static string[] Ids() { return Tiles().Select(t => t.productItemData.id).ToArray(); }

    void OpenCatalogue()
    {
        Do("click Button_AddProduct");
        Until(() => Tiles().Count >= 21 && Tiles().All(t => t.image.sprite != null), "the first page's tiles with pictures");
        Do("frames 25");
    }

    void WaitForList(int count, string what)
    {
        Until(() => Player.Find("LoadPanel") == null && Tiles().Count == count, what + ": " + string.Join(",", Ids()));
        Do("frames 3");
        Assert.Equal(count, Tiles().Count);
    }

    static readonly string[] C1 = Enumerable.Range(101, 24).Select(i => "p" + i).ToArray();

    [Fact]
    public void CatalogueShowsEachProductOnceWithItsPictureLoadsTheNextPageAtTheEndAndHandsTheChosenOneOn()
    {
        Boot();
        OpenRoomView();
        OpenCatalogue();
        // the first page of C1, each product once, with its picture from the file server
        Assert.Equal(C1.Take(21), Ids());
        foreach (ProductItem tile in Tiles())
        {
            Assert.False(tile.zhanwei.activeSelf, tile.productItemData.id + " still shows the placeholder");
            Assert.Equal(tile.productItemData.name, tile.tname.text);
        }
        Do("scroll ScrollRect_Product");
        WaitForList(24, "the second page not appended");
        Assert.Equal(C1, Ids());

        // a tile's first tap fetches its model list (sku: getWebSkuInfo), the second chooses it
        ProductItem sku = Tiles().First(t => t.productItemData.id == "p101");
        Do("click Oslo armchair");
        Until(() => sku.OBJFILESInitFinish, "no model list for the sku");
        Assert.Equal(new[] { "p101_1.obj" }, sku.productItemData.OBJFILES.Select(f => f.ValidData.objfile));
        Assert.Equal(new Vector3(800, 850, 900), sku.productItemData.Size);
        Assert.NotNull(Player.Find("ProductPanel"));
        // an spu's model list comes from the units of its platforms (getarobj), with its bom order
        ProductItem spu = Tiles().First(t => t.productItemData.id == "p103");
        Do("click Fjord 3-seat sofa");
        Until(() => spu.OBJFILESInitFinish, "no model list for the spu");
        Assert.Equal(new[] { "p103_1.obj", "p103_2.obj" }, spu.productItemData.OBJFILES.Select(f => f.ValidData.objfile).OrderBy(f => f));
        Assert.NotNull(spu.productItemData.order);
        Assert.NotNull(Player.Find("ProductPanel"));
        Do("click Fjord 3-seat sofa");
        // closed, the chosen tile handed on with OnProductPanelClose (the room view takes its data)
        Assert.Null(Player.Find("ProductPanel"));
        Assert.Same(spu.productItemData, DataManager.Instance.ProductItemData_AR);
    }

    [Fact]
    public void EachFilterRestartsTheListAtItsFirstPageAndPagingWorksAgainAfterAReload()
    {
        Boot();
        OpenRoomView();
        OpenCatalogue();
        Do("scroll ScrollRect_Product");
        WaitForList(24, "the second page");
        string[] linden = { "p102", "p105", "p108", "p112", "p116", "p119", "p123" };
        Do("click Btn_BrandList");
        Do("click Linden");
        WaitForList(7, "brand Linden");
        Assert.Equal(linden, Ids());
        Assert.Equal("Linden", Player.Find("Btn_BrandList/Text").GetComponent<UnityEngine.UI.Text>().text);
        // a category two levels down: everything under living room / sofas, of that brand
        Do("click Btn_FunctionList");
        Do("click Living room");
        Do("click Sofas");
        WaitForList(2, "Linden sofas");
        Assert.Equal(new[] { "p102", "p105" }, Ids());
        Do("click Btn_FunctionList");
        Do("click 全部");
        WaitForList(7, "Linden, all categories");
        // like the other filters, 全部 asks for the first page, not the page after the category's
        string sent = Output.ToString().Split('\n').Last(l => l.Contains("Send Para") && l.Contains("\"productlist\""));
        Assert.Contains("\"page\":0", sent);
        Do("click Btn_ProductCustomList");
        Do("click In stock");
        WaitForList(4, "Linden in stock");
        Assert.Equal(new[] { "p108", "p112", "p116", "p119" }, Ids());
        Do("click Btn_ProductCustomList");
        Do("click 全部");
        WaitForList(7, "Linden, any make-up");

        // back to all brands: the first page again, and the end of the list asks for the second
        Do("click Btn_BrandList");
        Do("click 全部");
        WaitForList(21, "all brands");
        Do("scroll ScrollRect_Product");
        WaitForList(24, "the second page after a reload");
        Assert.Equal(C1, Ids());

        // the ornaments module: its own list, and no make-up filter
        Do("click Btn_Type");
        Do("click 饰品");
        WaitForList(10, "ornaments");
        Assert.All(Ids(), id => Assert.StartsWith("p2", id));
        Assert.True(Player.Find("Btn_ProductCustomList").GetComponent<MToggle>().Disable);
        Assert.Equal("饰品", Player.Find("Btn_Type/Text").GetComponent<UnityEngine.UI.Text>().text);

        // closed with nothing chosen; reopened, the panel starts again from C1's first page
        Do("click Button_Close");
        Assert.Null(Player.Find("ProductPanel"));
        Do("click Button_AddProduct");
        WaitForList(21, "reopened");
        Assert.Equal(C1.Take(21), Ids());
        Assert.Equal("家具", Player.Find("Btn_Type/Text").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void ASkuWithoutModelFilesStillOpensInTheDesignAndIsChosenInTheCatalogue()
    {
        // a backend whose sku reply for the design's coffee table (p106) has no obj_files
        string dir = Path.Combine(Path.GetTempPath(), "weldadex-data-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        foreach (string f in Directory.GetFiles(Path.Combine(Repo, "stubs", "Server", "data"), "*.json"))
            File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        System.Text.Json.Nodes.JsonNode skus = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "skus.json")));
        skus["p106"].AsObject().Remove("obj_files");
        File.WriteAllText(Path.Combine(dir, "skus.json"), skus.ToJsonString());
        using (WeldadexServer.Backend backend = new WeldadexServer.Backend(0, dir))
        {
            Boot();
            Obnenix.Url.Connection.GetConnection().serveraddress = backend.Url;
            // every product of the design comes in, the coffee table without models
            Until(RoomViewTests.Loaded, "products not loaded", 60);
            Assert.Equal(4, ProductsController.Instance.products.Count);
            OpenRoomView();
            OpenCatalogue();
            ProductItem table = Tiles().First(t => t.productItemData.id == "p106");
            Do("click Round coffee table");
            Until(() => table.OBJFILESInitFinish, "the tap on the coffee table did nothing");
            Assert.False(table.DownTip.gameObject.activeSelf);
            Do("click Round coffee table");
            Assert.Null(Player.Find("ProductPanel"));
        }
        Directory.Delete(dir, true);
    }

    // ---------- the main menu (scene 4) ----------

    [Fact]
    public void MainMenuShowsTheCatalogueAndAddModelOpensTheDesignThroughTheLoadingScene()
    {
        Boot("settings-menu.json");
        Until(() => Player.Find("AddModel") != null, "no main menu");
        Do("frames 2");
        Do("click BoxTest");
        // the furniture catalogue, loaded on the tap, with its filters and paging
        WaitForList(21, "no catalogue");
        Assert.Same(UIRoot.Instance.Center, Player.Find("ProductPanel").transform.parent);
        Do("click Btn_FunctionList");
        Do("click Living room");
        Do("click Sofas");
        WaitForList(5, "sofas");
        Do("click Btn_FunctionList");
        Do("click 全部");
        WaitForList(21, "all categories");
        Do("scroll ScrollRect_Product");
        WaitForList(24, "the second page");
        Do("click Button_Close");
        Assert.Null(Player.Find("ProductPanel"));

        Do("click AddModel");
        Until(() => Scene == 5, "no loading scene");
        int most = OpenRoomView();
        // two loading steps (the design, its background), each counted once: 2 x 80/5
        Assert.Equal(32, most);
        Assert.Equal(2, DataManager.Instance.SceneIndex);
        Assert.Equal("cam-t1", SceneDataController.Instance._id);
        Assert.NotNull(Player.Find("Panel_Menu"));
    }

    [Fact]
    public void MainMenuArOpensTheArViewWithoutAProduct()
    {
        Boot("settings-menu.json");
        Until(() => Player.Find("WeldadexAR") != null, "no main menu");
        Do("frames 2");
        Do("click WeldadexAR");
        Until(() => Scene == 3 && Player.Find("ScanGroup") != null, "no AR view scanning");
        Assert.Equal(3, DataManager.Instance.SceneIndex);
        Assert.Equal(string.Empty, DataManager.Instance.ProductItemData_AR.id);
    }
}
