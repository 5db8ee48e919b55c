// The start (example/) against the backend stand-in: the shipped settings open a saved design of the
// backend's data in the room view, and its products end up there with their models read from OBJ files.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using WeldadexExample;
using Xunit;

public class StartTest : JobTest
{
    [Fact]
    public void ShippedSettingsOpenTheSavedDesignWithItsProductsModelsInTheRoomView()
    {
        Boot();
        Assert.Equal(2, Settings.Interface.SceneIndex);
        Until(() => SceneManager.GetActiveScene().buildIndex == 2, "no room view", 60);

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
        Until(Loaded, "products not loaded", 60);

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
}
