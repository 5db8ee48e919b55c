// The scenes the app loads, by build index (SceneManager.LoadScene/LoadSceneAsync): each with just the
// objects, components, names, layers, tags and references its scripts look up or bind, and the values a
// scene would hold (layer masks, loadingHttp, cameras). Read the scripts for why each one is there.
//   0 Boot        DataManager & co. (DontDestroyOnLoad), the loading percent
//   1 PhotoMark   mark the room on a photo (MeshController, CanvasOverlayEventsController, handles)
//   2 RoomView    the room box, the design's products, menu, product actions, scene adjust
//   3 AR          WeldadexAR with the ARCore device, AR button panels
//   4 MainMenu    WeldadexMain
//   5 Loading     the loading percent while DataManager.Run loads the next scene
using System.Collections.Generic;
using GoogleARCore;
using GoogleARCore.Examples.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static WeldadexExample.B;

namespace WeldadexExample
{
    /// <summary>
    /// Maps each build index and name to a builder through EngineHost.RegisterScene. Scene wraps
    /// every builder: it records the active scene's root objects, runs the build, then raises the
    /// Top anchor of each UIRoot among the new roots. The builders share pieces: Cam for cameras,
    /// Root for the Top and Center anchors, LoadingScreen, IntroducePanel, and ProductHandles with
    /// Products for the product controllers. Within a builder the order of calls matters. Objects
    /// are created before the fields that point to them are set, ProductHandles runs before
    /// Products because Products takes its result, and in PhotoMark the tagged camera exists before
    /// Camera.main is read. Only Boot uses the settings, which its lambda captures.
    /// </summary>
    public static class Scenes
    {
        public static void Register(Settings settings)
        {
            // The lambda captures settings so Boot can read the file server when EngineHost runs
            // it.
            Scene(0, "Boot", () => Boot(settings));
            Scene(1, "PhotoMark", PhotoMark);
            Scene(2, "RoomView", RoomView);
            Scene(3, "AR", AR);
            Scene(4, "MainMenu", MainMenu);
            Scene(5, "Loading", Loading);
        }

        /// <summary>A scene's builder, then the serialized values a saved scene holds (before anything wakes).</summary>
        static void Scene(int index, string name, System.Action build)
        {
            // Nothing is built at registration. The lambda runs whenever EngineHost loads that
            // index.
            EngineHost.RegisterScene(index, name, () =>
            {
                // A snapshot of the roots already in the active scene, taken so that only this
                // build's roots are treated below.
                HashSet<GameObject> before = new HashSet<GameObject>(UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects());
                build();
                List<GameObject> made = new List<GameObject>();
                // Any root missing from the snapshot counts as made by this build, so earlier
                // roots are left alone.
                foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
                    if (!before.Contains(root)) made.Add(root);
                // messages (UIRoot.Top) show over everything else on the canvas
                foreach (GameObject root in made)
                    foreach (UIRoot ui in root.GetComponentsInChildren<UIRoot>(true))
                        if (ui.Top != null) ui.Top.SetAsLastSibling();
            });
        }

        // ---------- shared pieces ----------
        static Camera Cam(string name, GameObject parent, Vector3 position, Vector3 euler, bool main, float fov = 60f)
        {
            GameObject go = Go(name, parent, position, typeof(Camera));
            go.transform.localEulerAngles = euler;
            // Only main cameras get the MainCamera tag, which is what Camera.main finds.
            if (main) go.tag = "MainCamera";
            Camera c = go.GetComponent<Camera>();
            // Every camera starts with a 0.1 to 100 clip range. The AR camera later narrows the
            // near plane to 0.05.
            c.fieldOfView = fov;
            c.nearClipPlane = 0.1f;
            c.farClipPlane = 100f;
            return c;
        }
        static void EventSystemObject() { Go("EventSystem", null, typeof(EventSystem)); }

        /// <summary>UIRoot's anchors: Top (messages), Center (panels); Image is the picture shown over the view.</summary>
        static UIRoot Root(GameObject canvas)
        {
            UIRoot root = canvas.Get<UIRoot>();
            // Top is created before Center, so Center would draw over it. Scene's SetAsLastSibling
            // afterwards reverses that.
            root.Top = Full("Top", canvas).transform;
            root.Center = Full("Center", canvas).transform;
            return root;
        }

        /// <summary>The loading screen: a slider and the percent text (LoadingPercent) over a full-screen image.</summary>
        static void LoadingScreen()
        {
            GameObject canvas = Canvas("Canvas");
            UIRoot root = Root(canvas);
            Image loading = Img("LoadingImage", canvas, 0, 0, 1920, 1080);
            // The loading image covers the screen, and UIRoot keeps it as LoadingImage.
            root.LoadingImage = loading.transform;
            Label("Text_Heading", loading.gameObject, "正在加载", 0, 120);
            Slider slider = Ui("Slider", loading.gameObject, 0, 0, 1200, 40, typeof(Slider)).GetComponent<Slider>();
            // The slider runs from 0 to 100, the same scale as the percent label, which starts at
            // "0%".
            slider.minValue = 0;
            slider.maxValue = 100;
            slider.value = 0;
            // LoadingPercent goes on the percent label and gets this slider as its field.
            LoadingPercent percent = Label("Text_Percent", loading.gameObject, "0%", 0, -80).gameObject.AddComponent<LoadingPercent>();
            percent.slider = slider;
        }

