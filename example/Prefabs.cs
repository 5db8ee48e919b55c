// The assets the scripts load with Resources.Load, built once outside the scene (EngineHost.RegisterAsset):
// each with the children, names and references its script finds (GameObject.Find, transform.Find,
// GetChild) or binds. Art is blank: materials are plain colours, pictures come from the file server.
using System;
using UnityEngine;
using UnityEngine.UI;
using static WeldadexExample.B;

namespace WeldadexExample
{
    /// <summary>
    /// Hands EngineHost a path and a builder for each asset the scripts load, and builds nothing
    /// itself; each Func runs only when EngineHost calls it. Every builder makes a fresh hierarchy
    /// and returns its root. It uses the shared helpers (Ui, Img, Label, Btn, Go, Box, Mat) for
    /// each child, so the names, sizes and sibling order come from the order of those calls. Where
    /// a script keeps a reference, the builder assigns the field directly: ProductPanel,
    /// ProductItem, MToggle, MessageNoTitle. Message, MessageInput, Panel_Warning and the swatch
    /// get no field assignments, so their children's names are what the scripts must match. The
    /// dialogs share Dialog and Ask. The catalogue panel shares TopToggle, Grid and Scroll.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>An asset's builder.</summary>
        static void Asset(string path, Func<UnityEngine.Object> build)
        {
            // Builders come in as method groups or lambdas and are only stored here. The lambdas
            // for Message, MessageInput and the two materials capture their arguments, so each
            // call builds a new object.
            EngineHost.RegisterAsset(path, build);
        }

        public static void Register()
        {
            Asset("Prefabs/ProductPanel/ProductPanel", ProductPanelPrefab);
            // The tile, named after ProductItemInfo.productItemType (ProductPanel.InitChildItem).
            Asset("Prefabs/ProductPanel/" + ProductItemType.ProductItem, Tile);
            // One builder serves both dialogs. Ask checks the script type it is given, and only
            // MessageInput gets an input field.
            Asset("Prefabs/Common/Message", () => Ask(typeof(global::Message)));
            Asset("Prefabs/Common/MessageInput", () => Ask(typeof(MessageInput)));
            Asset("Prefabs/Common/MessageNoTitle", MessageNoTitlePrefab);
            Asset("Prefabs/Common/DelayedMessage", DelayedMessagePrefab);
            Asset("Prefabs/Panel_Warning", Warning);
            // The path "Button" yields the scene-adjust swatch, whose root is also named "Button".
            Asset("Button", Swatch);
            Asset("Cube", Cube);
            Asset("BlueCube", BlueCube);
            // Black at alpha 0.3, so the material darkens whatever is behind it without hiding it.
            Asset("Materials/FX_Matte Shadow", () => Mat("FX_Matte Shadow", new Color(0, 0, 0, 0.3f)));
            Asset("Models/default", () => Mat("default", Color.white));
        }

        // ---------- the catalogue panel ----------
        /// <summary>A filter toggle: one Text (MToggle.SetValue sets every text below it), On/Off/Disable looks.</summary>
        static MToggle TopToggle(string name, GameObject parent, string label, float x, int level)
        {
            // The toggle is 280 by 90, placed x along its row at y 0. The caller's x values step
            // by 300, leaving a 20-unit gap between toggles.
            GameObject go = Ui(name, parent, x, 0, 280, 90, typeof(Image), typeof(MToggle));
            MToggle t = go.GetComponent<MToggle>();
            // The label fills the whole toggle, and MToggle.SetValue sets this Text.
            Label("Text", go, label, 0, 0, 280, 90);
            // On and Off sit at the same spot, 40 below centre: a 6-high bar when selected and a
            // 2-high line when not. Disable covers the full 280 by 90.
            t.selectObject = new[] { Img("On", go, 0, -40, 280, 6, false).gameObject };
            t.dSelectObject = new[] { Img("Off", go, 0, -40, 280, 2, false).gameObject };
            t.disableObject = new[] { Img("Disable", go, 0, 0, 280, 90, false).gameObject };
            // Only the disable look starts hidden. On and Off are left active here.
            t.disableObject[0].SetActive(false);
            t.level = level;
            t.mToggleType = MToggle.MToggleType.CanDontChoose;
            return t;
        }

