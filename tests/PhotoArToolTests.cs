// Marking a room on a photo, the AR view, the AR product start and the small tool scripts, through the start (example/).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WeldadexExample;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test boots the example start through Boot with one settings file, drives it with Do
/// commands and waits with Until; assertions read the scene and, through Stored, the backend's copy
/// of a saved design.
/// </summary>
public class PhotoArToolTests : JobTest
{
    /// <summary>
    /// Invariant culture keeps the decimal point a dot in the coordinates written into Do commands,
    /// whatever the machine's locale.
    /// </summary>
    static string F(string format, params object[] args) { return string.Format(CultureInfo.InvariantCulture, format, args); }
    /// <summary>
    /// Compares by distance rather than per component, so eps bounds the whole gap; the failure
    /// message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float eps = 1e-3f) { Assert.True(Vector3.Distance(expected, actual) < eps, expected + " != " + actual); }
    /// <summary>
    /// Parses the node's text, so a JSON number and a number written as a string both read the
    /// same.
    /// </summary>
    static double N(JsonNode n) { return double.Parse(n.ToString(), CultureInfo.InvariantCulture); }
    /// <summary>
    /// Reads only the first four positions of the LineRenderer; a line with fewer points fails
    /// here.
    /// </summary>
    static Vector3[] Line(GameObject go)
    {
        LineRenderer lr = go.GetComponent<LineRenderer>();
        return new[] { lr.GetPosition(0), lr.GetPosition(1), lr.GetPosition(2), lr.GetPosition(3) };
    }
    /// <summary>
    /// Throws if the named object is missing or has no Image; it tests only whether the Image is
    /// enabled, not whether its object is active.
    /// </summary>
    static bool Shown(string name) { return Player.Find(name).GetComponent<Image>().enabled; }
    /// <summary>p102's two models and its picture are here.</summary>
    static bool HaveP102(ResourceManager rm) { return File.Exists(rm.localPath + "p102_1.obj") && File.Exists(rm.localPath + "p102_2.obj") && rm.MTextures.ContainsKey("tex_fabric.png"); }
    /// <summary>Waits until the placed product shows its models (CreateModel loads them).</summary>
    void ModelsShown(Transform p, int models) { Until(() => Array.FindAll(p.GetComponentsInChildren<MeshRenderer>(), r => r.enabled).Length == models, "models not shown"); }