        // ---------- 0 Boot ----------
        static void Boot(Settings settings)
        {
            Cam("Main Camera", null, new Vector3(0, 1, -10), Vector3.zero, true);
            // DataManager keeps itself (DontDestroyOnLoad in Awake); the managers on its object go along.
            GameObject manager = Go("DataManager", null, typeof(DataManager), typeof(LoadingController), typeof(StartCoroutineManager), typeof(DebugGUIManager));
            DataManager dm = manager.GetComponent<DataManager>();
            // The file server's address comes from the settings passed to Register.
            dm.loadingHttp = settings.FileServer;
            // The AR item and the login list start as empty objects rather than null.
            dm.ProductItemData_AR = new ProductItemData();
            dm.LoginProductData = new List<ProductItemData>();
            // A root of its own, separate from DataManager's object.
            Go("SceneDataController", null, typeof(SceneDataController));
            EventSystemObject();
            LoadingScreen();
        }

        // ---------- 5 Loading ----------
        static void Loading()
        {
            // The same camera, event system and loading screen as Boot, without the managers.
            Cam("Main Camera", null, new Vector3(0, 1, -10), Vector3.zero, true);
            EventSystemObject();
            LoadingScreen();
        }

        // ---------- 4 Main menu ----------
        static void MainMenu()
        {
            Cam("Main Camera", null, new Vector3(0, 1, -10), Vector3.zero, true);
            EventSystemObject();
            GameObject canvas = Canvas("Canvas", true, typeof(PanelManager));
            Root(canvas);
            // The main panel goes under Center and fills the screen.
            GameObject panel = Ui("Panel_Main", canvas.GetComponent<UIRoot>().Center.gameObject, 0, 0, 1920, 1080, typeof(Image));
            WeldadexMain main = panel.AddComponent<WeldadexMain>();
            Label("Text_Heading", panel, "Weldadex", 0, 300, 800, 120);
            // Three buttons, 400 wide, stacked at y 100, -20 and -140, 120 apart.
            main.AddModel = Btn("AddModel", panel, "添加模型", 0, 100, 400);
            main.BoxTest = Btn("BoxTest", panel, "商品面板", 0, -20, 400);
            main.WeldadexAR = Btn("WeldadexAR", panel, "AR", 0, -140, 400);
        }

        // ---------- product handles (room view and AR) ----------
        sealed class Handles { public ModelController move, rot, high; }

        /// <summary>The 3D handles around a selected product: lift (Move), turn (Rotate), height line (ShowHigh); hidden until a product is selected.</summary>
        static Handles ProductHandles(Text highText)
        {
            Handles h = new Handles();
            int layer = L(Layers.Handle);
            GameObject move = Go("Handle_Move", null);
            // The arrow is 0.08 by 0.3 by 0.08 with its centre 0.15 up, so it rises from the
            // handle's origin to 0.3. Its own collider is what gets hit.
            GameObject arrow = Box("Arrow", move, new Color(0.11f, 0.88f, 0.97f), new Vector3(0, 0.15f, 0), new Vector3(0.08f, 0.3f, 0.08f));
            arrow.AddComponent<BoxCollider>();
            arrow.layer = layer;
            h.move = arrow.AddComponent<ModelController>();
            h.move.controllerType = ControllerType.Move;

            GameObject rot = Go("Handle_Rotate", null);
            // at the root's origin (ModelController turns about its own screen point), taken by a flat ring
            // around the product, 0.5 to 0.7 from its centre, seen from above and below
            GameObject grip = Go("Grip", rot, typeof(MeshCollider));
            // The ring has 32 segments, each with an inner and an outer vertex (64 in all). Each
            // segment has 4 triangles, or 12 indices, making 384.
            Vector3[] v = new Vector3[64];
            int[] t = new int[384];
            for (int i = 0; i < 32; i++)
            {
                // The angle steps by pi/16, so 32 steps go once round, with each point half a step
                // into its segment. For example, i = 0 lies at pi/32.
                Vector3 d = new Vector3(Mathf.Sin((i + 0.5f) * Mathf.PI / 16), 0, Mathf.Cos((i + 0.5f) * Mathf.PI / 16));
                // Even index i*2 is the inner point at radius 0.5, odd i*2+1 the outer at 0.7,
                // both 0.02 up.
                v[2 * i] = d * 0.5f + new Vector3(0, 0.02f, 0);
                v[2 * i + 1] = d * 0.7f + new Vector3(0, 0.02f, 0);
                // j is the next segment's inner vertex and wraps at the end. For i = 31, j is 0,
                // which closes the ring.
                int j = (i + 1) % 32 * 2;
                // The first two triangles and the last two use the same points in opposite
                // winding, so the ring has faces on both sides. For i = 0 that gives 0,1,3 and
                // 0,3,2, then 0,3,1 and 0,2,3.
                new[] { 2 * i, 2 * i + 1, j + 1, 2 * i, j + 1, j, 2 * i, j + 1, 2 * i + 1, 2 * i, j, j + 1 }.CopyTo(t, 12 * i);
            }
            // The ring mesh is used only by the collider, with no renderer on the grip. What shows
            // is the flat 1.2 by 1.2 RingMesh box, 0.01 up.
            grip.GetComponent<MeshCollider>().sharedMesh = new Mesh { name = "Ring", vertices = v, triangles = t };
            grip.layer = layer;
            h.rot = grip.AddComponent<ModelController>();
            h.rot.controllerType = ControllerType.Rotate;
            GameObject ring = Go("Ring", rot);
            Box("RingMesh", ring, new Color(0.11f, 0.88f, 0.97f), new Vector3(0, 0.01f, 0), new Vector3(1.2f, 0.01f, 1.2f));

            GameObject high = Go("Handle_High", null, typeof(LineRenderer));
            LineRenderer line = high.GetComponent<LineRenderer>();
            // The line has two points, is 0.02 wide and starts disabled. FloorMark is a flat 0.1
            // square at the handle's origin.
            line.positionCount = 2;
            line.widthMultiplier = 0.02f;
            line.material = Mat("Dash", Color.white);
            line.enabled = false;
            Box("FloorMark", high, Color.white, Vector3.zero, new Vector3(0.1f, 0.002f, 0.1f));
            h.high = high.AddComponent<ModelController>();
            h.high.controllerType = ControllerType.ShowHigh;
            h.high.text = highText;

            // All three handles share speed 0.5 and the same handle mask.
            foreach (ModelController m in new[] { h.move, h.rot, h.high })
            {
                m.speed = 0.5f;
                m.layer = M(Layers.Handle);
            }
            // Move and Rotate point at each other's roots, and the height line points at Move's.
            h.move.another = rot;
            h.rot.another = move;
            h.high.another = move;
            // All three roots start hidden until a product is selected.
            move.SetActive(false);
            rot.SetActive(false);
            high.SetActive(false);
            return h;
        }

