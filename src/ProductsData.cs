/*
 * Turns one model entry, given as nested Hashtables, into an OBJFILE and then into the single
 * OBJFILEValidData that says how to draw it. The constructor reads the object file and its
 * defaults, an optional applied picture with a color and size, an optional layered material of
 * bump, diffuse and opacity maps, and an optional transform. GetValidData then picks one source
 * for the picture, material, offset, tiling and color. MaterialBase, ApplyPicture and
 * MultiApplyPicture only carry the parsed values between those two steps.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;

[Serializable]
public class MaterialBase
{
    public string srcfile;
    /// <summary>
    /// Used as the texture offset in GetValidData.
    /// </summary>
    public Vector2 center = new Vector2(0, 0);
    /// <summary>
    /// The default 50 by 50 gives a tiling of (1, 1) in GetValidData.
    /// </summary>
    public Vector2 size = new Vector2(50, 50);
}

[Serializable]
public class ApplyPicture
{
    public MaterialBase baseMarerial;
    public string texture;
    public Color color = Color.white;
}

[Serializable]
public class MultiApplyPicture
{
    public string texture;
    public MaterialBase baseMarerial_bump;
    public MaterialBase baseMarerial_diffuse;
    public MaterialBase baseMarerial_opacity;
}

[Serializable]
public partial class OBJFILEValidData
{
    public string objfile;
    public string picfile;
    public string material;
    public Color color = Color.white;
    public Vector2 offset = new Vector2(0, 0);
    public Vector2 tiling = new Vector2(1, 1);
}

[Serializable]
public partial class OBJFILE
{
    [SerializeField]
    public string objfile;
    [SerializeField]
    public string picfile;
    [SerializeField]
    string defaule_shader;

    [SerializeField]
    ApplyPicture applyPicture;  //自定义贴图
    [SerializeField]
    MultiApplyPicture multiApplyPicture;    //vray material 合成材质球
    public OBJFILEValidData ValidData;

    public OBJFILE(Hashtable hashtable_child)
    {
        // Created first so that GetValidData, run at the end, has an object to fill.
        ValidData = new OBJFILEValidData();
        if (hashtable_child.ContainsKey("obj_file"))
        {
            // src_file, default_pic and default_shader must all be present under obj_file, since
            // each is turned to text with ToString without a check.
            objfile = hashtable_child.GetHashtable("obj_file")["src_file"].ToString();
            picfile = hashtable_child.GetHashtable("obj_file")["default_pic"].ToString();
            defaule_shader = hashtable_child.GetHashtable("obj_file")["default_shader"].ToString();
        }

        if (hashtable_child.ContainsKey("apply_picture"))
        {
            applyPicture = new ApplyPicture();
            applyPicture.baseMarerial = new MaterialBase();

            applyPicture.baseMarerial.srcfile = hashtable_child.GetHashtable("apply_picture")["src_file"].ToString();
            if (hashtable_child.GetHashtable("apply_picture").ContainsKey("vRay_color"))
            {
                string colorCode = hashtable_child.GetHashtable("apply_picture")["vRay_color"].ToString();
                if (!string.IsNullOrEmpty(colorCode))
                {
                    // vRay_color is comma-separated, and only its first three parts are used as
                    // red, green and blue. For example, "1,0.5,0" gives orange with alpha 1, and
                    // fewer than three parts throws.
                    string[] colors = colorCode.Split(',');
                    applyPicture.color = new Color(Convert.ToSingle(colors[0]), Convert.ToSingle(colors[1]), Convert.ToSingle(colors[2]));
                }
            }
            applyPicture.texture = hashtable_child.GetHashtable("apply_picture")["texture"].ToString();
            // Without a size the material keeps its 50 by 50 default, so its tiling comes out as
            // 1.
            if (hashtable_child.GetHashtable("apply_picture")["size"] != null)
            {
                applyPicture.baseMarerial.size.x = Convert.ToSingle(hashtable_child.GetHashtable("apply_picture").GetHashtable("size")["x"]);
                applyPicture.baseMarerial.size.y = Convert.ToSingle(hashtable_child.GetHashtable("apply_picture").GetHashtable("size")["y"]);
            }
        }

        if (hashtable_child.ContainsKey("multi_apply_picture"))
        {
            multiApplyPicture = new MultiApplyPicture();
            multiApplyPicture.texture = hashtable_child.GetHashtable("multi_apply_picture")["texture"].ToString();

            // Each layer is optional, but a layer that is present must carry both src_file and
            // size, as neither is checked.
            if (hashtable_child.GetHashtable("multi_apply_picture").ContainsKey("bump"))
            {
                multiApplyPicture.baseMarerial_bump = new MaterialBase();
                multiApplyPicture.baseMarerial_bump.srcfile =
                    hashtable_child.GetHashtable("multi_apply_picture").GetHashtable("bump")["src_file"].ToString();

                multiApplyPicture.baseMarerial_bump.size.x =
                    Convert.ToSingle(hashtable_child.GetHashtable("multi_apply_picture").GetHashtable("bump").GetHashtable("size")["x"]);
                multiApplyPicture.baseMarerial_bump.size.y =
                    Convert.ToSingle(hashtable_child.GetHashtable("multi_apply_picture").GetHashtable("bump").GetHashtable("size")["y"]);
            }
            if (hashtable_child.GetHashtable("multi_apply_picture").ContainsKey("diffuse"))
            {
                multiApplyPicture.baseMarerial_diffuse = new MaterialBase();
                multiApplyPicture.baseMarerial_diffuse.srcfile =
                    hashtable_child.GetHashtable("multi_apply_picture").GetHashtable("diffuse")["src_file"].ToString();
                multiApplyPicture.baseMarerial_diffuse.size.x =
                    Convert.ToSingle(hashtable_child.GetHashtable("multi_apply_picture").GetHashtable("diffuse").GetHashtable("size")["x"]);
                multiApplyPicture.baseMarerial_diffuse.size.y =
                    Convert.ToSingle(hashtable_child.GetHashtable("multi_apply_picture").GetHashtable("diffuse").GetHashtable("size")["y"]);
            }
            if (hashtable_child.GetHashtable("multi_apply_picture").ContainsKey("opacity"))
            {
                multiApplyPicture.baseMarerial_opacity = new MaterialBase();
                multiApplyPicture.baseMarerial_opacity.srcfile =
                    hashtable_child.GetHashtable("multi_apply_picture").GetHashtable("opacity")["src_file"].ToString();
                multiApplyPicture.baseMarerial_opacity.size.x =
                    Convert.ToSingle(hashtable_child.GetHashtable("multi_apply_picture").GetHashtable("opacity").GetHashtable("size")["x"]);
                multiApplyPicture.baseMarerial_opacity.size.y =
                    Convert.ToSingle(hashtable_child.GetHashtable("multi_apply_picture").GetHashtable("opacity").GetHashtable("size")["y"]);
            }
        }
        // Once transform is present, both position and rotation must be present with x, y and z.
        if (hashtable_child.ContainsKey("transform"))
        {
            position.x = Convert.ToSingle(hashtable_child.GetHashtable("transform").GetHashtable("position")["x"]);
            position.y = Convert.ToSingle(hashtable_child.GetHashtable("transform").GetHashtable("position")["y"]);
            position.z = Convert.ToSingle(hashtable_child.GetHashtable("transform").GetHashtable("position")["z"]);

            rotation.x = Convert.ToSingle(hashtable_child.GetHashtable("transform").GetHashtable("rotation")["x"]);
            rotation.y = Convert.ToSingle(hashtable_child.GetHashtable("transform").GetHashtable("rotation")["y"]);
            rotation.z = Convert.ToSingle(hashtable_child.GetHashtable("transform").GetHashtable("rotation")["z"]);
        }
        // Runs last, after every parsed field is set; later changes to those fields do not reach
        // ValidData.
        GetValidData();
    }

    void GetValidData()
    {
        ValidData.objfile = this.objfile;
        ValidData.position = this.position;
        ValidData.rotation = this.rotation;
        // Precedence: the multi-material's diffuse map wins, then applyPicture, then the default
        // picture and shader. Only applyPicture supplies a color; the others keep white. A
        // multi-material without a diffuse map is passed over.
        if (multiApplyPicture != null && multiApplyPicture.baseMarerial_diffuse != null)
        {
            ValidData.offset = multiApplyPicture.baseMarerial_diffuse.center;
            // Tiling is 50 divided by the size: a 100 by 25 diffuse map gives tiling (0.5, 2), and
            // the default 50 gives 1.
            ValidData.tiling = new Vector2(50 / multiApplyPicture.baseMarerial_diffuse.size.x, 50 / multiApplyPicture.baseMarerial_diffuse.size.y);
            // The multi-material's texture name becomes the material here, where the fallback
            // branch uses the default shader name instead.
            ValidData.material = multiApplyPicture.texture;
            ValidData.picfile = multiApplyPicture.baseMarerial_diffuse.srcfile;
        }
        else if (applyPicture != null)
        {
            ValidData.offset = applyPicture.baseMarerial.center;
            // The same tiling rule applies here, using the size read from apply_picture or the 50
            // default.
            ValidData.tiling = new Vector2(50 / applyPicture.baseMarerial.size.x, 50 / applyPicture.baseMarerial.size.y);
            ValidData.material = applyPicture.texture;
            ValidData.picfile = applyPicture.baseMarerial.srcfile;
            ValidData.color = applyPicture.color;
        }
        else
        {
            // With no applied picture, the default picture is drawn with no offset and the default
            // shader; objfile and picfile stay null if obj_file was missing.
            ValidData.offset = Vector2.zero;
            ValidData.tiling = Vector2.one;
            ValidData.material = this.defaule_shader;
            ValidData.picfile = this.picfile;
        }
    }
}