    /// <summary>A design as the backend keeps it, asked directly.</summary>
    static JsonNode Stored(string id)
    {
        // The command is JSON sent as the single form field input; the reply's err must be 200,
        // and val carries the design.
        string input = "{\"cmd\":\"bcamerasettingmax\",\"subcmd\":\"getCameraSettingbyid\",\"val\":{\"id\":\"" + id + "\"}}";
        using (HttpClient c = new HttpClient())
        {
            // The .Result calls block the test thread until the backend answers on the local Port.
            JsonNode reply = JsonNode.Parse(c.PostAsync("http://127.0.0.1:" + Port + "/", new FormUrlEncodedContent(new Dictionary<string, string> { { "input", input } })).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal(200, (int)reply["err"]);
            return reply["val"];
        }
    }

    void PhotoStepOne()
    {
        Boot("settings-photo.json");
        // Waits up to 60 for the first marking panel, then lets two more frames pass before the
        // tests read positions.
        Until(() => Player.Find("Panal_StepOne") != null, "no photo marking", 60);
        Do("frames 2");
    }

    // ---------- mark a room on a photo ----------
    [Fact]
    public void Photo_box_fitted_by_faces_and_handles_measured_uploaded_opened_as_room_view()
    {
        PhotoStepOne();
        MeshController mc = MeshController.Instance;
        Camera cam = Camera.main;
        Sprite photo = SceneDataController.Instance.background;
        // the photo behind the box, the camera letterboxed to its 4:3 (AdjustScreen)
        Assert.Same(photo, mc.background.sprite);
        // A 4:3 picture on a 16:9 screen fills 4/3 ÷ 16/9 = 0.75 of the width, which leaves (1 -
        // 0.75) / 2 = 0.125 on each side.
        Assert.Equal(0.125f, cam.rect.x, 3);
        Assert.Equal(0.75f, cam.rect.width, 3);
        Assert.False(Shown("Magnifier_Down"));

        // a finger on the floor lowers it (10 px a frame: 1/3); faces and outlines follow
        Vector3 floor = cam.WorldToScreenPoint(new Vector3(0, -1.4f, 3f));
        Mesh floorMesh = mc.g1.GetComponent<MeshFilter>().sharedMesh;
        // 100 px over 10 frames is 10 px a frame. The floor drops 10 × 1/3 = 10/3 in all, from
        // -1.4 to about -4.733, and the height grows by the same from 2.6 to about 5.933.
        Do(F("drag {0} {1} {0} {2} 10", floor.x, floor.y, floor.y - 100));
        Assert.Same(floorMesh, mc.g1.GetComponent<MeshFilter>().sharedMesh);   // refilled, not a new mesh a frame
        Assert.Equal(-1.4f - 10 / 3f, mc.v1.y, 2);
        Assert.Equal(mc.v1.y, mc.v3.y);
        Assert.Equal(2.6f + 10 / 3f, mc.high, 2);
        Assert.Equal(new[] { mc.v1, mc.v2, mc.v3, mc.v4 }, mc.g1.GetComponent<MeshFilter>().sharedMesh.vertices);
        Assert.Equal(new[] { mc.v1, mc.v2, mc.vv2, mc.vv1 }, Line(mc.g2));
        // the floor's corner left the picture: its magnifier shows; dragging it raises the floor back
        Assert.True(Shown("Magnifier_Down"));
        Do("down Magnifier_Down");
        // The drag back covers the same 100 px upward from where the first drag ended, so the
        // floor returns to -1.4.
        Do(F("drag {0} {1} {0} {2} 10", floor.x, floor.y - 100, floor.y));
        Do("up Magnifier_Down");
        Assert.Equal(-1.4f, mc.v1.y, 2);

        // the right handle turns the box about the right wall's far edge (-10/3 degrees a frame), grabbing no face
        Vector3 v1 = mc.v1;
        Vector2 h = Player.ScreenPoint(Player.Find("Handle_Right"));
        Do("down Handle_Right");
        Do(F("drag {0} {1} {2} {1} 20", h.x, h.y, h.x + 200));
        Do("up Handle_Right");
        Transform down = mc.g1.transform;
        Assert.Equal(300f - 20 / 3f, down.root.eulerAngles.y, 1);
        // The turn goes to the root transform, so the local corner v1 stays exactly as it was.
        Assert.Equal(v1, mc.v1);
        Vector3 edge = cam.WorldToScreenPoint((down.TransformPoint(mc.v2) + down.TransformPoint(mc.vv2)) / 2);
        // Only x and y are compared: the handle sits in screen space, and the edge point's z is
        // only its depth.
        Near(new Vector3(edge.x, edge.y, 0), Player.Find("Handle_Right").transform.position, 0.5f);
        // the top's far left corner came into the picture's top tenth: its magnifier shows
        Assert.True(cam.WorldToViewportPoint(down.TransformPoint(mc.vv3)).y > 0.9f && Shown("Magnifier_Up"));

        // step two: the ruler says 5 m 30 cm
        float high = mc.high;
        // The world corners are taken before step one is left, to compare with the pointers the
        // room view holds afterwards.
        Vector3[] corners = { down.TransformPoint(mc.v1), down.TransformPoint(mc.v2), down.TransformPoint(mc.v3), down.TransformPoint(mc.v4) };
        Do("click Panal_StepOne/Button_Next");
        Assert.Null(Player.Find("Panal_Controller"));
        Do("scroll ScrollView_M 0.5");
        Do("scroll ScrollView_CM 0.7");
        ScrollViewRuler ruler = Player.Find("Ruler").GetComponent<ScrollViewRuler>();
        Assert.Equal(new[] { 5f, 30f }, new[] { ruler.ValueM, ruler.ValueCM });
        Do("click Panal_StepTwo/Button_Next");
        Until(() => SceneManager.GetActiveScene().buildIndex == 2 && Player.Find("Panel_Menu") != null, "no room view", 30);
        Do("frames 2");

        SceneDataController sd = SceneDataController.Instance;
        // The ruler's 5 m 30 cm is 5.3, so the scale is the box height over 5.3; a height of 5.3
        // would give a scale of exactly 1.
        Assert.Equal(high / 5.3f, sd.scale, 4);
        for (int i = 0; i < 4; i++) Near(corners[i], sd.pointers[i]);
        // the backend keeps it as a new design: a type-4 camera set with the room and the picture
        JsonNode d = Stored(sd._id);
        Assert.Equal("4", (string)d["camerset"]["cameraset_type"]);
        JsonNode persp = d["arlayout"]["perspective"];
        Assert.Equal(sd.scale, N(persp["proportion"]), 3);
        // The stored point keyed "3" is checked against corners[2], times 1000, allowing 1 either
        // way.
        Assert.InRange(N(persp["point"]["3"]["y"]), corners[2].z * 1000 - 1, corners[2].z * 1000 + 1);
        Texture2D stored = new Texture2D(2, 2);
        // The stored picture is fetched from the file server at the design's filesrc, only to
        // compare its size with the photo's.
        using (HttpClient c = new HttpClient()) stored.LoadImage(c.GetByteArrayAsync(Settings.FileServer + (string)d["arlayout"]["filesrc"]).Result);
        Assert.Equal(new[] { photo.texture.width, photo.texture.height }, new[] { stored.width, stored.height });
        // the room view looks through the photo's camera at the photo
        Near(sd.cameraData.position, Camera.main.transform.position);
        Assert.Same(photo, Player.Find("Image_Background").GetComponent<Image>().sprite);
    }

    [Fact]
    public void Photo_fast_swipes_and_far_wall_limit_stop_a_face_returns_go_back()
    {
        PhotoStepOne();
        MeshController mc = MeshController.Instance;
        Vector3 far = Camera.main.WorldToScreenPoint(new Vector3(0, 0, 5));
        // a swipe of more than a quarter screen width a second is ignored
        Do(F("drag {0} {1} {0} {2} 2", far.x, far.y, far.y - 200));
        Assert.Equal(5f, mc.v2.z);
        // the far wall comes nearer by 0.5 a frame and stops once it is nearer than 3
        Do(F("drag {0} {1} {0} {2} 10", far.x, far.y, far.y - 150));
        Assert.Equal(2.5f, mc.v2.z, 3);
        Assert.Equal(mc.v2.z, mc.vv3.z);
        // the side walls come together by 0.52 a frame and stop before they are nearer than 0.5
        Vector3 left = Camera.main.WorldToScreenPoint(new Vector3(-2, 0, 2)), right = Camera.main.WorldToScreenPoint(new Vector3(2, 0, 2));
        // With steps of 0.52, the gap stops at the first value that another step would take below
        // 0.5, so anything from 0.5 to 1 is accepted.
        Do(F("drag {0} {1} {2} {1} 20", left.x, left.y, left.x + 310));
        Assert.InRange(mc.v1.x - mc.v3.x, 0.5f, 1f);
        Do(F("drag {0} {1} {2} {1} 20", right.x, right.y, right.x - 310));
        Assert.InRange(mc.v1.x - mc.v4.x, 0.5f, 1f);

        Do("click Panal_StepOne/Button_Next");
        // Return on step two brings back step one with its controller panel; return on step one
        // then ends the activity.
        Do("click Panal_StepTwo/Button_Return");
        Assert.True(Player.Find("Panal_StepOne") != null && Player.Find("Panal_Controller") != null && Player.Find("Panal_StepTwo") == null);
        Do("click Panal_StepOne/Button_Return");
        Assert.True(Player.Activity.IsFinished);
    }

    // ---------- AR view, AR product start ----------
    /// <summary>The AR start (sku p101): the device finds the floor, the crosshair is on it.</summary>
    ARButtonPanel ArOnFloor(Action<Settings> edit = null, Action atOpen = null)
    {
        // edit may change the settings before the start. atOpen runs as soon as build index 3 is
        // active, before scanning begins.
        Boot("settings-ar.json", edit);
        Until(() => SceneManager.GetActiveScene().buildIndex == 3, "no AR view", 60);
        atOpen?.Invoke();
        Until(() => Player.Find("ScanGroup") != null && Player.Find("PanelARButton") == null, "no scanning");
        // Reports a floor plane at (0, 0, 2); the crosshair then has to reach CanPlace.
        Do("plane 0 0 2");
        ARButtonPanel ab = Object.FindObjectOfType<ARButtonPanel>();
        Until(() => ab != null && ab.State == ARStatue.CanPlace, "the crosshair finds no floor");
        return ab;
    }

    [Fact]
    public void Ar_plane_place_copy_delete_picture_save_as_type_6_room()
    {
        ARButtonPanel ab = ArOnFloor();
        WeldadexAR ar = ab.testAr;
        Near(new Vector3(0, 0, 2), ar.Ground.transform.position);
        Near(ar.Ground.transform.position, SceneDataController.Instance.pointers[0]);
        // the tip where the screen centre's ray meets the floor (camera 1.5 up, 30 degrees down), product-sized
        Near(new Vector3(0, 0, 1.5f / Mathf.Tan(30 * Mathf.Deg2Rad)), ar.ScanTip.transform.position, 0.01f);
        Assert.Equal(0.08f, ar.ScanTip.transform.localScale.x, 4);
        Assert.True(ab.buttonPanelTwo.Toggle_Place.On);

        Vector3 tip = ar.ScanTip.transform.position;
        Do("click Button_Place");
        ProductsController pc = ProductsController.Instance;
        Transform p = pc.CurrentProduct;
        // Placing leaves exactly one product in the list, and it is the current one.
        Assert.Equal(new[] { p }, pc.products.ToArray());
        Assert.Same(DataManager.Instance.ProductItemData_AR, p.GetComponent<ProductsInfo>().productItemData);
        Near(tip, p.position);
        ModelsShown(p, 1);
        Assert.True(p.GetComponentInChildren<MeshFilter>().sharedMesh.vertices.Length >= 8);
        Near(new Vector3(0.8f, 0.9f, 0.85f), p.GetComponent<BoxCollider>().size);
        Assert.True(ab.State == ARStatue.ProductPlaced && !ar.ScanTip.activeSelf);

        Do("click Button_Copy");
        Transform copy = pc.CurrentProduct;
        Assert.Equal(new[] { p, copy }, pc.products.ToArray());
        // The copy is placed 0.5 from the original and gets a uid of its own.
        Assert.Equal(0.5f, Vector3.Distance(p.position, copy.position), 3);
        Assert.NotEqual(p.GetComponent<ProductsInfo>().productItemData.uid, copy.GetComponent<ProductsInfo>().productItemData.uid);
        Do("click Button_Delete");
        // copy == null uses Unity's equality, which is true for a destroyed object; a plain
        // reference check would not see that.
        Assert.True(copy == null);
        Assert.Equal(new[] { p }, pc.products.ToArray());
        Assert.Equal(ARStatue.End, ab.State);

        // return asks; go on comes back to the first panel, where the picture is taken
        Do("click Button_Return");
        Do("click Button_GoOn");
        Assert.Equal(ARStatue.CheckPanelEnd, ab.State);
        Do("click Button_TakePicture");
        Assert.True(ar.UIRoot.Image.gameObject.activeSelf && ar.UIRoot.Image.sprite.texture.width == Screen.width);
        // Exactly one png may be in DCIM under the data root, so the folder has to start empty for
        // this test.
        Assert.Single(Directory.GetFiles(Path.Combine(EngineHost.DataRoot, "DCIM"), "*.png"));
        Assert.Equal(ARStatue.End, ab.State);

        Do("click Button_Save");
        Do("type InputField My AR room");
        Do("click Button_Ok");
        // Saving ends the AR view; the host then sees "success", and the backend holds a type 6
        // design under the typed name.
        Until(() => Player.Finished, "the save did not end the AR view");
        Assert.Equal("success", Player.Activity.LastDesignScheme);
        JsonNode d = Stored(DataManager.Instance.slide_page_id);
        Assert.Equal("6", (string)d["camerset"]["cameraset_type"]);
        Assert.Equal("My AR room", (string)d["name"]);
        Assert.Single(d["list"].AsObject());
        Assert.Equal("p101", (string)d["list"]["0"]["id"]);
        // the host's product saved with its name and brand from its sku reply
        JsonNode saved = d["camerset"]["options"]["1"][DataManager.Instance.ProductItemData_AR.uid.ToString()];
        Assert.Equal("Oslo armchair", (string)saved["name"]);
        Assert.Equal("b01", (string)saved["brand_id"]);
    }

    [Fact]
    public void Ar_panel_downloads_before_choosing_replace_takes_the_place_return_exits()
    {
        ARButtonPanel ab = ArOnFloor();
        ProductsController pc = ProductsController.Instance;
        ResourceManager rm = ResourceManager.Instance;
        // return while placing steps back without asking
        Do("click Button_Return");
        Assert.Equal(ARStatue.CheckPanelEnd, ab.State);
        Assert.Null(Player.Find("MessageNoTitle"));

        Do("click Button_AddProduct");
        Until(() => Player.Find("Bergen armchair") != null, "no tiles");
        Do("frames 1");
        ProductItem tile = Player.Find("Bergen armchair").GetComponentInParent<ProductItem>();
        Assert.False(rm.CatchProduct.ContainsKey("p102"));
        // The first click on a tile not yet cached downloads it. The panel stays open, and the
        // tile's AR button appears once the fill reaches 1.
        Do("click Bergen armchair");
        Until(() => tile.Button_AR.gameObject.activeSelf, "p102 not downloaded");
        Assert.True(HaveP102(rm) && tile.DownTip.TipImage.fillAmount == 1f);
        Assert.NotNull(Player.Find("ProductPanel"));
        // The second click on the downloaded tile chooses it: the panel closes and the crosshair
        // is ready to place.
        Do("click Bergen armchair");
        Until(() => ab.State == ARStatue.CanPlace, "p102 not chosen");
        Assert.Null(Player.Find("ProductPanel"));
        // a touch on the tip places it too (ModelTouch)
        Vector3 t = Camera.main.WorldToScreenPoint(ab.testAr.ScanTip.transform.position);
        Do(F("touch {0} {1}", t.x, t.y));
        Transform p = pc.CurrentProduct;
        Assert.Equal("p102", p.GetComponent<ProductsInfo>().productItemData.id);
        ModelsShown(p, 2);
        Assert.Equal(2, p.GetComponentsInChildren<MeshFilter>().Length);
        // Assert.Same shows the material uses the cached texture object itself, not a second copy
        // loaded again.
        Assert.Same(rm.MTextures["tex_fabric.png"], p.GetComponentInChildren<MeshRenderer>().material.mainTexture);

        Vector3 at = p.position;
        // The replacement takes the old product's position. The old product is destroyed, so the
        // list stays at one.
        Do("click Button_Replace");
        Until(() => Player.Find("Oslo armchair") != null, "no tiles to replace with");
        Do("frames 1");
        Do("click Oslo armchair");
        Until(() => pc.CurrentProduct != null && pc.CurrentProduct != p, "not replaced");
        Do("frames 1");
        // The frame waited before this lets the destroy take effect, so p == null holds.
        Assert.True(p == null);
        Assert.Single(pc.products);
        Assert.Equal("p101", pc.CurrentProduct.GetComponent<ProductsInfo>().productItemData.id);
        Near(at, pc.CurrentProduct.position);

        // after the replace, touches work: the new product is selected and dragged (from a point clear of its handles)
        Transform r = pc.CurrentProduct;
        ab.gameObject.SetActive(false);   // the panel hidden and shown again still follows the selection
        ab.gameObject.SetActive(true);
        Do("click Button_Cancel");
        Assert.Equal(ARStatue.CheckPanelEnd, ab.State);
        Vector3 s = Camera.main.WorldToScreenPoint(r.position + new Vector3(0.3f, 0, 0));
        Do(F("touch {0} {1}", s.x, s.y));
        Assert.Same(r, pc.CurrentProduct);
        Do(F("drag {0} {1} {2} {3} 20", s.x, s.y, s.x + 200, s.y));
        // 200 px over 20 frames; the test only asks for more than 0.1 of movement along x.
        Assert.True(r.position.x > at.x + 0.1f, "not dragged: " + r.position);
        // a replace given up keeps the product, and the next product is placed, not swapped in
        Do("click Button_Replace");
        Until(() => Player.Find("Bergen armchair") != null, "no tiles");
        Do("click Button_Close");
        // Closing the replace panel keeps the same single product.
        Assert.Equal(new[] { r }, pc.products.ToArray());
        Do("click Button_Cancel");
        Do("click Button_AddProduct");
        Until(() => Player.Find("Bergen armchair") != null, "no tiles");
        Do("frames 1");
        Do("click Bergen armchair");
        Until(() => ab.State == ARStatue.CanPlace, "p102 not chosen");
        // After Add product, choosing a tile readies a new placement but leaves the existing list
        // as it was.
        Assert.Equal(new[] { r }, pc.products.ToArray());

        // The first Return leaves placing; the second asks whether to leave, and Button_Cancle
        // answers it, which exits with "success".
        Do("click Button_Return");
        Do("click Button_Return");
        Do("click Button_Cancle");
        Until(() => Player.Finished, "no exit");
        Assert.Equal("success", Player.Activity.LastDesignScheme);
    }

    [Fact]
    public void Ar_start_spu_downloaded_before_the_view_opens_and_placed()
    {
        // The start is switched to p102 given by spu. The checks in the second delegate run as
        // soon as the AR scene is active, so they show the download ended before the view opened.
        ArOnFloor(s => { s.Interface.type = "spu"; s.Interface.product_id = "p102"; }, () =>
        {
            ResourceManager rm = ResourceManager.Instance;
            Assert.Equal("spu", rm.CatchProduct["p102"]);
            // DownLoadData.txt in the local folder records the product as "p102|spu".
            Assert.Contains("p102|spu", File.ReadAllText(rm.localPath + "DownLoadData.txt"));
            Assert.True(HaveP102(rm));
        });
        Do("click Button_Place");
        ProductItemData data = ProductsController.Instance.CurrentProduct.GetComponent<ProductsInfo>().productItemData;
        Assert.Equal("p102", data.id);
        Assert.Equal("fabric", data.order["finish"]);
        ModelsShown(ProductsController.Instance.CurrentProduct, 2);
        Assert.Equal(2, ProductsController.Instance.CurrentProduct.GetComponentsInChildren<MeshFilter>().Length);
    }

    [Fact]
    public void Ar_start_unknown_product_warns_and_returns_to_the_host()
    {
        Boot("settings-ar.json", s => s.Interface.product_id = "p999");
        Until(() => Player.Find("Panel_Warning") != null, "no warning");
        // Thirty more frames pass to show that the start stays in scene 0 and caches nothing.
        Do("frames 30");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Empty(ResourceManager.Instance.CatchProduct);
        Do("click Panel_Warning/Panel/Button_Return");
        Assert.True(Player.Activity.IsFinished);
        // Leaving through the warning finishes the activity with an empty design scheme, unlike
        // the "success" after a save or an exit.
        Assert.Equal(string.Empty, Player.Activity.LastDesignScheme);
    }

    // ---------- the small tool scripts, on objects of their own in the main menu scene ----------
    void Menu()
    {
        Boot("settings-menu.json");
        // The main menu is build index 4; the tool tests add their components there on fresh
        // objects.
        Until(() => SceneManager.GetActiveScene().buildIndex == 4 && Player.Find("Panel_Main") != null, "no main menu");
    }

    /// <summary>
    /// Scans every Transform in the scene, so clones are found by name wherever they sit in the
    /// hierarchy.
    /// </summary>
    static List<Transform> Named(string name) { return new List<Transform>(Object.FindObjectsOfType<Transform>()).FindAll(t => t.name == name); }

    [Fact]
    public void Tools_ground_normal_from_four_marks_and_box_faces()
    {
        Menu();
        // GroundNormalFromMarks and UpwardGroundNormalFromMarks on moved objects: a tilted room's corner marked (centre, up its wall edge, along
        // both floor lines) by a camera off the origin; markers at the corner, 2 up its edge and 2 along each floor line
        Camera cam = Camera.main;
        cam.transform.position = new Vector3(0.1f, 1.9f, -1.2f);
        cam.transform.rotation = Quaternion.Euler(30, 20, 0);
        Vector3 c = new Vector3(1, 0.4f, 1.4f);
        // Puts the tool away from the origin and turned. It marks four points, each by a mouse
        // press, a release and the L key, then checks the four markers this makes.
        void Corner(MonoBehaviour tool, GameObject marker, Quaternion room)
        {
            tool.transform.position = new Vector3(2, 0, 1);
            tool.transform.rotation = Quaternion.Euler(0, 90, 0);
            Player.Frames(1);
            // d1 and d2 are at right angles on the floor; both are turned 60 degrees about up and
            // then tilted with the room.
            Vector3 up = room * Vector3.up, d1 = room * Quaternion.Euler(0, 60, 0) * new Vector3(-1, 0, 1).normalized, d2 = room * Quaternion.Euler(0, 60, 0) * new Vector3(1, 0, 1).normalized;
            foreach (Vector3 w in new[] { c, c + up, c + d1, c + d2 })
            {
                Input.SetMouse(cam.WorldToScreenPoint(w), true);
                Player.Frames(1);
                Input.SetMouse(cam.WorldToScreenPoint(w), false);
                Input.PressKey(KeyCode.L);
                Player.Frames(1);
                // No marker may exist before the fourth mark; all four appear only after it.
                if (w != c + d2) Assert.Empty(Named(marker.name + "(Clone)"));
            }
            List<Transform> m = Named(marker.name + "(Clone)");
            Assert.Equal(4, m.Count);
            Vector3 sc = cam.WorldToScreenPoint(c);
            // The first marker lies at depth 10 on the ray through the corner's screen point, not
            // at the corner itself.
            Near(cam.ScreenToWorldPoint(new Vector3(sc.x, sc.y, 10)), m[0].position);
            Near(m[0].position + 2 * up, m[1].position);
            // Each floor-line marker sits 2 along its line, so half its offset from the first
            // marker must equal the unit direction.
            Near(d1, (m[2].position - m[0].position) / 2);
            Near(d2, (m[3].position - m[0].position) / 2);
            // Every marker is turned so its up is the room's up.
            foreach (Transform t in m) Near(up, t.up);
            Object.Destroy(tool.gameObject);
        }
        GroundNormalFromMarks tool = new GameObject("Tool").AddComponent<GroundNormalFromMarks>();
        Corner(tool, tool.go = new GameObject("Marker"), Quaternion.Euler(10, 0, 10));
        UpwardGroundNormalFromMarks tool1 = new GameObject("Tool1").AddComponent<UpwardGroundNormalFromMarks>();
        Corner(tool1, tool1.go = new GameObject("Marker1"), Quaternion.Euler(10, 0, 10));
        // a corner tilted about X only: a normal without X, found in UpwardGroundNormalFromMarks's first pass
        c = new Vector3(0.6f, -1.5f, 5);
        tool1 = new GameObject("Tool2").AddComponent<UpwardGroundNormalFromMarks>();
        Corner(tool1, tool1.go = new GameObject("Marker2"), Quaternion.Euler(-15, 0, 0));

        // RoomFromCorners: the unit floor square and its box 4 high, each face a fan of two triangles, uv2 in edge lengths
        MeshFilter Face(string n) { return new GameObject(n, typeof(MeshFilter), typeof(MeshCollider)).GetComponent<MeshFilter>(); }
        RoomFromCorners box = new GameObject("Box").AddComponent<RoomFromCorners>();
        MeshFilter wall = Face("Wall"), top = Face("Top"), ceiling = Face("Ceiling");
        ceiling.mesh = new Mesh { vertices = new Vector3[4] };
        box.g1 = Face("Floor").gameObject; box.g2 = wall.gameObject; box.g3 = box.g4 = Face("Side").gameObject; box.g5 = top.gameObject; box.g6 = ceiling.gameObject;
        Player.Frames(1);
        // The wall runs 4 along z and 1 up from the origin, so its corners are (0,0,0), (0,0,4),
        // (0,1,4), (0,1,0) in that order.
        Assert.Equal(new[] { Vector3.zero, new Vector3(0, 0, 4), new Vector3(0, 1, 4), new Vector3(0, 1, 0) }, wall.sharedMesh.vertices);
        // Both triangles fan from vertex 0: (0, 2, 1) and (0, 3, 2).
        Assert.Equal(new[] { 0, 2, 1, 0, 3, 2 }, wall.sharedMesh.triangles);
        // uv2 is measured in edge lengths, so the corner opposite vertex 0 sits at (4, 1).
        Assert.Equal(new Vector2(4, 1), wall.sharedMesh.uv2[2]);
        // The collider holds the same mesh object as the filter, not a copy.
        Assert.Same(wall.sharedMesh, wall.GetComponent<MeshCollider>().sharedMesh);
        Assert.Equal(new Vector3(1, 1, 4), top.sharedMesh.vertices[3]);
        Assert.Equal(new Vector2(5, 5), ceiling.sharedMesh.uv2[2]);
    }

    [Fact]
    public void Tools_save_mesh_collider()
    {
        Menu();
        GameObject go = new GameObject("Part", typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer));
        go.AddComponent<SaveMesh>();
        Player.Frames(1);
        Assert.Equal(new Vector3(0.5f, 2, 0.5f), go.GetComponent<BoxCollider>().size);
        Assert.Equal(new Vector3(0, 0.5f, 0), go.GetComponent<BoxCollider>().center);
    }