        /// <summary>The product introduction: 0 a mask that closes it, 1 the content (0 picture, 1 name, 2 brand logo).</summary>
        static GameObject IntroducePanel(GameObject parent)
        {
            GameObject panel = Full("Panal_ProductIntroduce", parent);
            // Created first, the mask is child 0, and it carries ProductIntroduceController.
            Img("Mask", panel, 0, 0, 1920, 1080).gameObject.AddComponent<ProductIntroduceController>();
            GameObject content = Img("Content", panel, 0, 0, 900, 700).gameObject;
            // Made in this order, the picture, name and logo are Content's children 0, 1 and 2.
            Img("Image_Product", content, 0, 80, 500, 500);
            Label("Text_Name", content, string.Empty, 0, -230, 800);
            Img("Image_Logo", content, 0, -300, 200, 99);
            panel.SetActive(false);
            return panel;
        }

        static ProductsController Products(GameObject at, Handles handles, GameObject introduce, GameObject menu, GameObject productPanel,
            Button cancel, Button introduction, Button replace, Button copy, Button delete, ProductItemType tileType)
        {
            ProductsController pc = at.AddComponent<ProductsController>();
            // Starts with an empty list rather than null.
            pc.products = new List<Transform>();
            pc.button_Cancel = cancel;
            pc.button_Introduction = introduction;
            pc.button_Replace = replace;
            pc.button_Copy = copy;
            pc.button_Delete = delete;
            // The three handle controllers go into ProductsController's image_ fields.
            pc.image_Move = handles.move;
            pc.image_Rot = handles.rot;
            pc.image_ShowHigh = handles.high;
            pc.panal_ProductIntroduce = introduce;
            pc.panel_Menu = menu;
            pc.panal_ProductsController = productPanel;
            // Its default sprite comes from BlankSprite.
            pc.defult_Sprite = BlankSprite("defult");
            pc.objectLayer = M(Layers.Products);
            // wallLayer and layerMask_Wall are both built from "Wall", so the two hold the same
            // value.
            pc.wallLayer = M("Wall");
            pc.layerMask_Ground = M("Floor");
            pc.layerMask_Wall = M("Wall");
            pc.layerMask_Ceiling = M("Ceiling");
            // Normal in the room view, DownTip in AR.
            pc.productItemType = tileType;
            return pc;
        }

