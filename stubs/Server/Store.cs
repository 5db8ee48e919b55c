// Stand-in for the app's backend and file server, not the real one: the commands and their data. The catalogue,
// model records, sections and saved designs are read from the data folder; what the app stores (photos, designs)
// lives in memory only. Replies have the shapes the app's readers expect (see src/Interface.cs, DataManager.cs,
// CameraSettingData.cs, ProductPanelData.cs, ProductItem.cs, ProductItemData.cs, ProductsInfo.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace WeldadexServer
{
    sealed class Store
    {
        const int DefaultLimit = 21; // what ProductPanelData asks for
        readonly object gate = new object();
        readonly JsonObject modules, skus, spus, sections;
        readonly List<JsonObject> products = new List<JsonObject>();
        readonly Dictionary<string, JsonObject> productById = new Dictionary<string, JsonObject>();
        readonly Dictionary<string, string> parentCategory = new Dictionary<string, string>();
        readonly Dictionary<string, JsonObject> camerasets = new Dictionary<string, JsonObject>();
        readonly Dictionary<string, JsonObject> slidepages = new Dictionary<string, JsonObject>();
        readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
        int next = 1;

        public Store(string dir)
        {
            modules = (JsonObject)Load(dir, "catalog.json")["modules"];
            foreach (JsonNode p in (JsonArray)Load(dir, "products.json")["products"])
            {
                products.Add((JsonObject)p);
                productById[S(p["id"])] = (JsonObject)p;
            }
            skus = (JsonObject)Load(dir, "skus.json");
            spus = (JsonObject)Load(dir, "spus.json");
            sections = (JsonObject)Load(dir, "sections.json");
            JsonObject designs = (JsonObject)Load(dir, "designs.json");
            foreach (KeyValuePair<string, JsonNode> c in (JsonObject)designs["camerasets"]) camerasets[c.Key] = (JsonObject)c.Value;
            foreach (KeyValuePair<string, JsonNode> p in (JsonObject)designs["slidepages"]) slidepages[p.Key] = (JsonObject)p.Value;
            foreach (KeyValuePair<string, JsonNode> m in modules) Parents((JsonObject)m.Value["functionList"], "all");
        }

        static JsonNode Load(string dir, string name)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(dir, name)));
        }

        void Parents(JsonObject items, string parent)
        {
            if (items == null) return;
            foreach (KeyValuePair<string, JsonNode> e in items)
            {
                string id = S(e.Value["identify"]);
                parentCategory[id] = parent;
                Parents(e.Value["items"] as JsonObject, id);
            }
        }

        // ---- helpers

        /// <summary>A value as text: "" for null/missing, numbers and booleans as their JSON text.</summary>
        internal static string S(JsonNode n)
        {
            if (n == null) return "";
            if (n is JsonValue v && v.TryGetValue(out string s)) return s;
            return n is JsonValue ? n.ToJsonString() : "";
        }

        static int I(JsonNode n, int fallback)
        {
            return int.TryParse(S(n).Split('.')[0], out int i) ? i : fallback;
        }

        static JsonNode Clone(JsonNode n) { return n == null ? null : n.DeepClone(); }

        static JsonObject Id(string id) { return new JsonObject { ["$id"] = id }; }

        internal static JsonObject Error(JsonObject msg, int code, string text)
        {
            return Reply(msg, code, new JsonObject(), text);
        }

        static JsonObject Reply(JsonObject msg, int code, JsonObject val, string text = "")
        {
            return new JsonObject
            {
                ["err"] = code, ["cmd"] = S(msg?["cmd"]), ["subcmd"] = S(msg?["subcmd"]), ["val"] = val, ["errmsg"] = text,
                ["userid"] = S(msg?["userid"]), ["ck"] = S(msg?["ck"]),
            };
        }

        /// <summary>An uploaded photo by file name, or null.</summary>
        public byte[] Upload(string name)
        {
            lock (gate) return uploads.TryGetValue(name, out byte[] b) ? b : null;
        }

        // ---- dispatch

        public JsonObject Run(JsonObject msg, byte[] file)
        {
            JsonObject val = msg["val"] as JsonObject ?? new JsonObject();
            string name = S(msg["cmd"]) + "." + S(msg["subcmd"]);
            try
            {
                lock (gate)
                {
                    switch (name)
                    {
                        case "hickorycommon.productcategory": return ProductCategory(msg, val);
                        case "hickorycommon.productlist": return ProductList(msg, val);
                        case "hickorycommon.getWebSkuInfo": return Record(msg, skus, S(val["sku_id"]), "sku_id", null);
                        case "hickorycommon.getWebSpuInfo": return Record(msg, spus, S(val["spu_id"]), "spu_id", null);
                        case "hickorycommon.getarobj":
                            return Record(msg, S(val["type"]) == "sku" ? skus : spus, S(val["id"]), "id", val["order"] as JsonObject);
                        case "hickorycommon.getSection": return Section(msg, val);
                        case "bcamerasettingmax.getCameraSettingbyid": return CameraSetting(msg, val);
                        case "bcamerasettingmax.addUserPhoto": return AddUserPhoto(msg, val, file);
                        case "bslidepage.createSlidePage": return CreateSlidePage(msg, val);
                        default: return Error(msg, 404, "unknown command " + name);
                    }
                }
            }
            catch (Exception e) when (e is InvalidCastException || e is InvalidOperationException || e is FormatException)
            {
                return Error(msg, 400, "bad input: " + e.Message);
            }
            catch (Exception e)
            {
                return Error(msg, 500, name + " failed: " + e.Message);
            }
        }

        // ---- catalogue

        /// <summary>val.module C1|C2 → brandList, product_custom, functionList (entries with order, identify, name;
        /// categories nest their children in items).</summary>
        JsonObject ProductCategory(JsonObject msg, JsonObject val)
        {
            string module = S(val["module"]);
            if (module == "") return Error(msg, 400, "module is required");
            if (!(modules[module] is JsonObject m)) return Error(msg, 404, "unknown module " + module);
            return Reply(msg, 200, new JsonObject
            {
                ["module"] = module, ["name"] = Clone(m["name"]), ["brandList"] = Clone(m["brandList"]),
                ["product_custom"] = Clone(m["product_custom"]), ["functionList"] = Clone(m["functionList"]),
            });
        }

        /// <summary>Products filtered by module, brand, makeup, category (a category matches everything under it)
        /// and search (part of the name), paged by page (from 1; 0 means 1) and limit.</summary>
        JsonObject ProductList(JsonObject msg, JsonObject val)
        {
            string module = S(val["module"]), brand = S(val["brand"]), makeup = S(val["makeup"]);
            string category = S(val["category"]), search = S(val["search"]);
            if (module != "" && modules[module] == null) return Error(msg, 404, "unknown module " + module);
            List<JsonObject> found = products.Where(p =>
                (module == "" || S(p["module"]) == module) &&
                (brand == "" || S(p["brand_id"]) == brand) &&
                (makeup == "" || (p["makeup"] as JsonArray ?? new JsonArray()).Any(x => S(x) == makeup)) &&
                (category == "" || category == "all" || Under(S(p["third_classify"]), category)) &&
                (search == "" || S(p["name"]).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            int limit = I(val["limit"], 0);
            if (limit <= 0) limit = DefaultLimit;
            int page = Math.Max(1, I(val["page"], 1));
            int pagetotal = (found.Count + limit - 1) / limit;
            JsonArray list = new JsonArray();
            foreach (JsonObject p in found.Skip((page - 1) * limit).Take(limit)) list.Add(p.DeepClone());
            return Reply(msg, 200, new JsonObject
            {
                ["list"] = list, ["page"] = page, ["pagetotal"] = pagetotal, ["limit"] = limit, ["total"] = found.Count,
            });
        }

        bool Under(string category, string ancestor)
        {
            for (string c = category; c != null; c = parentCategory.TryGetValue(c, out string p) ? p : null)
                if (c == ancestor) return true;
            return false;
        }

        /// <summary>A sku record (obj_files, size) or spu record (platforms with units, size, order) by id; for
        /// getarobj a given order (the bom choice) is laid over the record's own.</summary>
        JsonObject Record(JsonObject msg, JsonObject table, string id, string key, JsonObject order)
        {
            if (id == "") return Error(msg, 400, key + " is required");
            if (!(table[id] is JsonObject r)) return Error(msg, 404, "no such product " + id);
            JsonObject val = (JsonObject)r.DeepClone();
            if (order != null && val["order"] is JsonObject own)
                foreach (KeyValuePair<string, JsonNode> o in order) own[o.Key] = Clone(o.Value);
            return Reply(msg, 200, val);
        }

        /// <summary>val.id (product) → sectionitem: a list of {identify "&lt;type&gt;_base"|..., name, data}.</summary>
        JsonObject Section(JsonObject msg, JsonObject val)
        {
            string id = S(val["id"]);
            if (id == "") return Error(msg, 400, "id is required");
            if (!(sections[id] is JsonArray items)) return Error(msg, 404, "no sections for " + id);
            return Reply(msg, 200, new JsonObject { ["id"] = id, ["type"] = S(val["type"]), ["sectionitem"] = items.DeepClone() });
        }

        // ---- designs

        /// <summary>val.id: a saved design (slide page) or a camera set → the design as DataManager reads it.</summary>
        JsonObject CameraSetting(JsonObject msg, JsonObject val)
        {
            string id = S(val["id"]);
            if (id == "") return Error(msg, 400, "id is required");
            if (slidepages.TryGetValue(id, out JsonObject page)) return Reply(msg, 200, Design(id, page, S(page["camersetting_id"])));
            if (camerasets.ContainsKey(id)) return Reply(msg, 200, Design(id, null, id));
            return Error(msg, 404, "no such design " + id);
        }

        JsonObject Design(string id, JsonObject page, string camId)
        {
            JsonObject cam = camerasets[camId];
            JsonObject choice = page?["house_option"] as JsonObject ?? new JsonObject();
            JsonObject settings = (JsonObject)cam["camera_setting"];
            string camera = S(choice["camera"]);
            if (!settings.ContainsKey(camera)) camera = S(cam["default_camera"]);
            JsonObject options = (JsonObject)Clone(page?["options"]) ?? new JsonObject();
            JsonObject val = new JsonObject
            {
                ["_id"] = Id(id), ["name"] = Clone(page?["name"] ?? cam["name"]), ["slide_page_id"] = page == null ? "" : id,
                ["camerset"] = new JsonObject
                {
                    ["_id"] = Id(camId), ["cameraset_type"] = S(cam["cameraset_type"]), ["default_camera"] = camera,
                    ["camera_setting"] = settings.DeepClone(),
                    ["cache"] = new JsonObject { ["hard_background"] = Clone(cam["hard_background"]) ?? new JsonObject() },
                    ["options"] = options,
                },
            };
            if (cam["perspective"] != null) val["perspective"] = Clone(cam["perspective"]);
            if (cam["arlayout"] != null) val["arlayout"] = Clone(cam["arlayout"]);
            // the swatches of the photo set, each starting at the design's choice
            JsonObject house = (JsonObject)Clone(cam["house_option"]) ?? new JsonObject();
            foreach (KeyValuePair<string, JsonNode> h in house)
            {
                string pick = S(choice[h.Key]);
                if (pick != "" && h.Value["sub_max_file"] is JsonObject subs && subs.ContainsKey(pick)) h.Value["default_selected"] = pick;
            }
            val["house_option"] = house;
            // the catalogue entries of the placed products (CameraSettingData reads pic, anchor, product by id)
            JsonObject list = new JsonObject();
            HashSet<string> seen = new HashSet<string>();
            foreach (KeyValuePair<string, JsonNode> group in options)
                foreach (KeyValuePair<string, JsonNode> item in (JsonObject)group.Value)
                {
                    string pid = S(item.Value["id"]);
                    if (!seen.Add(pid) || !productById.TryGetValue(pid, out JsonObject p)) continue;
                    list[(list.Count).ToString()] = new JsonObject
                    {
                        ["id"] = pid, ["name"] = S(p["name"]), ["type"] = S(p["type"]), ["brand_id"] = S(p["brand_id"]),
                        ["pic"] = S(p["filesrc"]), ["anchor"] = S(p["anchor"]), ["product"] = S(p["third_classify"]),
                    };
                }
            val["list"] = list;
            return val;
        }

        /// <summary>A marked photo (multipart: input + file) → a new camera set with the photo as its background;
        /// answers its id as val["$id"].</summary>
        JsonObject AddUserPhoto(JsonObject msg, JsonObject val, byte[] file)
        {
            if (file == null || file.Length == 0) return Error(msg, 400, "file is required (multipart field file)");
            if (!(val["camera"] is JsonObject camera) || !(val["perspective"] is JsonObject persp) || !(persp["point"] is JsonObject))
                return Error(msg, 400, "camera and perspective with point are required");
            string type = S(val["cameraset_type"]);
            if (type == "") type = "4";
            int n = next++;
            string photo = "upload-" + n + (file.Length > 2 && file[0] == 0xFF && file[1] == 0xD8 ? ".jpg" : ".png");
            string camId = "cam-" + n;
            uploads[photo] = file;
            JsonObject set = new JsonObject
            {
                ["cameraset_type"] = type, ["name"] = "Photo " + n, ["user_id"] = S(val["user_id"]), ["default_camera"] = "1",
                ["camera_setting"] = new JsonObject
                {
                    ["1"] = new JsonObject
                    {
                        ["position"] = Clone(camera["position"]), ["rotation"] = Clone(camera["rotation"]), ["fov"] = Clone(camera["fov"]),
                        ["near_clip"] = Clone(camera["near"]), ["far_clip"] = Clone(camera["far"]),
                    },
                },
            };
            if (type == "1" || type == "3")
            {
                // photo sets read perspective at the top with x, y as text, and the background from hard_background
                JsonObject p = (JsonObject)persp.DeepClone();
                foreach (KeyValuePair<string, JsonNode> pt in (JsonObject)p["point"])
                    foreach (string k in new[] { "x", "y" }) pt.Value[k] = S(pt.Value[k]);
                set["perspective"] = p;
                set["hard_background"] = new JsonObject { ["camera-1"] = new JsonObject { ["filesrc"] = photo } };
            }
            else set["arlayout"] = new JsonObject { ["filesrc"] = photo, ["perspective"] = persp.DeepClone() };
            camerasets[camId] = set;
            return Reply(msg, 200, new JsonObject { ["$id"] = camId, ["_id"] = Id(camId), ["filesrc"] = photo, ["cameraset_type"] = type });
        }

        /// <summary>A design (products placed, swatch choices) on a camera set → stored as a new slide page, or over
        /// val.slide_page_id when given; answers its id as val["_id"].</summary>
        JsonObject CreateSlidePage(JsonObject msg, JsonObject val)
        {
            if (!(val["data"] is JsonObject data)) return Error(msg, 400, "data is required");
            string pageId = S(val["slide_page_id"]);
            if (pageId != "" && !slidepages.ContainsKey(pageId)) return Error(msg, 404, "no such design " + pageId);
            JsonObject options = (JsonObject)Clone(data["options"] as JsonObject) ?? new JsonObject();
            foreach (KeyValuePair<string, JsonNode> group in options)
            {
                if (!(group.Value is JsonObject items)) return Error(msg, 400, "options." + group.Key + " is not an object");
                foreach (KeyValuePair<string, JsonNode> item in items)
                {
                    string pid = S(item.Value?["id"]);
                    if (!productById.ContainsKey(pid)) return Error(msg, 404, "no such product " + pid);
                    if (item.Value["bomorder"] != null && !(item.Value["bomorder"] is JsonObject)) ((JsonObject)item.Value).Remove("bomorder");
                }
            }
            string camId = "";
            if (data["itemlist"] is JsonArray itemlist && itemlist.Count > 0) camId = S(itemlist[0]?["data"]?["camersetting_id"]);
            if (camId != "" && !camerasets.ContainsKey(camId)) return Error(msg, 404, "no such camera setting " + camId);
            if (camId == "") camId = ArCameraSet(data["house_page"]?["points"] as JsonObject);
            JsonObject choice = new JsonObject();
            if (data["house_option"] is JsonObject ho)
                foreach (KeyValuePair<string, JsonNode> h in ho) choice[h.Key] = S(h.Value);
            if (pageId == "") pageId = "page-" + next++;
            slidepages[pageId] = new JsonObject
            {
                ["name"] = S(data["name"]), ["camersetting_id"] = camId, ["type"] = S(val["type"]), ["user_id"] = S(data["user_id"]),
                ["house_option"] = choice, ["options"] = options, ["data"] = data.DeepClone(),
            };
            return Reply(msg, 200, new JsonObject { ["_id"] = pageId, ["slide_page_id"] = pageId, ["camersetting_id"] = camId });
        }

        /// <summary>An AR design comes without a camera set: make one (type 6) around the ground point the app sends
        /// (house_page.points["0"], metres x 850 with y and z swapped and negated): a 4 x 4 m room, 2.6 m high.</summary>
        string ArCameraSet(JsonObject points)
        {
            double gx = 0, gy = 0, gz = 0;
            if (points?["0"] is JsonObject p)
            {
                gx = D(p["x"]) / 850; gz = -D(p["y"]) / 850; gy = -D(p["z"]) / 850;
            }
            string Mm(double m) { return Math.Round(m * 1000).ToString(System.Globalization.CultureInfo.InvariantCulture); }
            JsonObject corners = new JsonObject();
            int k = 1;
            foreach ((double dx, double dz) in new[] { (2.0, -2.0), (2.0, 2.0), (-2.0, 2.0), (-2.0, -2.0) })
                corners[(k++).ToString()] = new JsonObject { ["x"] = Mm(gx + dx), ["y"] = Mm(gz + dz) };
            string camId = "cam-" + next++;
            camerasets[camId] = new JsonObject
            {
                ["cameraset_type"] = "6", ["name"] = "AR room", ["default_camera"] = "1",
                ["camera_setting"] = new JsonObject
                {
                    ["1"] = new JsonObject
                    {
                        ["position"] = new JsonObject { ["x"] = Mm(gx), ["y"] = Mm(gz - 1.7), ["z"] = Mm(gy + 1.4) },
                        ["rotation"] = new JsonObject { ["x"] = "80", ["y"] = "0", ["z"] = "0" },
                        ["fov"] = "60", ["near_clip"] = "100", ["far_clip"] = "20000",
                    },
                },
                ["arlayout"] = new JsonObject
                {
                    ["filesrc"] = "bg_ar.png",
                    ["perspective"] = new JsonObject { ["bottom"] = Mm(gy), ["top"] = Mm(gy + 2.6), ["point"] = corners },
                },
            };
            return camId;
        }

        static double D(JsonNode n)
        {
            return double.TryParse(S(n), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0;
        }
    }
}
