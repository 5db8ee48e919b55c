/*
 * Builds one product model under this object from a downloaded OBJ mesh and an optional texture.
 * LoadModel picks a material from Resources and starts LoadMesh. LoadMesh downloads the OBJ text,
 * builds it with OBJLoader, places it, applies the material and tiling, and then either starts
 * LoadTex or invokes the finish callback. LoadTex takes the texture from ModelPool's cache or
 * downloads it, then invokes the callback and applies any tint. The mat field and the callback are
 * shared state: both are set before the mesh coroutine reads them, and neither is cleared between
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
public class CreateModel : MonoBehaviour
{
    /// <summary>
    /// Set only by the two-argument LoadModel overload. It stays in place for later single-argument
    /// calls.
    /// </summary>
    private Action<string> OnUnitFinishCallBack;

    IEnumerator meshLoading;
    IEnumerator textureLoading;
    Material mat;

    public void LoadModel(OBJFILE oBJFILE)
    {
        string m_path = oBJFILE.ValidData.objfile;
        string path_Mat = oBJFILE.ValidData.material;
        string path_Pic = oBJFILE.ValidData.picfile;
        // Passed on as the main texture scale of the renderer's material.
        float tilingX = oBJFILE.ValidData.tiling.x, tilingY = oBJFILE.ValidData.tiling.y;
        Color m_Color = oBJFILE.ValidData.color;
        Vector3 position = oBJFILE.ValidData.position;
        Vector3 rotation = oBJFILE.ValidData.rotation;
        if (!string.IsNullOrEmpty(path_Mat))
        {
            // The "HZ_" prefix is stripped before the Resources lookup, so "HZ_oak" loads
            // "Models/oak".
            path_Mat = path_Mat.Replace("HZ_", string.Empty);
            mat = Resources.Load<Material>("Models/" + path_Mat);
        }
        // Also falls back when a name was given but no such material exists. If no name was given,
        // any material from an earlier call is still in mat and is kept.
        if (mat == null)
        {
            mat = Resources.Load<Material>("Models/" + "default");
        }
        meshLoading = LoadMesh(m_path, path_Mat, path_Pic, tilingX, tilingY, position, rotation, m_Color);
        StartCoroutine(meshLoading);
    }
    public void LoadModel(OBJFILE oBJFILE, Action<string> _OnUnitFinishCallBack)
    {
        OnUnitFinishCallBack = _OnUnitFinishCallBack;
        LoadModel(oBJFILE);
    }

    IEnumerator LoadTex(string path_Pic, Color m_Color, MeshRenderer mr)
    {
        // On a cache hit nothing is downloaded and the coroutine never yields, so the texture,
        // callback and tint all apply in the same frame.
        if (ModelPool.Instance.cache_pic.ContainsKey(path_Pic))
        {
            Texture2D tex = ModelPool.Instance.cache_pic[path_Pic];
            mr.material.SetTexture("_MainTex", tex);
        }
        else
        {
            string url = DataManager.Instance.GetTheHttp(path_Pic, 300);
            WWW www = new WWW(url);
            while (!www.isDone) { yield return null; }
            if (www.error == null)
            {
                Texture2D tex = www.texture;
                // The key is checked again because another LoadTex for the same picture may have
                // cached it during the wait. Dictionary.Add throws on a duplicate key.
                if (!ModelPool.Instance.cache_pic.ContainsKey(path_Pic))
                {
                    ModelPool.Instance.cache_pic.Add(path_Pic, tex);
                }
                mr.material.SetTexture("_MainTex", tex);
            }
            // If the download fails, no texture is set, but the callback below still fires.
            www.Dispose();
        }
        if (OnUnitFinishCallBack != null)
            OnUnitFinishCallBack.Invoke(path_Pic);
        // The callback fires before this tint. A non-white colour is applied with alpha forced to
        // 0.1, so (1,0,0,1) becomes (1,0,0,0.1).
        if (m_Color != Color.white)
        {
            m_Color.a = 0.1f;
            mr.material.SetColor("_Color", m_Color);
        }
    }

    IEnumerator LoadMesh(string m_path, string path_Mat, string path_Pic, float tilingX, float tilingY, Vector3 position, Vector3 rotation, Color m_Color)
    {
        string url = DataManager.Instance.loadingHttp + m_path + "/token/YOUR_ACCESS_TOKEN";
        WWW www = new WWW(url);
        while (!www.isDone) { yield return null; }
        // A failed download makes no mesh: the error text is no OBJ. The caller still gets its callback.
        if (www.error != null)
        {
            www.Dispose();
            if (OnUnitFinishCallBack != null)
                OnUnitFinishCallBack.Invoke(path_Pic);
            yield break;
        }
        string objfile = www.text;
        www.Dispose();
        GameObject go = new GameObject();
        // Values are divided by 1000 and the y and z axes are swapped, so (1000, 2000, 500)
        // becomes (1, 0.5, 2).
        go.transform.localPosition = new Vector3(position.x / 1000, position.z / 1000, position.y / 1000);
        // Rotation uses the same axis swap, with both swapped angles negated: (x, y, z) becomes
        // Euler(x, -z, -y).
        go.transform.localRotation = Quaternion.Euler(new Vector3(rotation.x, rotation.z * -1, rotation.y * -1));
        go.AddComponent<OBJLoader>().LoadOBJ(objfile);
        // Because worldPositionStays is false, the position and rotation set above are kept as
        // local values under this object.
        go.transform.SetParent(transform, false);
        // Only the first child that OBJLoader creates is used, and it must carry a MeshRenderer.
        MeshRenderer mr = go.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>();
        // Reading renderer.material after this assignment gives a per-renderer copy, so the tiling
        // set next does not change the shared asset.
        mr.material = mat;
        mr.material.SetTextureScale("_MainTex", new Vector2(tilingX, tilingY));
        // The model is created hidden, and this class never enables the renderer again.
        mr.enabled = false;
        // The root of the hierarchy must have a ProductHighlightingController. It is reset after
        // the new object has been attached.
        go.transform.root.GetComponent<ProductHighlightingController>().ResetHighlighting();
        // The callback fires exactly once: here when there is no texture, otherwise at the end of
        // LoadTex (or above when the download failed).
        if (path_Pic != string.Empty)
        {
            textureLoading = LoadTex(path_Pic, m_Color, mr);
            StartCoroutine(textureLoading);
        }
        else if (OnUnitFinishCallBack != null)
            OnUnitFinishCallBack.Invoke(path_Pic);
    }
}