        // ---------- 2 Room view ----------
        static void RoomView()
        {
            // The camera is 1.5 up and 3 back, pitched 20 degrees down. The UI camera sits 100
            // back and is not tagged main.
            Camera main = Cam("Main Camera", null, new Vector3(0, 1.5f, -3), new Vector3(20, 0, 0), true);
            Camera uiCamera = Cam("UICamera", null, new Vector3(0, 0, -100), Vector3.zero, false);
            GameObject light = Go("Directional Light", null, new Vector3(0, 3, 0));
            light.transform.localEulerAngles = new Vector3(50, -30, 0);

            // The photo behind the room: a canvas of its own (InitScene sets its planeDistance).
            GameObject back = Canvas("Canvas_Background", false);
            Canvas backCanvas = back.GetComponent<Canvas>();
            // Rendered by the main camera at plane distance 50. That is inside the 100 far clip,
            // and any room object nearer than 50 draws in front of the photo.
            backCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            backCanvas.worldCamera = main;
            backCanvas.planeDistance = 50;
            Image background = Img("Image_Background", back, 0, 0, 1920, 1080, false);

            EventSystemObject();
            // The UI: ZheDang checks it for touches on UI; UIRoot's Top/Center hold messages and panels.
            GameObject canvas = Canvas("Canvas", true, typeof(ZheDang), typeof(PanelManager));
            UIRoot root = Root(canvas);
            GameObject center = root.Center.gameObject;

            // Menu: 0 four buttons (scene can be adjusted), 1 three buttons, 2 the no-floor warning.
            GameObject menu = Ui("Panel_Menu", center, 0, 0, 1920, 1080, typeof(MenuButtonsController));
            MenuButtonsController mb = menu.GetComponent<MenuButtonsController>();
            // The four-button and three-button rows share y -470. Four buttons sit at -450 to 450
            // and three at -300 to 300, each 300 apart.
            GameObject four = Ui("Panel_FourButtons", menu, 0, -470, 1200, 120);
            mb.button_Four_SceneAdjust = Btn("Button_SceneAdjust", four, "场景调整", -450, 0);
            mb.button_Four_AddProduct = Btn("Button_AddProduct", four, "添加商品", -150, 0);
            mb.button_Four_EmptyEvery = Btn("Button_EmptyEvery", four, "清空", 150, 0);
            mb.button_Four_SaveAndQuit = Btn("Button_SaveAndQuit", four, "保存并退出", 450, 0);
            GameObject three = Ui("Panel_ThreeButtons", menu, 0, -470, 900, 120);
            mb.button_Three_AddProduct = Btn("Button_AddProduct", three, "添加商品", -300, 0);
            mb.button_Three_EmptyEvery = Btn("Button_EmptyEvery", three, "清空", 0, 0);
            mb.button_Three_SaveAndQuit = Btn("Button_SaveAndQuit", three, "保存并退出", 300, 0);
            Text warning = Label("Text_Warning", menu, "未检测到可放置的位置", 0, 400, 800);
            // The warning has alpha 0, so it is invisible until its colour changes.
            warning.color = new Color(0, 0, 0, 0);
            mb.panal_FourButtons = four;
            mb.panal_ThreeButtons = three;

            // The selected product's actions (shown instead of the menu while a product is selected).
            GameObject product = Ui("Panel_Product", center, 0, -470, 1600, 120);
            Button cancel = Btn("Button_Cancel", product, "取消", -600, 0);
            Button introduction = Btn("Button_Introduction", product, "介绍", -300, 0);
            Button replace = Btn("Button_Replace", product, "替换", 0, 0);
            Button copy = Btn("Button_Copy", product, "复制", 300, 0);
            Button delete = Btn("Button_Delete", product, "删除", 600, 0);
            product.SetActive(false);
            mb.panal_Product = product;

            GameObject introduce = IntroducePanel(center);

            // Scene adjust: wall, floor and curtain swatches (ConfigButtonEvent), each panel
            // 0 Scroll View/Viewport/Content (ToggleGroup), 1 Title/Text.
            GameObject adjust = Ui("Panel_SceneAdjust", center, 0, 0, 1920, 1080, typeof(Image));
            // A transparent full-screen Image on the adjust panel.
            adjust.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            ConfigButtonEvent cbe = adjust.AddComponent<ConfigButtonEvent>();
            // The three tabs sit at y -470, x -300, 0 and 300. Return is at 800.
            cbe.button_Wall = Tog("Toggle_Wall", adjust, "墙面", false, -300, -470);
            cbe.button_Floor = Tog("Toggle_Floor", adjust, "地面", false, 0, -470);
            cbe.button_Window = Tog("Toggle_Window", adjust, "窗帘", false, 300, -470);
            cbe.button_Return = Btn("Button_Return", adjust, "返回", 800, -470, 200);
            cbe.panal_Wall = SwatchPanel("Panel_Wall", adjust, "墙面");
            cbe.panal_Floor = SwatchPanel("Panel_Floor", adjust, "地面");
            cbe.panal_Window = SwatchPanel("Panel_Window", adjust, "窗帘");
            Image warn = Img("Image_Warning", adjust, 0, 300, 600, 80, false);
            // The warning image and its text both start at alpha 0.
            warn.color = new Color(0, 0, 0, 0);
            Label("Text", warn.gameObject, string.Empty, 0, 0, 600, 80).color = new Color(1, 1, 1, 0);
            cbe.warningImage = warn;
            cbe.panal_Parent = adjust;
            cbe.panal_Menu = menu;
            cbe.background = background;
            adjust.SetActive(false);
            mb.panal_SceneAdjust = adjust;

            // Little windows: the operation guide, clear-all confirmation, loading.
            GameObject little = Ui("Panel_LittleWindows", center, 0, 0, 1920, 1080, typeof(Image), typeof(LittleWindowsController));
            // A 38% black backdrop behind the three windows. Each window and the backdrop start
            // hidden.
            little.GetComponent<Image>().color = new Color(0, 0, 0, 0.38f);
            LittleWindowsController lw = little.GetComponent<LittleWindowsController>();
            lw.panal_OperationIntroduce = Img("Panel_OperationIntroduce", little, 0, 0, 1000, 600).gameObject;
            Label("Text", lw.panal_OperationIntroduce, "单指拖动移动商品，双指旋转，拖动箭头抬高", 0, 100, 900);
            lw.button_Close = Btn("Button_Close", lw.panal_OperationIntroduce, "知道了", 0, -200);
            lw.panal_OperationIntroduce.SetActive(false);
            lw.panal_ClearAll = Img("Panel_ClearAll", little, 0, 0, 1000, 600).gameObject;
            Label("Text", lw.panal_ClearAll, "确定清空所有商品吗？", 0, 100, 900);
            lw.button_Wait = Btn("Button_Wait", lw.panal_ClearAll, "再想想", -200, -200);
            lw.button_Sure = Btn("Button_Sure", lw.panal_ClearAll, "确定", 200, -200);
            lw.panal_ClearAll.SetActive(false);
            lw.panal_Loading = Img("Panel_Loading", little, 0, 0, 400, 200).gameObject;
            Label("Text", lw.panal_Loading, "加载中", 0, 0);
            lw.panal_Loading.SetActive(false);
            little.SetActive(false);
            mb.littleWindowsController = lw;
            cbe.panal_LittleWindows = little;

            // At the top-left corner, at (-860, 480) on the 1920 by 1080 layout.
            Btn("Button_Return", center, "返回", -860, 480, 160, 80, typeof(ReturnButtonClickedEvent));
            // Lives on the canvas itself, not under Center. ProductHandles gives it to the height
            // handle.
            Text highText = Label("Text_High", canvas, string.Empty, 0, 0, 200, 50);
            highText.gameObject.SetActive(false);
            Image picture = Img("Image", canvas, 0, 0, 1920, 1080);
            picture.gameObject.SetActive(false);
            root.Image = picture;

            // The scene's controllers.
            Handles handles = ProductHandles(highText);
            GameObject controllers = Go("Controllers", null);
            ProductsController pc = Products(controllers, handles, introduce, menu, product, cancel, introduction, replace, copy, delete, ProductItemType.Normal);
            // The menu, the little windows and the all-product controller all get the same
            // ProductsController.
            mb.c = pc;
            lw.productsController = pc;
            controllers.AddComponent<ModelPool>();
            BELBENEXAllProductController all = controllers.AddComponent<BELBENEXAllProductController>();
            all.panal_Product = product;
            all.panel_LittleWindows = little;
            all.productsController = pc;
            // The same Floor, Wall and Ceiling names as ProductsController's masks.
            all.layerMask_Ground = M("Floor");
            all.layerMask_Wall = M("Wall");
            all.layerMask_Ceiling = M("Ceiling");
            all.productItemData = new ProductItemData();
            // Uses the same products mask as ProductsController.objectLayer.
            controllers.AddComponent<ClickToCancel>().objectLayer = M(Layers.Products);
            InitScene init = controllers.AddComponent<InitScene>();
            // InitScene gets the photo image, the menu, the UI camera and the light's transform.
            init.image = background;
            init.menuButtons = mb;
            init.UICamera = uiCamera;
            init.trans_Lithting = light.transform;
        }

