// The start (example/) against the backend stand-in: the shipped settings open a saved design of the
// backend's data in the room view, and its products end up there with their models read from OBJ files.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using WeldadexExample;
using Xunit;

public class StartTest
{
    static string Repo()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Weldadex.sln"))) return d.FullName;
        throw new DirectoryNotFoundException("Weldadex.sln above " + AppContext.BaseDirectory);
    }

    [Fact]
    public void ShippedSettingsOpenTheSavedDesignWithItsProductsModelsInTheRoomView()
    {
        string repo = Repo();
        // the port of the backend address in src/Resources/config.json
        WeldadexServer.Backend started;
        try { started = new WeldadexServer.Backend(8765, Path.Combine(repo, "stubs", "Server", "data")); }
        catch (System.Net.HttpListenerException ex) { throw new InvalidOperationException("port 8765 is taken (is a backend stand-in running?): " + ex.Message, ex); }
        using (WeldadexServer.Backend backend = started)
        {
            Settings settings = Settings.Load(Path.Combine(repo, "example", "settings.json"));
            Assert.Equal(2, settings.Interface.SceneIndex);
            settings.DataFolder = Path.Combine(Path.GetTempPath(), "weldadex-start-" + Guid.NewGuid().ToString("N"));
            StringWriter output = new StringWriter();
            Player.Out = TextWriter.Synchronized(output);
            try
            {
                Player.Boot(settings);
                Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 2, 60), "no room view\n" + output);

                // the design's products, read from its camera setting as the room view woke (ModelPool empties
                // that list as it loads them)
                List<ProductItemData> design = new List<ProductItemData>(CameraSettingData.Instace.LoginProductData);
                Assert.NotEmpty(design);
                bool Loaded()
                {
                    ProductsController pc = ProductsController.Instance;
                    if (pc == null || pc.products.Count != design.Count || ModelPool.Instance.TheBlueBox.Count > 0) return false;
                    foreach (Transform p in pc.products)
                        foreach (MeshRenderer r in p.GetComponentsInChildren<MeshRenderer>(true))
                            if (!r.enabled) return false;
                    return true;
                }
                Assert.True(Player.RunUntil(Loaded, 60), "products not loaded\n" + Player.Tree() + output);

                // the room box from the design's floor corners and height
                GameObject floor = GameObject.Find("Down");
                Assert.NotNull(floor);
                Assert.Equal(LayerMask.NameToLayer("Floor"), floor.layer);
                Assert.Equal(SceneDataController.Instance.pointers.Count, floor.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
                Assert.NotNull(GameObject.Find("Up"));
                // the camera set from the design
                CameraData cd = SceneDataController.Instance.cameraData;
                Assert.Equal(cd.fov, Camera.main.fieldOfView, 3);
                Assert.True(Vector3.Distance(cd.position, Camera.main.transform.position) < 1e-3f);
                // the menu shown
                Assert.NotNull(Player.Find("Panel_Menu"));
                // each product: its root with the product's data and its models' meshes read from OBJ text
                HashSet<string> ids = new HashSet<string>();
                foreach (ProductItemData d in design) ids.Add(d.id);
                foreach (Transform p in ProductsController.Instance.products)
                {
                    ProductItemData data = p.GetComponent<ProductsInfo>().productItemData;
                    Assert.Contains(data.id, ids);
                    Assert.NotEmpty(data.OBJFILES);
                    MeshFilter[] meshes = p.GetComponentsInChildren<MeshFilter>();
                    Assert.Equal(data.OBJFILES.Count, meshes.Length);
                    foreach (MeshFilter mf in meshes) Assert.True(mf.sharedMesh.vertices.Length >= 8, p.name + " has an empty model");
                }
                string tree = Player.Tree();
                Assert.Contains("scene 2 RoomView", tree);
                foreach (string id in ids) Assert.Contains(" " + id + " ", tree);
            }
            finally
            {
                Player.Quit();
                Player.Out = Console.Out;
                try { Directory.Delete(settings.DataFolder, true); } catch (IOException) { }
            }
        }
    }
}
