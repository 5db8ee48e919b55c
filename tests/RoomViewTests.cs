// The room view (scene 2) as the hand uses it: adding products from the catalogue onto the floor, a wall or the
// ceiling (a blue box, then the OBJ model), selecting, moving, turning and lifting them (touches and handles),
// their actions (introduction, replace, copy, delete, cancel) and the menu (clear all, scene adjust, save and
// quit, return). Most run on page-t1; adding runs on the backend's camera set cam-t7, an empty room whose level
// camera has the floor, the far wall and the ceiling under the app's placing points.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WeldadexExample;
using Xunit;

/// <summary>
/// Drives the room view end to end through a scripted player. Each test boots the app with settings
/// edited for a design and a mode, waits until every product's model is shown, and then issues
/// touch, drag, twist, lift and click commands. It checks product transforms, which panels are
/// showing and the ProductsController's state. The helpers read the loaded scene, so Open must run
/// before any of them. The save tests quit and reopen the stored design from the same data folder
/// to compare what came back.
/// </summary>
public class RoomViewTests : JobTest
{
    /// <summary>
    /// Reads Instance on every access rather than caching it, so after Player.Quit and a second
    /// Open it gives whatever instance is current then.
    /// </summary>
    static ProductsController PC { get { return ProductsController.Instance; } }
    const string Sofa = "1150 480";   // a point on page-t1's sofa p103, away from its handles
    const string Empty = "300 900";   // the left wall: no product there

    /// <summary>
    /// The defaults open page-t1 for editing. DataFolder is changed only when a folder is given, so
    /// a reopen can read from the folder a previous run saved into.
    /// </summary>
    void Open(string design = "page-t1", string type = "edit", string folder = null)
    {
        Boot("settings.json", s =>
        {
            s.Interface.slide_page_id = design;
            s.Interface.type = type;
            if (folder != null) s.DataFolder = folder;
        });
        Until(Loaded, "room view not loaded", 60);
    }

    /// <summary>The room built and every product's model shown (ModelPool empties the design's list as it loads).</summary>
    internal static bool Loaded()
    {
        // The scene must be build index 2 with its Down object, the design's product list emptied
        // and no blue boxes pending. The null check on PC comes before the loop reads PC.products.
        if (SceneManager.GetActiveScene().buildIndex != 2 || PC == null || GameObject.Find("Down") == null
            || CameraSettingData.Instance.LoginProductData.Count > 0 || ModelPool.Instance.TheBlueBox.Count > 0) return false;
        // Inactive children are searched too, and any renderer still disabled means that model is
        // not yet shown.
        foreach (Transform p in PC.products)
            foreach (MeshRenderer r in p.GetComponentsInChildren<MeshRenderer>(true))
                if (!r.enabled) return false;
        return true;
    }

    /// <summary>
    /// List.Find gives null when no product has the id, so a wrong id fails later in the caller
    /// rather than here.
    /// </summary>
    static Transform Product(string id) { return PC.products.Find(p => Data(p).id == id); }
    static ProductItemData Data(Transform p) { return p.GetComponent<ProductsInfo>().productItemData; }
    static bool Active(string name) { return Player.Find(name) != null; }
    static string Text(string name) { return Player.Find(name).GetComponent<Text>().text; }