        /// <summary>A swatch panel: 0 Scroll View/Viewport/Content (ToggleGroup; ConfigButtonEvent fills it), 1 Title/Text.</summary>
        static GameObject SwatchPanel(string name, GameObject parent, string title)
        {
            // The panel is 1600 by 300 at y -250. Its scroll view is 1500 by 220 and its title
            // sits 120 up.
            GameObject panel = Img(name, parent, 0, -250, 1600, 300).gameObject;
            GameObject scroll = Ui("Scroll View", panel, 0, -20, 1500, 220, typeof(ScrollRect));
            GameObject viewport = Ui("Viewport", scroll, 0, 0, 1500, 220);
            // The ToggleGroup is on Content, where ConfigButtonEvent puts the swatches.
            GameObject content = Ui("Content", viewport, 0, 0, 1500, 220, typeof(ToggleGroup));
            scroll.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
            scroll.GetComponent<ScrollRect>().viewport = (RectTransform)viewport.transform;
            GameObject head = Ui("Title", panel, 0, 120, 400, 50);
            Label("Text", head, title, 0, 0);
            panel.SetActive(false);
            return panel;
        }

        // ---------- 1 Photo marking ----------
        static void PhotoMark()
        {
            Cam("Main Camera", null, new Vector3(0, 0, -1), Vector3.zero, true);
            // The room box the user fits to the photo: floor (Down), the three walls, the top (Up).
            GameObject box = Go("Box", null);
            Material boxMat = Mat("Box", new Color(0.2f, 0.6f, 1f, 0.3f));
            // The local function captures box and boxMat, so all five faces share one parent and
            // one material.
            GameObject Face(string n, WallSpace side)
            {
                GameObject f = Go(n, box, typeof(MeshFilter), typeof(MeshCollider), typeof(MeshRenderer), typeof(LineRenderer), typeof(BoxLineRenderer));
                f.layer = L(Layers.Box);
                f.GetComponent<MeshRenderer>().sharedMaterial = boxMat;
                LineRenderer lr = f.GetComponent<LineRenderer>();
                // Four points in a loop, in local space, 0.01 wide.
                lr.positionCount = 4;
                lr.loop = true;
                lr.useWorldSpace = false;
                lr.widthMultiplier = 0.01f;
                f.GetComponent<BoxLineRenderer>().wallSpace = side;
                return f;
            }
            GameObject meshObject = Go("MeshController", null, typeof(MeshController));
            MeshController mc = meshObject.GetComponent<MeshController>();
            // The faces go into g1 to g5 in the order Down, Right, Forword, Left, Up.
            mc.g1 = Face("Down", WallSpace.Down);
            mc.g2 = Face("Right", WallSpace.Right);
            mc.g3 = Face("Forword", WallSpace.Forword);
            mc.g4 = Face("Left", WallSpace.Left);
            mc.g5 = Face("Up", WallSpace.Up);
            // Floor corners in front of the camera (1.4 below it), the box 2.6 high: v1-v2 the right wall's foot
            // (Right moves v1.x), v2-v3 the far wall's (Forword moves v2.z), v3-v4 the left wall's (Left moves
            // v3.x); counter-clockwise seen from above, so that the fans CreatMesh makes face into the room.
            mc.v1 = new Vector3(2f, -1.4f, 1.5f);
            mc.v2 = new Vector3(2f, -1.4f, 5f);
            mc.v3 = new Vector3(-2f, -1.4f, 5f);
            mc.v4 = new Vector3(-2f, -1.4f, 1.5f);
            // 2.6 matches the ruler's starting 2 metres and 60 centimetres.
            mc.high = 2.6f;
            mc.speed = 1f;
            mc.layer = M(Layers.Box);

            // The photo (AdjustScreen shows SceneDataController.background and letterboxes the camera).
            GameObject back = Canvas("Canvas_Background", false);
            // This background canvas gets no render mode here, unlike RoomView's.
            Image photo = Img("Image_Background", back, 0, 0, 1920, 1080, false);
            photo.gameObject.AddComponent<AdjustScreen>().s = photo;
            mc.background = photo;

            EventSystemObject();
            GameObject canvas = Canvas("Canvas", true, typeof(CanvasOverlayEventsController));
            Root(canvas);
            CanvasOverlayEventsController co = canvas.GetComponent<CanvasOverlayEventsController>();

            // Step one: the handles on the box (turn it about its edges, tilt the camera, wall magnifiers).
            GameObject controller = Full("Panal_Controller", canvas);
            // Read after the tagged camera at the top of this builder exists. Every handle made by
            // Follow shares this reference.
            Camera cam = Camera.main;
            UIFollow Follow(string n, WhichSide side, float x, float y)
            {
                // Each handle is a 90 by 90 image with a Frame and a 60 by 60 Icon inside.
                Image i = Img(n, controller, x, y, 90, 90);
                GameObject frame = Ui("Frame", i.gameObject, 0, 0, 90, 90);
                Img("Icon", frame, 0, 0, 60, 60, false);
                UIFollow f = i.gameObject.AddComponent<UIFollow>();
                f.side = side;
                f.cam = cam;
                return f;
            }
            Follow("Handle_Right", WhichSide.Right, -300, 0);
            Follow("Handle_Left", WhichSide.Left, 300, 0);
            Follow("Handle_Center", WhichSide.Center, 0, 300);
            void Drag(string n, WallSpace side, float x, float y)
            {
                // Each magnifier is 120 by 120 and tagged with its wall. Down and Up sit at y -440
                // and 440, Right and Left at x -860 and 860.
                Img(n, controller, x, y, 120, 120).gameObject.AddComponent<ImageDrag>().sign_WallSpace = side;
            }
            Drag("Magnifier_Down", WallSpace.Down, 0, -440);
            Drag("Magnifier_Right", WallSpace.Right, -860, 0);
            Drag("Magnifier_Left", WallSpace.Left, 860, 0);
            Drag("Magnifier_Up", WallSpace.Up, 0, 440);

            GameObject one = Full("Panal_StepOne", canvas);
            Label("Text_Tip", one, "拖动墙面使方框与房间对齐", 0, 470, 900);
            co.stepOneButton_Return = Btn("Button_Return", one, "返回", -800, -470, 200);
            co.stepOneButton_Next = Btn("Button_Next", one, "下一步", 800, -470, 200);

            // Step two: the height ruler and the arrow along the measured corner.
            GameObject two = Full("Panal_StepTwo", canvas);
            Label("Text_Tip", two, "设置房间高度", 0, 470, 900);
            co.stepTwoButton_Return = Btn("Button_Return", two, "返回", -800, -470, 200);
            co.stepTwoButton_Next = Btn("Button_Next", two, "完成", 800, -470, 200);
            // The cast holds because Img objects have a RectTransform.
            co.arrow = (RectTransform)Img("Arrow", two, 0, 0, 40, 200, false).transform;
            co.i1 = Img("I1", two, 0, 0, 20, 20, false);
            co.i2 = Img("I2", two, 0, 0, 20, 20, false);
            co.scrollViewRuler = Ruler(two);
            // Step two starts hidden, and step one shows with the controller panel.
            two.SetActive(false);

            // A full-screen image with its text, hidden until it is switched on.
            co.image_Loading = Img("Image_Loading", canvas, 0, 0, 1920, 1080).gameObject;
            Label("Text", co.image_Loading, "正在上传", 0, 0);
            co.image_Loading.SetActive(false);
            co.panal_Controller = controller;
            co.panal_StepOne = one;
            co.panal_StepTwo = two;
        }

