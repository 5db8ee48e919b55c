/*
 * Start resizes the box collider. MeshToString writes a mesh as OBJ text: a material library line,
 * a group, scaled vertices, texture coordinates, and faces per submesh with material names.
 * Vertices used by submesh 1 keep their raw UVs; all others get the main texture's scale and
 * offset.
 */
using UnityEngine;
using System.Text;
using System.Globalization;
using System.Collections.Generic;

public class SaveMesh : MonoBehaviour
{
    public Transform s;
    void Start()
    {
        GetComponent<BoxCollider>().size = new Vector3(0.5f, 2, 0.5f);
        // Centre Y is (2/2)/2 = 0.5, so the 2-high box spans Y from -0.5 to 1.5.
        GetComponent<BoxCollider>().center = new Vector3(0, 0 + (2f / 2) / 2, 0);
    }

    private string MeshToString(MeshFilter mf, Vector3 scale)
    {
        Mesh m = mf.mesh;
        Material[] mats = mf.GetComponent<Renderer>().sharedMaterials;

        Vector2 texOffset = mf.GetComponent<Renderer>().material.GetTextureOffset("_MainTex");
        Vector2 texScale = mf.GetComponent<Renderer>().material.GetTextureScale("_MainTex");

        StringBuilder sb = new StringBuilder().Append("mtllib design.mtl").Append("\n");
        sb.Append("g ").Append(mf.name).Append("\n");
        foreach (Vector3 v in m.vertices)
        {
            // InvariantCulture keeps a dot as the decimal separator whatever the device locale.
            sb.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\n", v.x * scale.x, v.y * scale.y, v.z * scale.z));
        }
        sb.Append("\n");
        // Used as a set of the vertex indexes referenced by submesh 1.
        Dictionary<int, int> logoVertices = new Dictionary<int, int>();
        if (m.subMeshCount > 1)
        {
            int[] triangles = m.GetTriangles(1);
            for (int i = 0; i < triangles.Length; i += 3)
            {
                if (!logoVertices.ContainsKey(triangles[i]))
                {
                    logoVertices.Add(triangles[i], 1);
                }

                if (!logoVertices.ContainsKey(triangles[i + 1]))
                {
                    logoVertices.Add(triangles[i + 1], 1);
                }


                if (!logoVertices.ContainsKey(triangles[i + 2]))
                {
                    logoVertices.Add(triangles[i + 2], 1);
                }
            }
        }


        for (int j = 0; j != m.uv.Length; j++)
        {
            // Example: uv (0.5, 0.5), scale (2, 2) and offset (0.1, 0) give (1.1, 1.0).
            Vector2 v = Vector2.Scale(m.uv[j], texScale) + texOffset;
            if (logoVertices.ContainsKey(j))
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "vt {0} {1}\n", m.uv[j].x, m.uv[j].y));
            }
            else
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "vt {0} {1}\n", v.x, v.y));
            }
        }
        // Submeshes past index 1 get no usemtl line, so their faces follow the previous material.
        for (int sub = 0; sub < m.subMeshCount; sub++)
        {
            sb.Append("\n");
            if (sub == 0)
            {
                sb.Append("usemtl ").Append("Material_design").Append("\n");
            }
            if (sub == 1)
            {
                sb.Append("usemtl ").Append("Material_logo").Append("\n");
            }
            int[] triangles = m.GetTriangles(sub);
            for (int i = 0; i < triangles.Length; i += 3)
            {
                // Indexes are 1-based, and each vertex shares its index with its texture
                // coordinate. The second and third corners are swapped, which reverses the
                // winding.
                sb.Append(string.Format("f {0}/{0} {1}/{1} {2}/{2}\n", triangles[i] + 1, triangles[i + 2] + 1, triangles[i + 1] + 1));
            }
        }
        return sb.ToString();
    }
}