    /// <summary>
    /// Casts from the screen point through the main camera, up to 100 units and against the given
    /// layers only. The returned point is where the app's own placing ray should land.
    /// </summary>
    static Vector3 Hit(float x, float y, LayerMask mask)
    {
        Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(x, y, 0)), out RaycastHit hit, 100f, mask));
        return hit.point;
    }

    /// <summary>
    /// The distance must be strictly below d, which defaults to 0.01 world units.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float d = 0.01f)
    {
        Assert.True(Vector3.Distance(expected, actual) < d, "expected " + expected + ", got " + actual);
    }

    /// <summary>A screen point as the commands take it: where a 3D object shows, moved by (dx, dy).</summary>
    static string At(Transform t, float dx = 0, float dy = 0)
    {
        // The invariant culture keeps a dot in the numbers, so a comma-decimal locale cannot split
        // one coordinate into two space-separated command words.
        Vector2 p = Player.ScreenPoint(t.gameObject);
        return string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.x + dx, p.y + dy);
    }

    /// <summary>A button's click as the hand's click does it, with no frame run after it.</summary>
    static void Press(GameObject button) { button.GetComponentInParent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null)); }

    /// <summary>The hand picks a catalogue tile: a click (its model list comes), a second click closes the panel
    /// (invoked as the click does, with no frame run after it).</summary>
    void Pick(string name)
    {
        // The tile must be visible and the loading panel gone before the tile can be clicked.
        Until(() => !Active("LoadPanel") && Active(name), "no tile " + name);
        Do("frames 2");   // the tile's Start hooks its button
        ProductItem tile = Player.Find(name).GetComponentInParent<ProductItem>();
        Do("click " + name);
        // The first click starts the tile's model list, and this flag marks it ready.
        Until(() => tile.OBJFILESInitFinish, "no model list for " + name);
        // The second click closes the panel without running a frame, so the caller can see the
        // state the handler left, such as a blue box that is still pending.
        Press(tile.gameObject);
    }

    void Add(string name, bool ornaments = false)
    {
        // With the ornaments flag the catalogue is switched to another category through Btn_Type
        // before the tile is picked.
        Do("click Button_AddProduct");
        if (ornaments)
        {
            Until(() => Active("Btn_Type"), "no catalogue");
            Do("click Btn_Type");
            Do("click 饰品");
        }
        Pick(name);
    }

    // ---------- adding products ----------

    [Fact]
    public void Added_floor_product_shows_a_blue_box_at_the_floor_point_then_its_model_selected()
    {
        Open("cam-t7", "add");
        Transform cam = Camera.main.transform;
        // Turning the camera 20 degrees about world up makes the later forward check prove the
        // product turns to follow the camera, not just to a world axis.
        cam.Rotate(0, 20, 0, Space.World);
        // The floor placing point sits at the screen's centre line, a tenth of the way up.
        Vector3 floor = Hit(Screen.width / 2, Screen.height / 10, PC.layerMask_Ground);
        Add("Oslo armchair");

        // No frame has run since the pick, so the blue box is still there and exactly one exists.
        GameObject box = Assert.Single(ModelPool.Instance.TheBlueBox.Values);
        Near(floor, box.transform.position);
        // The box's scale is read now, because the box is destroyed once the model shows.
        Vector3 boxSize = box.transform.GetChild(0).localScale;
        Until(Loaded, "model not loaded");
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(box == null);
        Transform chair = Assert.Single(PC.products);
        Assert.Equal("p101", Data(chair).id);
        // Size is divided by 1000 and its y and z are swapped for the box. For example, a Size of
        // (800, 900, 700) expects a box scale of (0.8, 0.7, 0.9).
        Vector3 size = Data(chair).Size / 1000f;
        Near(new Vector3(size.x, size.z, size.y), boxSize);
        Near(floor, chair.position);
        // The expected forward is the horizontal direction from the camera to the floor point.
        Near(Vector3.ProjectOnPlane(floor - cam.position, Vector3.up).normalized, chair.forward);   // turned the way the camera looks at it
        Assert.NotEmpty(chair.GetComponentsInChildren<MeshFilter>());
        // Each mesh must have at least eight vertices, as many as a box has corners.
        foreach (MeshFilter mf in chair.GetComponentsInChildren<MeshFilter>()) Assert.True(mf.sharedMesh.vertices.Length >= 8);
        // the new product is selected: its actions instead of the menu, and the operation guide the first time
        Assert.Same(chair, PC.CurrentProduct);
        Assert.True(Active("Panel_Product") && !Active("Panel_Menu") && Active("Panel_OperationIntroduce"));
        // execute stays false while the operation guide is open, and closing the guide sets it
        // back to true.
        Assert.False(PC.execute);
        Do("click Button_Close");
        Assert.True(PC.execute);
    }

    [Fact]
    public void Wall_and_ceiling_products_go_onto_their_surface_once_each()
    {
        Open("cam-t7", "add");
        // The wall placing point is at screen centre and the ceiling point is five sixths of the
        // way up the screen.
        Vector3 wall = Hit(Screen.width / 2, Screen.height / 2, PC.layerMask_Wall);
        Vector3 ceiling = Hit(Screen.width / 2, Screen.height * 5 / 6, PC.layerMask_Ceiling);
        Add("Round mirror", true);
        Until(Loaded, "mirror not loaded");
        Transform mirror = Product("p208");
        Near(wall, mirror.position);
        Near(Vector3.forward, mirror.forward);   // facing into the wall
        // Closing the guide and then cancelling deselects the mirror before the second product is
        // added.
        Do("click Button_Close");
        Do("click Button_Cancel");

        Add("Globe pendant", true);
        // Before the pendant's model loads, its blue box already sits at the ceiling point.
        Near(ceiling, Assert.Single(ModelPool.Instance.TheBlueBox.Values).transform.position);
        Until(Loaded, "pendant not loaded");
        Near(ceiling, Product("p201").position);
        // one object a product: no second copy without data
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<ProductsInfo>().Length);
    }

    [Fact]
    public void Placing_where_the_ray_meets_no_surface_warns_and_adds_nothing()
    {
        Open();   // page-t1's camera looks down: the ceiling is not under the placing point
        Add("Globe pendant", true);
        // Two frames pass so that any deferred add would have time to appear.
        Do("frames 2");
        // page-t1 holds four products, and the count must stay at four.
        Assert.Equal(4, PC.products.Count);
        Assert.Empty(ModelPool.Instance.TheBlueBox);
        // The warning counts as shown when its text alpha is above one half.
        Assert.True(Player.Find("Panel_Menu/Text_Warning").GetComponent<Text>().color.a > 0.5f);
    }

    [Fact]
    public void Replacing_a_selected_product_puts_one_of_its_category_in_its_place()
    {
        Open();
        Do("touch " + Sofa);
        Transform sofa = Product("p103");
        // The position and angles are kept so the replacement can be compared against them.
        Vector3 at = sofa.position, angles = sofa.eulerAngles;
        Do("click Button_Replace");
        // Interaction is held off while the replacement list is open.
        Assert.False(PC.execute);
        // The list offers the Lund sofa, a product of the same category as the selected sofa.
        Until(() => !Active("LoadPanel") && Active("Lund 2-seat sofa"), "no replacement list");
        Do("click Button_Close");   // closed without a pick: still selected
        Assert.True(PC.execute && PC.CurrentProduct == sofa && Active("Panel_Product"));
        Do("click Button_Replace");
        Pick("Lund 2-seat sofa");
        Until(Loaded, "replacement not loaded");
        // The old sofa is destroyed, while the product count stays at four.
        Assert.True(sofa == null);
        Assert.Equal(4, PC.products.Count);
        Transform lund = Product("p104");
        Near(at, lund.position);
        Near(angles, lund.eulerAngles);
    }

    // ---------- model loading ----------

    [Fact]
    public void Products_added_while_others_load_all_load_and_a_failed_mesh_file_makes_no_mesh()
    {
        Open();
        // table is p106's first mesh file. missing names an OBJ file that does not exist and has
        // an empty picture file.
        OBJFILE table = Data(Product("p106")).OBJFILES[0], missing = new OBJFILE();
        missing.ValidData.objfile = "missing.obj";
        missing.ValidData.picfile = string.Empty;
        // Builds p106 items that differ only in uid and in their mesh files.
        ProductItemData Item(long uid, params OBJFILE[] files) { return new ProductItemData { uid = uid, id = "p106", sourceIndex = 2, OBJFILES = new List<OBJFILE>(files) }; }
        ProductItemData broken = Item(5, missing, table);
        ModelPool.Instance.AddData(Item(1));   // no mesh files: done at once
        ModelPool.Instance.AddData(Item(2, table));
        ModelPool.Instance.AddData(Item(3, table));   // the loader waits for 2 only
        // The list overload adds the unloaded item alongside the broken one.
        ModelPool.Instance.AddData(new List<ProductItemData> { Item(4, table), broken });
        Until(Loaded, "added products not loaded");
        // The four products of page-t1 plus the five added items make nine.
        Assert.Equal(9, PC.products.Count);
        Transform p = PC.products.Find(t => Data(t) == broken);
        // The broken item's first unit, from the missing file, ends with no MeshFilter.
        Assert.Empty(p.GetChild(0).GetComponentsInChildren<MeshFilter>());

        // a second load on the same unit: its picture and tint go to its own new mesh
        CreateModel unit = p.GetChild(1).GetComponent<CreateModel>();
        OBJFILE tinted = new OBJFILE();
        tinted.ValidData.objfile = table.ValidData.objfile;
        tinted.ValidData.picfile = table.ValidData.picfile;
        tinted.ValidData.color = Color.red;
        bool done = false;
        // The callback only sets done, and the wait below polls that flag.
        unit.LoadModel(tinted, pic => done = true);
        Until(() => done, "second load not done");
        // The second load's mesh is the unit's second child and takes the red tint. The first
        // child's mesh keeps its own colour.
        Assert.Equal(new Color(1, 0, 0, 0.1f), unit.transform.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.color);
        Assert.NotEqual(new Color(1, 0, 0, 0.1f), unit.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().material.color);
    }

    [Fact]
    public void Obj_text_keeps_faces_without_a_material_or_with_relative_indices_in_a_comma_locale_and_splits_by_material()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as its decimal separator, so this parses 0.5 in a culture where
        // current-culture parsing would misread it. The finally block restores the culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            GameObject go = new GameObject("Obj");
            // The first vertex carries three extra numbers after its position. The face comes
            // before any usemtl and uses relative indices: -3, -2 and -1 name the last three
            // vertices, which become 0, 1 and 2.
            go.AddComponent<OBJLoader>().LoadOBJ("v 0 0 0.5 1 0 0\nv 1 0 0.5\nv 0 1 0.5\nf -3 -2 -1\n");
            Mesh m = go.GetComponentInChildren<MeshFilter>().sharedMesh;
            Assert.Equal(new[] { 0, 1, 2 }, m.triangles);
            Assert.Equal(new Vector3(0, 0, 0.5f), m.vertices[0]);

            // splitByMaterial is static, so the finally block resets it to keep other tests
            // unaffected.
            OBJLoader.splitByMaterial = true;
            go = new GameObject("Split");
            // Each material gets one triangle, so the group splits into two meshes named red and
            // blue, each holding three indices.
            go.AddComponent<OBJLoader>().LoadOBJ("g box\nusemtl red\nv 0 0 0\nv 1 0 0\nv 0 1 0\nv 1 1 0\nf 1 2 3\nusemtl blue\nf 2 4 3\n");
            MeshFilter[] parts = go.GetComponentsInChildren<MeshFilter>();
            Assert.Equal(new[] { "red", "blue" }, System.Array.ConvertAll(parts, f => f.name));
            Assert.All(parts, f => Assert.Equal(3, f.sharedMesh.triangles.Length));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
            OBJLoader.splitByMaterial = false;
        }
    }

    // ---------- select, move, turn, lift ----------

    [Fact]
    public void Touch_selects_then_one_finger_moves_on_the_floor_and_two_turn_and_lift()
    {
        Open();
        Do("touch " + Sofa);
        Transform sofa = Product("p103");
        Assert.Same(sofa, PC.CurrentProduct);
        Assert.True(Active("Panel_Product") && !Active("Panel_Menu") && Active("Handle_Move") && Active("Handle_Rotate"));

        Vector3 from = sofa.position;
        // Drags 200 pixels to the right in 10 steps, starting on the sofa point.
        Do("drag 1150 480 1350 480 10");
        // The expected shift is along x only, with a looser tolerance of 0.05.
        Near(from + new Vector3(200 * Player.FrameTime * 0.2f, 0, 0), sofa.position, 0.05f);
        float yaw = sofa.eulerAngles.y;
        Do("twist 45");
        // A two-finger twist of 45 must turn the yaw by more than 45 degrees.
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, sofa.eulerAngles.y)) > 45f, "not turned: " + sofa.eulerAngles);
        Do("lift 100");
        Assert.True(sofa.position.y > 0.5f, "not lifted: " + sofa.position);
    }

    [Fact]
    public void The_arrow_lifts_between_the_floor_and_its_limit_showing_the_height_and_the_ring_turns()
    {
        Open();
        Do("touch " + Sofa);
        // The arrow is Handle_Move's first child, and its screen point is where the drags start.
        Transform sofa = Product("p103"), arrow = GameObject.Find("Handle_Move").transform.GetChild(0);
        // A drag 100 pixels down the screen tries to push the sofa under the floor.
        Do("drag " + At(arrow) + " " + At(arrow, 0, -100) + " 10");
        Assert.Equal(0f, sofa.position.y);   // not below the floor
        Do("drag " + At(arrow) + " " + At(arrow, 0, 400) + " 40");
        Assert.InRange(sofa.position.y, 2.5f, 2.7f);   // 2.5 above the floor, and one step
        // The label shows the height truncated to whole centimetres. For example, a height of 2.55
        // reads 255CM.
        Assert.Equal((int)(sofa.position.y * 100) + "CM", Text("Text_High"));

        // the ring, taken behind the product, turns it by the angle the hand sweeps round the product's point
        Transform grip = GameObject.Find("Handle_Rotate").transform.GetChild(0);
        // p is the screen offset, from the grip's own screen point, of a point 0.6 behind the grip
        // and slightly raised.
        Vector2 p = (Vector2)Camera.main.WorldToScreenPoint(grip.TransformPoint(new Vector3(0, 0.02f, -0.6f))) - Player.ScreenPoint(grip.gameObject);
        // swept is the angle change of the hand around the grip's screen point when the hand moves
        // 100 pixels right. For p = (0, -100) it is atan2(-100, 100) minus atan2(-100, 0), which
        // is -45 minus -90, giving 45 degrees.
        float yaw = sofa.eulerAngles.y, swept = (System.MathF.Atan2(p.y, p.x + 100) - System.MathF.Atan2(p.y, p.x)) * Mathf.Rad2Deg;
        Do("drag " + At(grip, p.x, p.y) + " " + At(grip, p.x + 100, p.y) + " 10");
        // The yaw must change by minus swept, give or take half a degree.
        Assert.InRange(Mathf.DeltaAngle(yaw, sofa.eulerAngles.y), -swept - 0.5f, -swept + 0.5f);
        // The ring turns only about the vertical axis, so x and z stay at zero.
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(0f, sofa.eulerAngles.x)) < 0.01f && Mathf.Abs(Mathf.DeltaAngle(0f, sofa.eulerAngles.z)) < 0.01f);
    }

    [Fact]
    public void Wall_product_slides_along_its_wall_without_handles_and_copies_onto_a_wall()
    {
        Open();
        // p112 is a wall product.
        Transform shelf = Product("p112");
        Do("touch " + At(shelf));
        Assert.Same(shelf, PC.CurrentProduct);
        Assert.False(Active("Handle_Move") || Active("Handle_Rotate"));
        Vector3 from = shelf.position;
        // Drags 100 pixels up and to the right, starting on the shelf.
        Do("drag " + At(shelf) + " " + At(shelf, 100, 100) + " 10");
        // z stays the same to three decimals, so the shelf stays in the wall's plane.
        Assert.Equal(from.z, shelf.position.z, 3);
        Assert.True(shelf.position.x > from.x + 0.5f && shelf.position.y > from.y + 0.5f, "not moved along the wall: " + shelf.position);
        Near(Vector3.forward, shelf.forward);

        // The copy of a wall product goes to the wall point at screen centre, not next to the
        // original.
        Vector3 wall = Hit(Screen.width / 2, Screen.height / 2, PC.layerMask_Wall);
        Do("click Button_Copy");
        Transform copy = PC.CurrentProduct;
        Assert.NotSame(shelf, copy);
        Near(wall, copy.position);
        // page-t1's four products plus the copy make five.
        Assert.Equal(5, PC.products.Count);
    }

    [Fact]
    public void Ceiling_product_neither_moves_nor_turns_and_shows_no_handles()
    {
        Open();
        Transform pendant = Product("p201");
        Do("touch 960 1000");   // the pendant's box, under the ceiling
        Assert.Same(pendant, PC.CurrentProduct);
        Assert.False(Active("Handle_Move") || Active("Handle_Rotate"));
        Vector3 at = pendant.position;
        Quaternion rot = pendant.rotation;
        // Both a drag and a twist are tried, and the pendant's position and rotation must not
        // change.
        Do("drag 960 1000 1100 900 10");
        Do("twist 45");
        Near(at, pendant.position);
        Assert.Equal(rot, pendant.rotation);
    }

    [Fact]
    public void A_quick_tap_on_empty_space_deselects_but_a_long_press_does_not()
    {
        Open();
        Do("touch " + Sofa);
        Do("drag " + Empty + " " + Empty + " 10");   // held for 0.4 s
        Assert.NotNull(PC.CurrentProduct);
        // A short touch on the same empty point clears the selection and brings back the menu.
        Do("touch " + Empty);
        Assert.Null(PC.CurrentProduct);
        Assert.True(Active("Panel_Menu") && !Active("Panel_Product") && !Active("Handle_Move"));
    }

    // ---------- product actions ----------

    [Fact]
    public void Product_actions_introduce_copy_delete_and_cancel()
    {
        Open();
        Do("touch " + Sofa);
        Transform sofa = Product("p103");
        // The press runs no frame afterwards, so the loading name can be seen before getSection
        // answers.
        Press(Player.Find("Button_Introduction"));
        Assert.Equal("加载中", Text("Text_Name"));   // until getSection answers
        Image picture = Player.Find("Image_Product").GetComponent<Image>();
        // The picture must be replaced by something other than the controller's default sprite.
        Until(() => Text("Text_Name") == "Fjord 3-seat sofa" && picture.sprite != PC.defult_Sprite, "no introduction (getSection)");
        Do("tap Mask");
        // The panel name is spelled Panal in the scene.
        Assert.False(Active("Panal_ProductIntroduce"));
        Press(Player.Find("Button_Introduction"));   // again: at once, from what the product keeps
        Assert.Equal("Fjord 3-seat sofa", Text("Text_Name"));
        Do("tap Mask");

        // A floor product's copy goes to the floor placing point.
        Vector3 floor = Hit(Screen.width / 2, Screen.height / 10, PC.layerMask_Ground);
        Do("click Button_Copy");
        Transform copy = PC.CurrentProduct;
        Assert.Equal(5, PC.products.Count);
        Assert.NotSame(sofa, copy);
        Assert.Equal("p103", Data(copy).id);
        // The copy shares the id but gets its own uid.
        Assert.NotEqual(Data(sofa).uid, Data(copy).uid);
        Near(floor, copy.position);

        // Deleting the copy destroys it, clears the selection and shows the menu again.
        Do("click Button_Delete");
        Assert.True(copy == null);
        Assert.Equal(4, PC.products.Count);
        Assert.Null(PC.CurrentProduct);
        Assert.True(Active("Panel_Menu"));

        Do("touch " + Sofa);
        // Cancel only deselects, and the sofa stays in the room.
        Do("click Button_Cancel");
        Assert.Null(PC.CurrentProduct);
        Assert.True(sofa != null && Active("Panel_Menu") && !Active("Panel_Product"));
    }

    [Fact]
    public void A_copied_spu_product_is_saved_with_its_bom_order()
    {
        // The folder is kept so the reopen reads the data this run saves.
        Open("page-t1", "clone");
        string folder = Settings.DataFolder;
        Do("touch " + Sofa);
        Do("click Button_Copy");
        // Deselects before saving.
        Do("touch " + Empty);
        Do("click Button_SaveAndQuit");
        // Confirms without typing a name.
        Do("click Button_Ok");
        Until(() => Player.Finished, "not finished");
        // After saving, slide_page_id holds the stored design's id.
        string id = DataManager.Instance.slide_page_id;

        Player.Quit();
        Open(id, "edit", folder);
        Transform[] sofas = PC.products.FindAll(p => Data(p).id == "p103").ToArray();
        Assert.Equal(2, sofas.Length);
        // Both the sofa and its copy come back with the finish entry of their order.
        Assert.All(sofas, p => Assert.Equal("fabric", Data(p).order["finish"]));
    }

    // ---------- the menu ----------

    [Fact]
    public void Clear_all_asks_first_then_empties_the_room()
    {
        Open();
        Transform[] before = PC.products.ToArray();
        Do("click Button_EmptyEvery");
        Assert.True(Active("Panel_ClearAll"));
        // Interaction is held off while the question is showing.
        Assert.False(PC.execute);
        // Button_Wait backs out, and the four products stay.
        Do("click Button_Wait");
        Assert.Equal(4, PC.products.Count);
        Do("click Button_EmptyEvery");
        Do("click Button_Sure");
        Assert.Empty(PC.products);
        // Every product object from before is destroyed.
        Assert.All(before, p => Assert.True(p == null));
        Assert.True(PC.execute && !Active("Panel_LittleWindows"));
    }

    [Fact]
    public void Scene_adjust_swatch_changes_the_background_and_return_closes_with_other_lists_never_opened()
    {
        Open();
        Image background = GameObject.Find("Image_Background").GetComponent<Image>();
        Sprite photo = background.sprite;
        Do("click Button_SceneAdjust");
        Assert.False(PC.execute);
        // Opens the wall swatch list.
        Do("click Toggle_Wall");
        // the design's wall (1) is the swatch turned on
        Assert.True(Player.Find("墙面2").transform.parent.GetComponentInChildren<Toggle>().isOn);
        // a failed download leaves the background and keeps nothing: the next tap fetches it again
        string http = DataManager.Instance.loadingHttp;
        // Points downloads at a free loopback port where nothing listens, so the download fails.
        DataManager.Instance.loadingHttp = "http://127.0.0.1:" + WeldadexServer.Backend.FreePort() + "/";
        Do("click 墙面3");
        // The loader window must close after the failure.
        Until(() => !Active("Panel_LittleWindows"), "the loader stayed");
        Assert.Same(photo, background.sprite);
        DataManager.Instance.loadingHttp = http;
        // Picks another swatch first, so the next tap on the third one is a change that has to be
        // fetched again.
        Do("click 墙面2");
        Do("click 墙面3");
        Until(() => background.sprite != photo, "background not changed");
        Sprite wall3 = background.sprite;
        // The stored value is one less than the number in the swatch's name, so the third swatch
        // is stored as 2.
        Assert.Equal("2", DataManager.Instance.dic_Wall_Floor_Curtain["wall"]);
        Assert.Equal("更改为  墙面3", Text("Image_Warning/Text"));
        Do("click 墙面1");
        Until(() => background.sprite != wall3, "background not changed");
        Do("click 墙面3");   // kept from the first time: no download
        Assert.Same(wall3, background.sprite);
        Do("tap Panel_SceneAdjust");   // a press beside the lists closes them
        // The list closes and its toggle turns off.
        Assert.False(Active("Panel_Wall") || Player.Find("Toggle_Wall").GetComponent<Toggle>().isOn);

        Do("click Panel_SceneAdjust/Button_Return");
        Assert.True(Active("Panel_Menu") && !Active("Panel_SceneAdjust"));
        // execute is true again after Return.
        Assert.True(PC.execute);
    }

    [Fact]
    public void Save_and_quit_stores_the_design_that_then_opens_with_its_products_and_swatches()
    {
        Open("page-t1", "clone");   // a clone is stored as a new design
        string folder = Settings.DataFolder;
        Do("click Button_SceneAdjust");
        Do("click Toggle_Wall");
        Do("click 墙面3");
        Do("click Panel_SceneAdjust/Button_Return");
        Do("touch " + Sofa);
        Do("drag 1150 480 1350 480 10");
        Do("touch " + Empty);
        // Each product is recorded by id, position to two decimals and yaw to whole degrees, so
        // small float drift across the save does not count.
        var saved = PC.products.ConvertAll(p => Data(p).id + " " + p.position.ToString("F2") + " " + p.eulerAngles.y.ToString("F0"));
        Do("click Button_SaveAndQuit");
        Do("type InputField My room");
        Do("click Button_Ok");
        Until(() => Player.Finished, "not finished");
        // LastDesignScheme reads success after a completed save.
        Assert.Equal("success", Player.Activity.LastDesignScheme);
        string id = DataManager.Instance.slide_page_id;
        Assert.NotEqual("page-t1", id);
        // The new id must be neither page-t1 nor empty.
        Assert.NotEqual(string.Empty, id);

        Player.Quit();
        Open(id, "edit", folder);
        Assert.Equal("My room", DataManager.Instance.val["name"]);
        // The wall swatch chosen before saving comes back.
        Assert.Equal("2", DataManager.Instance.dic_Wall_Floor_Curtain["wall"]);
        var opened = PC.products.ConvertAll(p => Data(p).id + " " + p.position.ToString("F2") + " " + p.eulerAngles.y.ToString("F0"));
        // Both lists are sorted, because products may come back in a different order.
        saved.Sort();
        opened.Sort();
        Assert.Equal(saved, opened);
    }

    [Fact]
    public void Cancelling_the_save_dialog_goes_on_editing_and_keeps_the_name()
    {
        Open();
        Do("click Button_SaveAndQuit");
        Do("type InputField Draft");
        // Button_Cancle is spelled as it is in the scene.
        Do("click Button_Cancle");
        Assert.False(Player.Finished);
        // Editing goes on: no loader window, no dialog, and interaction is allowed.
        Assert.True(PC.execute && !Active("Panel_LittleWindows") && !Active("MessageInput"));
        Do("click Button_SaveAndQuit");
        // Reopening the dialog keeps the name typed before the cancel.
        Assert.Equal("Draft", Player.Find("InputField").GetComponent<InputField>().text);
        // a message shown over the open dialog takes its own title and buttons
        GameObject input = Player.Find("MessageInput");
        // The message is shown in the dialog's parent, over the open dialog.
        Message.Show("提示", "已保存", input.transform.parent);
        Do("click Message/Panel/Button_Ok");
        Assert.True(!Active("Message") && Active("MessageInput"));
        // The dialog's own title is unchanged after the message closes.
        Assert.Equal("方案名称", input.transform.Find("Panel/Text_Title").GetComponent<Text>().text);
    }

    [Fact]
    public void Return_hands_back_to_the_host_without_a_design()
    {
        Open();
        // Return ends the run with an empty LastDesignScheme and stores no design.
        Do("click Button_Return");
        Assert.True(Player.Finished);
        Assert.Equal(string.Empty, Player.Activity.LastDesignScheme);
    }
}
