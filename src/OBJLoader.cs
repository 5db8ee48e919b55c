/*
 * Downloads an OBJ text file and builds Unity meshes from it under the loader's own GameObject.
 * CreateTask or LoadOBJFile starts the Load coroutine, which polls the download, then calls
 * LoadOBJ and finally the callback. LoadOBJ works in two passes. The first reads the lines into
 * position, normal and UV lists, merges repeated position/UV/normal triples into one vertex list,
 * and splits each face into triangles tagged with the current mesh and material name. The second
 * makes one child object per mesh name, with one submesh per material that has faces in it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Each instance loads one file. percent_download runs from 0 to 1 during the download, and IsDone
/// turns true only after parsing, so the two fields separate downloading from done.
/// </summary>
public class OBJLoader : MonoBehaviour
{

    private string objfilename;

    public float percent_download = 0;
    public float porcentage = 0;//加载百分比
    public bool IsDone = false;
    /// <summary>
    /// Static, so it applies to every loader. When true, g/o lines name nothing, and each usemtl
    /// line switches to a mesh named after that material.
    /// </summary>
    public static bool splitByMaterial = false;

    /// <summary>
    /// cmps[0] is the line keyword. With four parts or more (a "v" line may go on with w or a
    /// colour) the result is x y z; otherwise the Vector2 widens to a Vector3 with z = 0. Numbers
    /// are read in the invariant culture, as the file writes them, whatever the phone's locale.
    /// </summary>
    private static Vector3 ParseVectorFromCMPS(string[] cmps)
    {
        float x = float.Parse(cmps[1], CultureInfo.InvariantCulture);
        float y = float.Parse(cmps[2], CultureInfo.InvariantCulture);
        if (cmps.Length >= 4)
        {
            float z = float.Parse(cmps[3], CultureInfo.InvariantCulture);
            return new Vector3(x, y, z);
        }
        return new Vector2(x, y);
    }

    /// <summary>
    /// The new GameObject, named after the file URL, hosts the loader, so the parsed meshes end up
    /// as its children. The callback gets the filename on success or "Fail" on a download error.
    /// </summary>
    public static void CreateTask(string filename, System.Action<string> CallBack)
    {
        GameObject go = new GameObject();
        go.name = filename;
       var ldr =  go.AddComponent<OBJLoader>();
        ldr.LoadOBJFile(filename, CallBack);
    }

    public void LoadOBJFile(string filename, System.Action<string> CallBack)
    {
        objfilename = filename; 
        percent_download = 0; IsDone = false;
        porcentage = 0;
        StartCoroutine(Load(filename, CallBack));
    }

    /// <summary>
    /// The loop ends when the request finishes or reports an error. percent_download is set to 1 in
    /// both cases. LoadOBJ then runs to the end within a single frame.
    /// </summary>
    IEnumerator Load(string fileurl, System.Action<string> CallBack)
    {
        percent_download = 0;
        WWW www = new WWW(fileurl);
        while (!www.isDone && string.IsNullOrEmpty(www.error))
        {
            yield return null;
            percent_download = www.progress;
        }
        percent_download = 1;
        if (string.IsNullOrEmpty(www.error))
        {
            LoadOBJ(www.text);
            IsDone = true;
            if (CallBack != null)
            {
                CallBack(objfilename);
            }

        }
        else
        {
            if (CallBack != null)
            {
                CallBack("Fail");
            }
            /// fail
        }

    }



    /// <summary>
    /// One triangle. indexes point into the merged vertex list, and the names are those current
    /// when the face line was read.
    /// </summary>
    struct OBJFace
    {
        public string materialName;
        public string meshName;
        public int[] indexes;

    }
    /// <summary>
    /// 主要功能是从一个OBJ数据字符串中解析mesh并添加到场景
    /// </summary>
    public void LoadOBJ(string obj_data)
    {
        // Set as soon as any face corner refers to an existing normal. Every mesh then keeps its
        // file normals, and corners without one keep a zero normal.
        bool hasNormal = false;
        List<Vector3> positions = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> texcoords = new List<Vector2>();
        List<Vector3> newVertices = new List<Vector3>();
        List<Vector3> newNormals = new List<Vector3>();
        List<Vector2> newUVs = new List<Vector2>();
        List<string> materialNames = new List<string>();
        List<string> meshNames = new List<string>();
        // Maps a "pos|uv|normal" key to an index in newVertices, so identical corners share one
        // vertex; for example "1/2/3" gives the key "0|1|2".
        Dictionary<string, int> compressIndexLookup = new Dictionary<string, int>();
        List<OBJFace> faceList = new List<OBJFace>();
        // Faces before any usemtl go to a submesh whose material name is the empty string.
        string old_materialname = string.Empty;
        string old_meshname = "default";
        string mtllibfile = null;

        Dictionary<string, string> modelToMaterialLookup = new Dictionary<string, string>();
        // On files with CRLF line ends each line keeps a trailing '\r'; the Trim below removes it.
        string[] lines = obj_data.Split('\n');
        foreach (string l in lines)
        {
            if(l.Length<=0)
            {
                continue;
            }
            if (l[0] == '#') continue;
            // Replacing a double space with one keeps a doubled separator from producing an empty
            // part in cmps.
            string line = l.Trim().Replace("  ", " ");
            string[] cmps = line.Split(' ');
            // Everything after the first space, so names that contain spaces stay whole. With no
            // space, IndexOf gives -1 and Remove(0, 0) returns the whole line.
            string remainder = line.Remove(0, line.IndexOf(' ') + 1); // 余数
            if (cmps[0] == "mtllib")
            {
                mtllibfile = remainder;
            }
            else if (cmps[0] == "g" || cmps[0] == "o")
            {
                // With splitting on, g/o lines fall through, match no later branch and are
                // ignored.
                if (!splitByMaterial)
                {
                    old_meshname = remainder;
                    if (!meshNames.Contains(old_meshname))
                    {
                        meshNames.Add(old_meshname);
                    }
                    continue;
                }
            }

            if (cmps[0] == "usemtl")
            {
                old_materialname = remainder;
                if (!modelToMaterialLookup.ContainsKey(old_meshname))
                {
                    modelToMaterialLookup.Add(old_meshname, old_materialname);
                }
                if (!materialNames.Contains(old_materialname))
                {
                    materialNames.Add(old_materialname);
                }
                if (splitByMaterial && !meshNames.Contains(old_materialname))
                {
                    meshNames.Add(old_materialname);
                }
                // With splitting on, the faces that follow go to the mesh named after the material.
                if (splitByMaterial)
                {
                    old_meshname = old_materialname;
                }
            }
            else if (cmps[0] == "v")
            {
                // A "v x y" line gets z = 0 from the Vector2 widening in ParseVectorFromCMPS.
                positions.Add(new Vector3(
                    ParseVectorFromCMPS(cmps).x, 
                    ParseVectorFromCMPS(cmps).y, 
                    ParseVectorFromCMPS(cmps).z 
                    ));
            }
            else if (cmps[0] == "vn")
            {
                normals.Add(ParseVectorFromCMPS(cmps));
            }
            else if (cmps[0] == "vt")
            {
                // Only u and v are kept; any w is dropped by the conversion to Vector2.
                texcoords.Add(ParseVectorFromCMPS(cmps));
            }
            else if (cmps[0] == "f")
            {
                // One merged-vertex index per corner, so a quad "f a b c d" gives four entries.
                int[] indexes = new int[cmps.Length - 1];
                for (int i = 1; i < cmps.Length; i++)
                {
                    string fcmp = cmps[i];
                    int posIndex = -1,
                        uvIndex = -1,
                        normalIndex = -1;
                    // The form pos//normal; Split('/') gives three parts with an empty middle one,
                    // so the UV stays -1.
                    if (fcmp.Contains("//"))
                    {
                        string[] subcmps = fcmp.Split('/');
                        posIndex = int.Parse(subcmps[0]) - 1;
                        normalIndex = int.Parse(subcmps[2]) - 1;
                    }
                    else
                    {
                        // Two single slashes mean pos/uv/normal.
                        if (fcmp.Count(x => x == '/') == 2)//"3/0/5"
                        {
                            string[] subcmps = fcmp.Split('/');
                            posIndex = int.Parse(subcmps[0]) - 1;
                            uvIndex = int.Parse(subcmps[1]) - 1;
                            normalIndex = int.Parse(subcmps[2]) - 1;
                        }
                        else if (!fcmp.Contains("/"))//只有点
                        {
                            posIndex = int.Parse(fcmp) - 1;
                        }
                        else// 面
                        {
                            // One slash means pos/uv.
                            string[] subcmps = fcmp.Split('/');
                            posIndex = int.Parse(subcmps[0]) - 1;
                            uvIndex = int.Parse(subcmps[1]) - 1;
                        }
                    }
                    // A negative index counts back from the last one read so far: -1 (here -2) is
                    // the latest.
                    if (posIndex < -1) posIndex += positions.Count + 1;
                    if (uvIndex < -1) uvIndex += texcoords.Count + 1;
                    if (normalIndex < -1) normalIndex += normals.Count + 1;
                    // For example, corner "3/-1/5" after -1 becomes 2 and -2 gives the key
                    // "2|-2|4".
                    string compKey = posIndex + "|" + uvIndex + "|" + normalIndex;
                    if (compressIndexLookup.ContainsKey(compKey))
                    {
                        indexes[i - 1] = compressIndexLookup[compKey];
                    }
                    else
                    {
                        // The new index is the count before adding. newVertices, newNormals and
                        // newUVs grow together, so one index reaches all three.
                        indexes[i - 1] = compressIndexLookup.Count;
                        compressIndexLookup[compKey] = compressIndexLookup.Count;
                        newVertices.Add(positions[posIndex]);
                        // A normal or UV index that is missing or out of range adds a zero value,
                        // which keeps the three lists the same length.
                        if (normalIndex < 0 || normalIndex > normals.Count - 1)
                        {
                            newNormals.Add(Vector3.zero);
                        }
                        else
                        {
                            hasNormal = true;
                            newNormals.Add(normals[normalIndex]);
                        }
                        if (uvIndex < 0 || uvIndex > texcoords.Count - 1)
                        {
                            newUVs.Add(Vector2.zero);
                        }
                        else
                        {
                            newUVs.Add(texcoords[uvIndex]);
                        }
                    }
                }
                // Faces before the first g/o or usemtl line still get their mesh and submesh.
                if (!meshNames.Contains(old_meshname))
                {
                    meshNames.Add(old_meshname);
                }
                if (!materialNames.Contains(old_materialname))
                {
                    materialNames.Add(old_materialname);
                }
                // Fan triangulation from the first corner. A quad runs i = 3 and 4 and gives
                // (0,1,2) and (0,2,3). A face with fewer than three corners gives no triangle.
                int sind = 1;
                for (int i = 3; i <= indexes.Length; i++)
                {
                    OBJFace f = new OBJFace();
                    f.materialName = old_materialname;
                    f.meshName = old_meshname;
                    f.indexes = new int[3]{ indexes[0],indexes[sind],indexes[sind+1] };
                    faceList.Add(f);
                    sind++;
                }
            }
        }
        // A file with no faces and no g/o lines still gets one empty mesh named "default".
        if (meshNames.Count == 0)
        {
            meshNames.Add("default");
        }

        // Second pass. meshNames is in order of first appearance, so child objects are created in
        // that order.
        foreach (string objname in meshNames)
        {
            GameObject group = new GameObject(objname);
            group.transform.SetParent( gameObject.transform,false);
            // Shrinks by 1000 and mirrors z, so a file coordinate of 1000 lands at 1 unit, with
            // its sign flipped on z, in the parent's space.
            group.transform.localScale = new Vector3(0.001f, 0.001f, -0.001f);
            group.transform.localRotation = Quaternion.Euler(0, 0, 0);
            Mesh mesh = new Mesh();
            mesh.name = objname;
            List<Vector3> ModelVertices = new List<Vector3>();
            List<Vector3> ModelNormals = new List<Vector3>();
            List<Vector2> ModelUV = new List<Vector2>();
            List<int[]> ModelSubMeshesTriangles = new List<int[]>();
            // Maps a merged-vertex index to this mesh's own index. It is shared by all submeshes
            // of the mesh, so a vertex used by two materials is stored once.
            Dictionary<int, int> materialIndexLookup = new Dictionary<int, int>();
            List<string> subMeshNames = new List<string>();
            OBJFace[] meshFaces = faceList.Where(x => x.meshName == objname).ToArray();
            // Submeshes follow the order of materialNames, and materials with no faces in this
            // mesh are skipped, so submesh i is the i-th material that has faces here.
            foreach (string mn in materialNames)
            {
                OBJFace[] submeshFaces = meshFaces.Where(x => x.materialName == mn).ToArray();
                if (submeshFaces.Length > 0)
                {
                    List<int> inds = new List<int>();
                    foreach (OBJFace of in submeshFaces)
                    {
                        for (int i = 0; i < of.indexes.Length; i++)
                        {
                            inds.Add(of.indexes[i]);
                        }
                    }
                    int[] indexes = inds.ToArray();
                    subMeshNames.Add(mn);
                    // subMeshCount grows by one for each material that has faces, before its
                    // triangles are set below.
                    if (mesh.subMeshCount != subMeshNames.Count)
                    {
                        mesh.subMeshCount = subMeshNames.Count;
                    }
                    for (int i = 0; i < indexes.Length; i++)
                    {
                        int ind = indexes[i];
                        if (materialIndexLookup.ContainsKey(ind))
                        {
                            indexes[i] = materialIndexLookup[ind];
                        }
                        else
                        {
                            ModelVertices.Add(newVertices[ind]);
                            ModelNormals.Add(newNormals[ind]);
                            ModelUV.Add(newUVs[ind]);
                            // For example, if global vertex 57 is the first one met in this mesh,
                            // it becomes local 0, and later uses of 57 reuse 0.
                            materialIndexLookup[ind] = ModelVertices.Count - 1;
                            indexes[i] = materialIndexLookup[ind];
                        }
                    }
                    ModelSubMeshesTriangles.Add(indexes);
                }
            }

            // The vertices are assigned before the triangles, because the triangle indices must
            // refer to existing vertices. 16-bit indices reach 65535 vertices only.
            mesh.indexFormat = ModelVertices.Count > 65535 ? IndexFormat.UInt32 : IndexFormat.UInt16;
            mesh.vertices = ModelVertices.ToArray();
            mesh.normals = ModelNormals.ToArray();
            mesh.uv = ModelUV.ToArray();
            for (int i = 0; i < ModelSubMeshesTriangles.Count; i++)
            {
                mesh.SetTriangles(ModelSubMeshesTriangles[i], i);
            }
            // Only when no face in the whole file referred to a valid normal.
            if (!hasNormal)
            {
                mesh.RecalculateNormals();

            }
            // Bounds are computed after vertices and triangles are set, so they cover the final
            // geometry.
            mesh.RecalculateBounds();
            MeshFilter filter = group.AddComponent<MeshFilter>();
            MeshRenderer renderer = group.AddComponent<MeshRenderer>();
            filter.mesh = mesh;
        }
    }

}
