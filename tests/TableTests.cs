/*
 * Checks how the app's helpers read and reshape server replies held in Hashtables: copying and
 * re-keying tables, the paged search state of ProductPanelData, single-listener events, picture
 * choice in OBJFILE, JSON saving of ProductItemData and the axis conversions of CameraSettingData.
 * Test tables are written as flat key/value lists through T. ProductPanelData, EventManager and
 * CameraSettingData are reached through shared instances, so a test that depends on their state
 * first clears it: through reflection on the private instance field, or by removing the listener
 * it is about to add.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

// The table rules the app reads server replies with: ExtensionMethods, ProductPanelData, CameraSettingData,
// EventManager, ProductItemData/OBJFILE.
public class TableTests
{
    /// <summary>
    /// Builds a table from alternating keys and values, so T("a", 1) maps "a" to 1; an odd count
    /// makes kv[i + 1] run past the end of the array and throws.
    /// </summary>
    static Hashtable T(params object[] kv)
    {
        Hashtable t = new Hashtable();
        // The indexer overwrites rather than adds, so a repeated key keeps its last value instead
        // of throwing.
        for (int i = 0; i < kv.Length; i += 2) t[kv[i]] = kv[i + 1];
        return t;
    }

    static ProductPanelData FreshPanelData()
    {
        // Nulls the private static field so that the next read of Instance builds a new object and
        // no page, data or handler set by an earlier test leaks in.
        typeof(ProductPanelData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return ProductPanelData.Instance;
    }

    [Fact]
    public void CopyHashtable_copies_lists_but_shares_nested_tables()
    {
        Hashtable inner = T("a", 1);
        ArrayList list = new ArrayList { 1, 2 };
        Hashtable src = T("list", list, "inner", inner, "n", 5, "none", null);

        Hashtable copy = src.CopyHashtable();
        ((ArrayList)copy["list"]).Add(3);

        // The copy's ArrayList is a separate list, so adding 3 to it leaves the source at two
        // items, while a nested Hashtable is the same shared object.
        Assert.Equal(2, list.Count);
        Assert.Same(inner, copy["inner"]);
        Assert.Equal(5, copy["n"]);
        // A null value still keeps its key in the copy.
        Assert.True(copy.ContainsKey("none"));
        // CopyHashtable and GetHashtable are extension methods, so they can run on a null table
        // and return null rather than throw.
        Assert.Null(((Hashtable)null).CopyHashtable());
        Assert.Null(src.GetHashtable("missing"));
        Assert.Null(((Hashtable)null).GetHashtable("list"));
    }

    [Fact]
    public void InsertFirst_takes_key_0_once_and_sort_helpers_order_and_rekey()
    {
        Hashtable t = T("2", T("identify", "b"), "1", T("identify", "a"), "3", T("name", "no identify"));
        // InsertFirst stores its table under key "0"; a second call hits the same key and throws
        // ArgumentException.
        t.InsertFirst(T("identify", ""));
        Assert.Throws<ArgumentException>(() => t.InsertFirst(T("identify", "again")));

        // GetSortKeys orders the keys "0" to "3" even though the table was filled as "2", "1",
        // "3".
        Assert.Equal(new object[] { "0", "1", "2", "3" }, t.GetSortKeys().ToArray());

        Hashtable byIdentify = t.SortHashTable("identify");
        // SortHashTable re-keys entries by their "identify" value, so t["1"] is found under "a",
        // and of the four entries only three end up in the result.
        Assert.Equal(3, byIdentify.Count);
        Assert.Same(t["1"], byIdentify["a"]);
    }

    [Fact]
    public void SetTypeValue_restarts_the_search_only_on_a_change()
    {
        ProductPanelData d = FreshPanelData();
        d.SetTypeValue(CategoryType.Brand, "b01");
        d.data.Add("kept");
        d.page = 3;

        // Setting the value that is already current keeps page 3 and the kept item.
        d.SetTypeValue(CategoryType.Brand, "b01");
        Assert.Equal(3, d.page);
        Assert.Single(d.data);

        // A new value restarts the search: page 0, empty data, a limit of 21 and the finished flag
        // set, while each CategoryType keeps its own value.
        d.SetTypeValue(CategoryType.Category, "living");
        Assert.Equal(0, d.page);
        Assert.Empty(d.data);
        Assert.Equal(21, d.limit);
        Assert.True(d.CurrentTypeDataInitFinish);
        Assert.Equal("b01", d.GetTypeValue(CategoryType.Brand));
        Assert.Equal("living", d.GetTypeValue(CategoryType.Category));
    }

    [Fact]
    public void A_module_change_clears_listeners_while_the_old_module_is_still_set()
    {
        ProductPanelData d = FreshPanelData();
        string seen = null;
        // The handler reads the module when it runs, which shows whether clearing happens before
        // or after the new value is stored.
        d.OnClearData = () => seen = d.GetTypeValue(CategoryType.Module);

        d.SetTypeValue(CategoryType.Module, "C2");

        // "C1" is the module a fresh instance starts with.
        Assert.Equal("C1", seen);
        Assert.Equal("C2", d.GetTypeValue(CategoryType.Module));
    }

    [Fact]
    public void InitData_pages_forward_until_the_last_page_then_reports_all_loaded()
    {
        ProductPanelData d = FreshPanelData();
        int all = 0;
        d.OnAllInitData = () => all++;

        // On page 1 of 2, page moves on to 2 and the load is not yet finished.
        d.InitData(T("pagetotal", 2, "page", 1, "limit", 21, "list", new ArrayList { "p1" }));
        Assert.Equal(2, d.page);
        Assert.False(d.CurrentTypeDataInitFinish);
        Assert.Equal(0, all);

        // On the last page, page stays at 2, the finished flag is set and OnAllInitData fires
        // exactly once.
        d.InitData(T("pagetotal", 2, "page", 2, "limit", 21, "list", new ArrayList { "p2" }));
        Assert.Equal(2, d.page);
        Assert.True(d.CurrentTypeDataInitFinish);
        Assert.Equal(1, all);
        // The second reply's list is at index 0, so "p1" from the first reply does not sit ahead
        // of it.
        Assert.Equal("p2", d.data[0]);
    }

    [Fact]
    public void Categories_map_each_identify_to_its_name_and_parent_and_lists_are_keyed_by_order()
    {
        ProductPanelData d = FreshPanelData();
        Hashtable tree = T("1", T("identify", "living", "name", "Living", "order", "1",
                               "items", T("1", T("identify", "living_sofa", "name", "Sofas", "order", "1"),
                                          "2", T("identify", "living_table", "name", "Tables", "order", "1"))));
        // Top-level categories get the module "C1" as their parent and each child gets its
        // parent's identify, with names kept by identify.
        d.InitCategory(tree, "C1");
        Assert.Equal("C1", d.Map_Category_ParentCategory["living"]);
        Assert.Equal("living", d.Map_Category_ParentCategory["living_sofa"]);
        Assert.Equal("Sofas", d.Map_Category_Name["living_sofa"]);

        d.hashtable_brandList = T("1", T("identify", "b01", "name", "Oak", "order", "2"));
        d.hashtable_product_custom = T();
        d.hashtable_functionList = tree;
        // The brand list accepts only one assignment; assigning it a second time throws.
        Assert.Throws<ArgumentException>(() => d.hashtable_brandList = T());

        d.InitProductCategory("C1");
        var brands = d.CategoryList["C1"][CategoryType.Brand];
        // Every brand list begins with a fixed entry, and b01 lands at index 2.
        Assert.Equal("全部", brands[0].name);
        Assert.Equal("b01", brands[2].identify);
        // With no makeup data supplied, the Makeup list holds just its single entry.
        Assert.Single(d.CategoryList["C1"][CategoryType.Makeup]);
        // two siblings with the same order are both kept
        Assert.Equal(2, d.CategoryList["C1"][CategoryType.Category][1].items.Count);
    }

    [Fact]
    public void EventManager_holds_one_listener_a_key_until_removed()
    {
        // Removing first clears any listener another test left on this key, since only one is
        // allowed.
        EventManager.Instance.RemoveListening(EventKey.OnReturnErr);
        object got = null;
        EventManager.Instance.RegisterEvent(EventKey.OnReturnErr, o => got = o);
        Assert.Throws<ArgumentException>(() => EventManager.Instance.RegisterEvent(EventKey.OnReturnErr, o => { }));

        EventManager.Instance.TriggerEvent(EventKey.OnReturnErr, 404);
        Assert.Equal(404, got);

        EventManager.Instance.RemoveListening(EventKey.OnReturnErr);
        // After removal, triggering with 500 calls nothing and got stays 404.
        EventManager.Instance.TriggerEvent(EventKey.OnReturnErr, 500);
        Assert.Equal(404, got);
    }

    static Hashtable Size(float x, float y) { return T("x", x, "y", y); }

    [Fact]
    public void OBJFILE_takes_multi_then_apply_then_default_pictures()
    {
        // With only obj_file given, the picture and material come from its default_pic and
        // default_shader, with tiling (1,1).
        Hashtable objFile = T("src_file", "box.obj", "default_pic", "default.png", "default_shader", "Standard");
        OBJFILE plain = new OBJFILE(T("obj_file", objFile));
        Assert.Equal("box.obj", plain.ValidData.objfile);
        Assert.Equal("default.png", plain.ValidData.picfile);
        Assert.Equal("Standard", plain.ValidData.material);
        Assert.Equal(Vector2.one, plain.ValidData.tiling);

        Hashtable apply = T("src_file", "apply.png", "texture", "Wood", "vRay_color", "1,0.5,0", "size", Size(25, 100));
        OBJFILE applied = new OBJFILE(T("obj_file", objFile, "apply_picture", apply,
            "transform", T("position", T("x", 1, "y", 2, "z", 3), "rotation", T("x", 0, "y", 90, "z", 0))));
        Assert.Equal("apply.png", applied.ValidData.picfile);
        Assert.Equal("Wood", applied.ValidData.material);
        // Tiling matches 50 divided by each size component: 50/25 = 2 and 50/100 = 0.5; vRay_color
        // "1,0.5,0" becomes the colour (1, 0.5, 0).
        Assert.Equal(new Vector2(2f, 0.5f), applied.ValidData.tiling);
        Assert.Equal(new Color(1f, 0.5f, 0f), applied.ValidData.color);
        Assert.Equal(new Vector3(1, 2, 3), applied.ValidData.position);
        Assert.Equal(new Vector3(0, 90, 0), applied.ValidData.rotation);

        Hashtable multi = T("texture", "Vray", "diffuse", T("src_file", "diffuse.png", "size", Size(50, 10)));
        // When multi_apply_picture has a diffuse entry, it overrides apply_picture: diffuse.png,
        // "Vray", tiling 50/50 = 1 and 50/10 = 5, and the colour reverts to white.
        OBJFILE both = new OBJFILE(T("obj_file", objFile, "apply_picture", apply, "multi_apply_picture", multi));
        Assert.Equal("diffuse.png", both.ValidData.picfile);
        Assert.Equal("Vray", both.ValidData.material);
        Assert.Equal(new Vector2(1f, 5f), both.ValidData.tiling);
        Assert.Equal(Color.white, both.ValidData.color);
        // diffuse is optional: a multi-material with only a bump map leaves the apply picture in use
        OBJFILE bump = new OBJFILE(T("obj_file", objFile, "apply_picture", apply, "multi_apply_picture", T("texture", "Vray", "bump", T("src_file", "bump.png", "size", Size(50, 50)))));
        Assert.Equal("apply.png", bump.ValidData.picfile);
    }

    [Fact]
    public void ProductItemData_mirrors_order_into_its_saved_form()
    {
        ProductItemData d = new ProductItemData();
        d.order = T("color", "red");
        Assert.Contains("\"key\":\"color\",\"value\":\"red\"", JsonUtility.ToJson(d));
        d.order = null;
        Assert.DoesNotContain("color", JsonUtility.ToJson(d));
    }

    [Fact]
    public void CameraSettingData_reads_a_designs_options_with_their_list_entries()
    {
        // Registers a DataManager asset so that Resources.Load finds one, and sets it as
        // DataManager.Instance through its property; Reset at the end removes it again for later
        // tests.
        EngineHost.Reset();
        EngineHost.RegisterAsset("DataManager", () => new GameObject("DataManager", typeof(DataManager)));
        typeof(DataManager).GetProperty("Instance").SetValue(null, Resources.Load<DataManager>("DataManager"));
        Hashtable V(string x, string y, string z) { return T("x", x, "y", y, "z", z); }
        Hashtable option(string id, string type) { return T("id", id, "type", type, "name", id, "brand_id", "b01",
            "position", V("1000", "NaN", "-2.5"), "rotation", V("0", "90", "0"), "zoom", V("1", "1", "1")); }
        // A design's options are grouped under "camerset", and each option is matched by id to an
        // entry in "list", which supplies its pic, anchor and product.
        Hashtable val = T("camerset", T("options", T("g1", T("a", option("p101", "sku"), "b", option("p203", "spu")))),
            "list", T("0", T("id", "p101", "pic", "p101.png", "anchor", "", "product", "sofa"),
                      "1", T("id", "p203", "pic", "p203.png", "anchor", "3", "product", "lamp")));

        CameraSettingData.Instance.InitData(val);

        var list = CameraSettingData.Instance.LoginProductData;
        Assert.Equal(2, list.Count);
        // The two items get uids one apart.
        Assert.Equal(1, Math.Abs(list[0].uid - list[1].uid));
        ProductItemData sofa = list.Find(d => d.id == "p101"), lamp = list.Find(d => d.id == "p203");
        // Position "NaN" on y comes back as 0, while x = "1000" is kept as 1000.
        Assert.Equal(new Vector3(1000, 0, -2.5f), sofa.model_Position);
        Assert.Equal(new Vector3(0, 90, 0), sofa.model_angle);
        // The sku option with an empty anchor gives productsType 0, and the spu option with anchor
        // "3" gives 2.
        Assert.Equal(0, sofa.productsType);
        Assert.Equal(2, lamp.productsType);
        Assert.Equal("p203.png", lamp.imageSrc);
        Assert.Equal("lamp", lamp.third_classify);
        Assert.Equal("spu", lamp.type);
        EngineHost.Reset();
    }

    [Fact]
    public void CameraSettingData_converts_unity_axes_to_the_servers()
    {
        CameraSettingData c = CameraSettingData.Instance;
        Hashtable pos = c.ConvertPositionL2R(new Vector3(1, 2, 3));
        // Position goes out as strings scaled by 1000 with y and z swapped: (1,2,3) becomes
        // "1000", "3000", "2000".
        Assert.Equal(new object[] { "1000", "3000", "2000" }, new[] { pos["x"], pos["y"], pos["z"] });
        Hashtable rot = c.ConvertRotationL2R(new Vector3(10, 20, 30));
        // Rotation keeps x and sends y as -z and z as -y: (10,20,30) becomes "10", "-30", "-20".
        Assert.Equal(new object[] { "10", "-30", "-20" }, new[] { rot["x"], rot["y"], rot["z"] });
        Hashtable f = c.ConvertVector3THashtable(new Vector3(10, 20, 30));
        // Gives the same mapping as ConvertRotationL2R but as floats rather than strings.
        Assert.Equal(new object[] { 10f, -30f, -20f }, new[] { f["x"], f["y"], f["z"] });
        Hashtable z = c.ConvertVector3THashtableZ(new Vector3(1, 2, 3));
        // Only swaps y and z, with no sign change or scaling.
        Assert.Equal(new object[] { 1f, 3f, 2f }, new[] { z["x"], z["y"], z["z"] });
    }
}