        // ---------- 3 AR ----------
        static void AR()
        {
            // The ARCore device: session, camera background, the AR controller; the tracked camera below it.
            GameObject device = Go("ARCore Device", null, typeof(ARCoreSession), typeof(ARCoreBackgroundRenderer));
            // A new default config is created for the session, since nothing here sets its fields.
            device.GetComponent<ARCoreSession>().SessionConfig = ScriptableObject.CreateInstance<ARCoreSessionConfig>();
            // A child of the device, 1.5 up and pitched 30 degrees, tagged main. Its near plane is
            // narrowed to 0.05.
            Camera camera = Cam("First Person Camera", device, new Vector3(0, 1.5f, 0), new Vector3(30, 0, 0), true);
            camera.nearClipPlane = 0.05f;
            camera.gameObject.AddComponent<MCamera>();
            // A second camera under it, left inactive.
            Cam("Camera", camera.gameObject, Vector3.zero, Vector3.zero, false).gameObject.SetActive(false);
            Go("Environmental Light", null, typeof(AndroidEnvironmentalLight));
            AndroidPointcloudVisualizer cloud = Go("Point Cloud", null, typeof(AndroidPointcloudVisualizer)).GetComponent<AndroidPointcloudVisualizer>();

            // The ground found on the detected plane, and the placing tip on it (touched through ModelTouch).
            GameObject ground = Go("Ground", null, typeof(BoxCollider));
            // Ground's collider is 20 by 0.001 by 20 on "Floor", the name the Floor masks in
            // Products use. It starts hidden.
            ground.layer = L("Floor");
            ground.GetComponent<BoxCollider>().size = new Vector3(20, 0.001f, 20);
            Box("Grid", ground, new Color(1, 1, 1, 0.2f), Vector3.zero, new Vector3(20, 0.001f, 20));
            ground.SetActive(false);
            GameObject tip = Go("ScanTip", null, typeof(BoxCollider));
            // The tip's collider is 10 by 0.01 by 10 on "Ignore Raycast". ModelTouch's mask is
            // built from the same name.
            tip.layer = L("Ignore Raycast");
            tip.GetComponent<BoxCollider>().size = new Vector3(10, 0.01f, 10);
            Box("Frame", tip, new Color(0.11f, 0.88f, 0.97f), Vector3.zero, new Vector3(10, 0.002f, 10));
            tip.SetActive(false);

            EventSystemObject();
            GameObject canvas = Canvas("Canvas", true, typeof(ZheDang), typeof(PanelManager));
            UIRoot root = Root(canvas);
            GameObject center = root.Center.gameObject;
            // The scan prompt is a full panel under Center and starts hidden.
            GameObject scan = Full("ScanGroup", center);
            Label("Text_Scan", scan, "请缓慢移动手机，扫描地面", 0, 0, 900);
            scan.SetActive(false);
            GameObject introduce = IntroducePanel(center);
            Text highText = Label("Text_High", canvas, string.Empty, 0, 0, 200, 50);
            highText.gameObject.SetActive(false);
            Image picture = Img("Image", canvas, 0, 0, 1920, 1080);
            picture.gameObject.SetActive(false);
            root.Image = picture;

            // The AR buttons: one panel per ARStatue (ARButtonPanel.SetState).
            GameObject panelAR = Full("PanelARButton", center, typeof(ARButtonPanel));
            ARButtonPanel ab = panelAR.GetComponent<ARButtonPanel>();
            // The background and the four button panels all share y -470, one over another.
            ab.PanelBackground = Ui("PanelBackground", panelAR, 0, -470, 1920, 140);
            ButtonPanelOne p1 = Ui("ButtonPanelOne", panelAR, 0, -470, 800, 120, typeof(ButtonPanelOne)).GetComponent<ButtonPanelOne>();
            p1.Button_AddProduct = Btn("Button_AddProduct", p1.gameObject, "添加商品", -200, 0);
            p1.Button_TakePicture = Btn("Button_TakePicture", p1.gameObject, "拍照", 200, 0);
            ButtonPanelTwo p2 = Ui("ButtonPanelTwo", panelAR, 0, -470, 800, 120, typeof(ButtonPanelTwo)).GetComponent<ButtonPanelTwo>();
            GameObject place = Ui("Toggle_Place", p2.gameObject, -200, 0, 240, 90, typeof(Image), typeof(MToggle));
            MToggle mt = place.GetComponent<MToggle>();
            mt.mToggleType = MToggle.MToggleType.CanDontChoose;
            // The On and Off looks are two labels filling the 240 by 90 toggle.
            mt.selectObject = new[] { Label("On", place, "可以放置", 0, 0, 240, 90).gameObject };
            mt.dSelectObject = new[] { Label("Off", place, "请对准地面", 0, 0, 240, 90).gameObject };
            mt.disableObject = new GameObject[0];
            p2.Toggle_Place = mt;
            p2.Button_Place = Btn("Button_Place", p2.gameObject, "放置", 200, 0);
            ButtonPanelThree p3 = Ui("ButtonPanelThree", panelAR, 0, -470, 1400, 120, typeof(ButtonPanelThree)).GetComponent<ButtonPanelThree>();
            p3.button_Introduction = Btn("Button_Introduction", p3.gameObject, "介绍", -450, 0);
            p3.button_Replace = Btn("Button_Replace", p3.gameObject, "替换", -150, 0);
            p3.button_Copy = Btn("Button_Copy", p3.gameObject, "复制", 150, 0);
            p3.button_Delete = Btn("Button_Delete", p3.gameObject, "删除", 450, 0);
            ButtonPanelFour p4 = Ui("ButtonPanelFour", panelAR, 0, -470, 800, 120, typeof(ButtonPanelFour)).GetComponent<ButtonPanelFour>();
            p4.Button_AddProduct = Btn("Button_AddProduct", p4.gameObject, "添加商品", -200, 0);
            p4.Button_Save = Btn("Button_Save", p4.gameObject, "保存", 200, 0);
            // Save and Save_Select share one spot. The Select button starts hidden.
            p4.Button_Save_Select = Btn("Button_Save_Select", p4.gameObject, "保存中", 200, 0);
            p4.Button_Save_Select.gameObject.SetActive(false);
            ab.buttonPanelOne = p1;
            ab.buttonPanelTwo = p2;
            ab.buttonPanelThree = p3;
            ab.buttonPanelFour = p4;
            // Return is at the top-left corner, as in RoomView, but with no
            // ReturnButtonClickedEvent.
            ab.Button_Return = Btn("Button_Return", panelAR, "返回", -860, 480, 160, 80);
            ab.panal_ProductIntroduce = introduce;
            panelAR.SetActive(false);

            // The controllers (ProductsController before the AR panel wakes: it rewires its copy button).
            Handles handles = ProductHandles(highText);
            // The third panel gets the same handle controllers as ProductsController.
            p3.image_Move = handles.move;
            p3.image_Rot = handles.rot;
            p3.image_ShowHigh = handles.high;
            GameObject controllers = Go("Controllers", null);
            // The cancel button is made inline in the third panel at -750, 200 wide. The menu is
            // null here, and tiles use DownTip.
            Products(controllers, handles, introduce, null, p3.gameObject, Btn("Button_Cancel", p3.gameObject, "取消", -750, 0, 200),
                p3.button_Introduction, p3.button_Replace, p3.button_Copy, p3.button_Delete, ProductItemType.DownTip);
            controllers.AddComponent<ModelPool>();
            controllers.AddComponent<ModelTouch>().layerMask = M("Ignore Raycast");
            controllers.AddComponent<ClickToCancel>().objectLayer = M(Layers.Products);

            // Added last, once every object it receives exists. ab.testAr then points back to it.
            WeldadexAR ar = device.AddComponent<WeldadexAR>();
            ar.CurrentProductItemData = new ProductItemData();
            ar.UIRoot = root;
            ar.PanelARButton = ab;
            ar.ScanGroup = scan;
            ar.ScanTip = tip;
            ar.Ground = ground;
            ar.point = cloud;
            ab.testAr = ar;
        }