        /// <summary>A drop-down grid: Content holds an inactive Template the panel copies per entry.</summary>
        static GameObject Grid(string name, GameObject parent, float width, out GameObject template, out Transform content)
        {
            // The grid spans the full width, 500 high, with its centre 150 above the parent's.
            // Content has the same size and holds the template and its copies.
            GameObject panel = Img(name, parent, 0, 150, 1920, 500).gameObject;
            GameObject c = Ui("Content", panel, 0, 0, 1920, 500);
            // The template is width by 80, centred at (-850, 180), which puts it near the top-left
            // of the 1920 by 500 content.
            GameObject tpl = Ui("Template", c, -850, 180, width, 80, typeof(Image), typeof(MToggle));
            MToggle t = tpl.GetComponent<MToggle>();
            Label("Text", tpl, string.Empty, 0, 0, width, 80);
            t.selectObject = new[] { Img("On", tpl, 0, -35, width, 6, false).gameObject };
            t.dSelectObject = new[] { Img("Off", tpl, 0, -35, width, 2, false).gameObject };
            // An empty array rather than null, so the template has no disable look.
            t.disableObject = new GameObject[0];
            // The template stays inactive so the original never shows. The whole grid stays hidden
            // until the panel opens it.
            tpl.SetActive(false);
            panel.SetActive(false);
            // Both out values are assigned before return, as C# requires. The caller writes them
            // straight into ProductPanel's fields.
            template = tpl;
            content = c.transform;
            return panel;
        }

        static ScrollRect Scroll(string name, GameObject parent, float x, float y, float w, float h)
        {
            // The root carries an Image, Unity's ScrollRect and MScrollView. The viewport and
            // content start at the scroll's own size.
            GameObject go = Ui(name, parent, x, y, w, h, typeof(Image), typeof(ScrollRect), typeof(MScrollView));
            GameObject viewport = Ui("Viewport", go, 0, 0, w, h);
            GameObject content = Ui("Content", viewport, 0, 0, w, h);
            ScrollRect sr = go.GetComponent<ScrollRect>();
            // The casts hold because objects made with Ui have a RectTransform.
            sr.content = (RectTransform)content.transform;
            sr.viewport = (RectTransform)viewport.transform;
            return sr;
        }

        static UnityEngine.Object ProductPanelPrefab()
        {
            GameObject root = Ui("ProductPanel", null, 0, 0, 1920, 1080, typeof(Image), typeof(ProductPanel));
            ProductPanel pp = root.GetComponent<ProductPanel>();
            GameObject top = Ui("Panel_Top", root, 0, 470, 1920, 120);
            // Five filter toggles sit in a row at x -780, -480, -180, 120 and 420, all at level 1,
            // with the close button at the far right (850).
            pp.Btn_History = TopToggle("Btn_History", top, "历史", -780, 1);
            pp.Btn_Type = TopToggle("Btn_Type", top, "家具", -480, 1);
            pp.Btn_BrandList = TopToggle("Btn_BrandList", top, "品牌", -180, 1);
            pp.Btn_ProductCustomList = TopToggle("Btn_ProductCustomList", top, "定制属性", 120, 1);
            pp.Btn_FunctionList = TopToggle("Btn_FunctionList", top, "品类", 420, 1);
            pp.Button_Close = Btn("Button_Close", top, "关闭", 850, 0, 160, 80);
            // Product and Record occupy the same 1920 by 960 area, 60 below centre. Record is
            // hidden, so only the product list shows at first.
            pp.ScrollRect_Product = Scroll("ScrollRect_Product", root, 0, -60, 1920, 960);
            pp.ScrollRect_Record = Scroll("ScrollRect_Record", root, 0, -60, 1920, 960);
            pp.ScrollRect_Record.gameObject.SetActive(false);
            // The backdrop behind the drop-down grids: a tap on it closes them.
            Button bg = Btn("Panel_ShaiXuan_Second_BG", root, null, 0, -60, 1920, 960);
            bg.GetComponent<Image>().color = new Color(0, 0, 0, 0.4f);
            bg.gameObject.SetActive(false);
            pp.Panel_ShaiXuan_Second_BG = bg;
            // The out arguments are ProductPanel's own fields, so each grid's template and content
            // land there directly.
            pp.PanelButtons_One = Grid("PanelButtons_One", root, 230, out pp.perfab_button_one, out pp.button_one_parent);
            pp.PanelButtons_Two = Grid("PanelButtons_Two", root, 230, out pp.perfab_button_two, out pp.button_two_parent);
            pp.PanelButtons_Three = Grid("PanelButtons_Three", root, 230, out pp.perfab_button_three, out pp.button_three_parent);
            // All grids are built at y 150. The third is moved to -250, so it spans -500 to 0
            // while the first two span -100 to 400.
            pp.PanelButtons_Three.transform.localPosition = new Vector3(0, -250, 0);
            // The empty-state label is a child of the third grid and is centred in it. It starts
            // hidden.
            pp.PanelButtons_Two_Empty = Label("PanelButtons_Two_Empty", pp.PanelButtons_Three, "暂无分类", 0, 0).gameObject;
            pp.PanelButtons_Two_Empty.SetActive(false);
            pp.LoadPanel = Img("LoadPanel", root, 0, 0, 400, 200).gameObject;
            Label("Text", pp.LoadPanel, "加载中", 0, 0);
            pp.LoadPanel.SetActive(false);
            return root;
        }