    [Fact]
    public void Tools_image_read_test_reads_a_picture_and_lets_the_file_go()
    {
        GameObject holder = new GameObject("ImageReadTest");
        // The holder is inactive before AddComponent, so in Unity the component gets no Awake or
        // Start; only SaveImage runs.
        holder.SetActive(false);
        string path = Path.Combine(Path.GetTempPath(), "weldadex-image-read-" + Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
        // SaveImage hands back the file's bytes unchanged, even though these three bytes are not a
        // real picture.
        Assert.Equal(new byte[] { 1, 2, 3 }, holder.AddComponent<ImageReadTest>().SaveImage(path));
        // Opening for write with FileShare.None throws if the file is still open, so this line
        // shows SaveImage let it go.
        using (new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None)) { }
        File.Delete(path);
    }

    [Fact]
    public void Tools_flashing_by_keys_and_by_touch_a_tap_beside_ends_it()
    {
        ArOnFloor();
        Do("click Button_Place");
        ProductsController pc = ProductsController.Instance;
        Transform p = pc.CurrentProduct;
        HighlightableObject ho = p.GetComponent<HighlightableObject>();
        p.gameObject.AddComponent<ProductsFlashingController>();
        // The L key starts flashing between blue and cyan; K stops it.
        Do("key L");
        Assert.True(ho.IsFlashing);
        Assert.Equal(new[] { Color.blue, Color.cyan }, new[] { ho.FlashingColorMin, ho.FlashingColorMax });
        Do("key K");
        Assert.False(ho.IsFlashing);

        // the tool selects and ends a selection itself (no ClickToCancel beside it)
        Do("click Button_Cancel");
        // With ClickToCancel removed, only ObjectMoveAndRotAndScale decides selection; it is given
        // the controller's objectLayer to hit products.
        Object.Destroy(pc.GetComponent<ClickToCancel>());
        ObjectMoveAndRotAndScale tool = pc.gameObject.AddComponent<ObjectMoveAndRotAndScale>();
        tool.objectLayer = pc.objectLayer;
        Do("frames 1");
        // Touching a point 0.45 above the product's origin selects it and starts the flashing.
        Vector3 s = Camera.main.WorldToScreenPoint(p.position + new Vector3(0, 0.45f, 0));
        Do(F("touch {0} {1}", s.x, s.y));
        Assert.True(ho.IsFlashing && pc.CurrentProduct == p);
        // A touch at (300, 300), away from the product, clears the selection and stops the
        // flashing.
        Do("touch 300 300");
        Assert.True(!ho.IsFlashing && pc.CurrentProduct == null);
    }