        /// <summary>The room height ruler of step two (metres and centimetres).</summary>
        static ScrollViewRuler Ruler(GameObject parent)
        {
            GameObject go = Ui("Ruler", parent, 700, 0, 300, 600, typeof(ScrollViewRuler));
            ScrollViewRuler r = go.GetComponent<ScrollViewRuler>();
            ScrollRect View(string name, float x, string unit)
            {
                // Each column is 120 by 600 and scrolls only vertically.
                GameObject view = Ui(name, go, x, 0, 120, 600, typeof(Image), typeof(ScrollRect));
                GameObject viewport = Ui("Viewport", view, 0, 0, 120, 600);
                // The content is 6000 high, ten times the 600 viewport.
                GameObject content = Ui("Content", viewport, 0, 0, 120, 6000);
                ScrollRect sr = view.GetComponent<ScrollRect>();
                sr.horizontal = false;
                sr.vertical = true;
                sr.viewport = (RectTransform)viewport.transform;
                sr.content = (RectTransform)content.transform;
                // The unit label sits at y 330, just above the column's top edge at 300.
                Label("Unit", view, unit, 0, 330, 120, 40);
                return sr;
            }
            r.scrollRect_M = View("ScrollView_M", -70, "米");
            r.scrollRect_CM = View("ScrollView_CM", 70, "厘米");
            // 2 metres and 60 centimetres, matching PhotoMark's starting height of 2.6.
            r.ValueM = 2;
            r.ValueCM = 60;
            return r;
        }
    }

    /// <summary>The layers the scenes put objects on that the scripts only know by mask.</summary>
    public static class Layers
    {
        /// <summary>
        /// Floor, Wall, Ceiling and Ignore Raycast are written as literals in Scenes instead.
        /// </summary>
        public const string Products = "Products";
        public const string Handle = "Handle";
        public const string Box = "Box";
    }
}