        /// <summary>A catalogue tile (ProductItem): picture, placeholder, name, download progress, AR badge.</summary>
        static UnityEngine.Object Tile()
        {
            // The tile is 300 by 380 and carries an Image, a Button and the ProductItem script.
            GameObject root = Ui(ProductItemType.ProductItem.ToString(), null, 0, 0, 300, 380, typeof(Image), typeof(Button), typeof(ProductItem));
            ProductItem item = root.GetComponent<ProductItem>();
            // Image and Zhanwei share one 280 by 280 rect, 40 above centre. Zhanwei is created
            // later, so it is drawn over the picture.
            item.image = Img("Image", root, 0, 40, 280, 280);
            item.zhanwei = Img("Zhanwei", root, 0, 40, 280, 280).gameObject;
            item.tname = Label("Text_Name", root, string.Empty, 0, -150, 300, 60);
            // The download tip covers the picture, and its TipImage fills it. The whole tip starts
            // hidden.
            GameObject tip = Ui("DownTip", root, 0, 40, 280, 280, typeof(DownLoadTip));
            item.DownTip = tip.GetComponent<DownLoadTip>();
            item.DownTip.TipImage = Img("TipImage", tip, 0, 0, 280, 280, false);
            tip.SetActive(false);
            // The AR badge is 60 by 60 at (110, 150), the tile's top-right corner inside the 300
            // by 380 root. It starts hidden.
            item.Button_AR = Btn("Button_AR", root, "AR", 110, 150, 60, 60);
            item.Button_AR.gameObject.SetActive(false);
            return root;
        }

        // ---------- messages ----------
        /// <summary>A dialog: a dim full-screen backdrop and its box ("Panel").</summary>
        static GameObject Dialog(string name, Type script, out GameObject box)
        {
            // The root covers the screen and carries a 40% black Image plus the script passed in.
            // The caller gets the 900 by 520 "Panel" box through the out parameter to place
            // children in.
            GameObject root = Ui(name, null, 0, 0, 1920, 1080, typeof(Image), script);
            root.GetComponent<Image>().color = new Color(0, 0, 0, 0.4f);
            box = Img("Panel", root, 0, 0, 900, 520).gameObject;
            return root;
        }

        /// <summary>Message and MessageInput: a title, the text (MessageInput: an input field), cancel and ok.</summary>
        static UnityEngine.Object Ask(Type script)
        {
            // The root is named after the type: "Message" or "MessageInput".
            GameObject root = Dialog(script.Name, script, out GameObject box);
            Label("Text_Title", box, string.Empty, 0, 190, 800);
            // MessageInput gets an input field whose textComponent is its own child Text. Message
            // gets a Text_Contont label in the same spot instead.
            if (script == typeof(MessageInput))
            {
                GameObject field = Ui("InputField", box, 0, 40, 700, 90, typeof(Image), typeof(InputField));
                field.GetComponent<InputField>().textComponent = Label("Text", field, string.Empty, 0, 0, 680, 90);
            }
            else Label("Text_Contont", box, string.Empty, 0, 40, 800, 160);
            // Cancel and OK sit 200 left and right of centre, 180 below it, in both dialogs.
            Btn("Button_Cancle", box, "取消", -200, -180);
            Btn("Button_Ok", box, "确定", 200, -180);
            return root;
        }