    [Fact]
    public void Tools_highlight_toggles_and_mtoggle_groups()
    {
        Menu();
        HighlightingToggle h = new GameObject("H").AddComponent<HighlightingToggle>();
        // Adding HighlightingToggle also brings a HighlightableObject on the same object,
        // constantly green while active.
        HighlightableObject ho = h.GetComponent<HighlightableObject>();
        Assert.True(ho.IsConstant && ho.ConstantColor == Color.green);
        h.gameObject.SetActive(false);
        Assert.False(ho.IsConstant);

        GameObject group = new GameObject("Group");
        // MToggles made under one parent form a group; each gets one On, one Off and one Disable
        // child.
        MToggle T(string name)
        {
            GameObject go = new GameObject(name, typeof(Button));
            go.transform.SetParent(group.transform);
            MToggle t = go.AddComponent<MToggle>();
            GameObject[] Part(string n) { GameObject p = new GameObject(n); p.transform.SetParent(go.transform); return new[] { p }; }
            t.selectObject = Part("On");
            t.dSelectObject = Part("Off");
            t.disableObject = Part("Disable");
            return t;
        }
        MToggle a = T("A"), b = T("B");
        bool? told = null;
        a.onClick = (t, on) => { told = on; return true; };
        Do("click A");
        Assert.True(a.On && told == true && a.selectObject[0].activeSelf && !a.dSelectObject[0].activeSelf);
        // Turning B on turns A off, because they share a group.
        Do("click B");
        Assert.True(b.On && !a.On && !a.selectObject[0].activeSelf && a.dSelectObject[0].activeSelf);
        // By default a toggle that is on can be turned off again, leaving none of the group on.
        Do("click B");
        Assert.False(b.On);
        b.mToggleType = MToggle.MToggleType.MustChooseOne;
        // With MustChooseOne the first click turns B on and the second leaves it on.
        Do("click B");
        Do("click B");
        Assert.True(b.On);
        a.Disable = true;
        // A disabled toggle ignores the click and shows only its Disable part.
        Do("click A");
        Assert.False(a.On);
        Assert.True(a.disableObject[0].activeSelf && !a.selectObject[0].activeSelf && !a.dSelectObject[0].activeSelf);
        Object.Destroy(a.gameObject);   // a destroyed toggle leaves its group
        // After the destroy, a click on B leaves the group's list holding only b.
        Do("click B");
        Assert.Equal(new[] { b }, MToggle.toggles[group.transform][0]);
    }