        static UnityEngine.Object MessageNoTitlePrefab()
        {
            // Unlike Ask, this builder wires the script's fields directly to the label and the two
            // buttons it makes.
            GameObject root = Dialog("MessageNoTitle", typeof(MessageNoTitle), out GameObject box);
            MessageNoTitle m = root.GetComponent<MessageNoTitle>();
            m.Text_Contont = Label("Text_Contont", box, string.Empty, 0, 60, 800, 160);
            m.Button_Cancle = Btn("Button_Cancle", box, "退出", -200, -180);
            m.Button_GoOn = Btn("Button_GoOn", box, "继续", 200, -180);
            return root;
        }

        static UnityEngine.Object DelayedMessagePrefab()
        {
            // A 700 by 90 strip, 300 above the screen's centre, at 50% black.
            GameObject root = Ui("DelayedMessage", null, 0, 300, 700, 90, typeof(Image), typeof(DelayedMessage));
            root.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            // With raycastTarget off, the strip is left out of UI raycasts, so it does not block
            // taps on the UI beneath it.
            root.GetComponent<Image>().raycastTarget = false;
            Label("text", root, string.Empty, 0, 0, 700, 90);
            return root;
        }

        /// <summary>The network error panel (DataManager's error code warning): back to the host app.</summary>
        static UnityEngine.Object Warning()
        {
            // Only the Image sits on the root, with no script. Return behaviour comes from
            // ReturnButtonClickedEvent on the button.
            GameObject root = Ui("Panel_Warning", null, 0, 0, 1920, 1080, typeof(Image));
            root.GetComponent<Image>().color = new Color(0, 0, 0, 0.6f);
            GameObject box = Img("Panel", root, 0, 0, 900, 520).gameObject;
            Label("Text_Warning", box, "网络连接失败，请稍后重试", 0, 60, 800);
            Btn("Button_Return", box, "返回", 0, -180, 240, 90, typeof(ReturnButtonClickedEvent));
            return root;
        }

        /// <summary>A swatch of the scene adjust panel (ConfigButton): 0 Toggle with its picture, 1 Text.</summary>
        static UnityEngine.Object Swatch()
        {
            GameObject root = Ui("Button", null, 0, 0, 200, 220, typeof(ConfigButton));
            // Made first, so it is child 0; the label made next is child 1. The toggle draws state
            // changes on its own Image and starts off.
            GameObject toggle = Ui("Toggle", root, 0, 20, 180, 180, typeof(Image), typeof(Toggle));
            toggle.GetComponent<Toggle>().targetGraphic = toggle.GetComponent<Image>();
            toggle.GetComponent<Toggle>().isOn = false;
            // Grey at 102/255 (about 0.4) for each channel.
            Label("Text", root, string.Empty, 0, -95, 200, 40).color = new Color(102 / 255f, 102 / 255f, 102 / 255f);
            return root;
        }

        // ---------- products ----------
        /// <summary>A product's root (ModelPool): its models are added as children; selectable on the product layer.</summary>
        static UnityEngine.Object Cube()
        {
            // The root holds a box collider, a Rigidbody, ProductsInfo and the highlighting
            // controller.
            GameObject root = Go("Cube", null, typeof(BoxCollider), typeof(Rigidbody), typeof(ProductsInfo), typeof(ProductHighlightingController));
            root.layer = L(Layers.Products);
            Rigidbody rb = root.GetComponent<Rigidbody>();
            // Kinematic with no gravity, so the physics step never moves the product, while its
            // collider still takes raycasts.
            rb.isKinematic = true;
            rb.useGravity = false;
            return root;
        }

        /// <summary>The blue placeholder box shown while a product's models load: child 0 is the box ModelPool sizes.</summary>
        static UnityEngine.Object BlueCube()
        {
            GameObject root = Go("BlueCube", null);
            // A half-transparent blue box of size one at the root's origin, created as child 0.
            Box("Box", root, new Color(0.2f, 0.5f, 1f, 0.5f), Vector3.zero, Vector3.one);
            return root;
        }
    }
}