    [Fact]
    public void Tools_billboard_and_finger_touch()
    {
        Menu();
        Camera.main.transform.rotation = Quaternion.Euler(0, 90, 0);
        ARUIController sign = new GameObject("Sign").AddComponent<ARUIController>();
        sign.transform.position = new Vector3(2, 0, 5);
        FingerTouch piece = new GameObject("Piece").AddComponent<FingerTouch>();
        Do("drag 900 500 1000 500 10");
        // Before Activate is set, the drag leaves the piece at the origin.
        Assert.Equal(Vector3.zero, piece.transform.position);
        piece.Activate = true;
        Do("frames 1");
        // After one frame the sign's forward points from the sign toward the camera.
        Near((Camera.main.transform.position - sign.transform.position).normalized, sign.transform.forward);
        // 10 px right a frame: 1 unit along the camera's right, world -z at yaw 90
        Do("drag 900 500 1000 500 10");
        // Ten frames of 1 unit each bring the piece to z = -10.
        Near(new Vector3(0, 0, -10), piece.transform.position);
        Do("pinch 200 10");
        // The pinch turns the piece 20 degrees about y.
        Assert.Equal(20f, piece.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void Tools_expanded_view_and_zhedang()
    {
        Menu();
        GameObject canvas = B.Canvas("Overlay", true, typeof(ZheDang));
        B.Img("Spot", canvas, -700, 300, 200, 200);
        Toggle toggle = B.Tog("Expand", canvas, "展开", true, 700, 300);
        ExpandedView view = toggle.gameObject.AddComponent<ExpandedView>();
        view.rect = (RectTransform)B.Ui("Drawer", canvas, 0, 0, 400, 400).transform;
        view.image_kai = B.Img("Kai", canvas, 0, 0, 10, 10);
        view.image_guan = B.Img("Guan", canvas, 0, 0, 10, 10);
        Do("frames 1");
        // Turning the toggle off slides the drawer to y 1456 and shows Kai instead of Guan;
        // turning it on brings the drawer back to 0.
        Do("toggle Expand off");
        Until(() => view.rect.localPosition.y == 1456, "the view did not close");
        Assert.True(view.image_kai.enabled && !view.image_guan.enabled);
        Do("toggle Expand on");
        Until(() => view.rect.localPosition.y == 0, "the view did not open");

        ZheDang zd = canvas.GetComponent<ZheDang>();
        // With the screen centre at (960, 540), (260, 840) is 700 left and 300 up of it, where
        // Spot was placed; (960, 100) lies on no UI element.
        Input.SetMouse(new Vector3(260, 840, 0), false);
        Do("frames 1");
        Assert.True(zd.CheckGuiRaycastObjects());
        Input.SetMouse(new Vector3(960, 100, 0), false);
        Do("frames 1");
        Assert.False(zd.CheckGuiRaycastObjects());
    }
}
