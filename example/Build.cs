// A small helper API for the scene and prefab builders: each object with its name, parent, components,
// layer and (for UI) its rectangle, so that a scene reads as a short block.
// UI rectangles are in pixels of the 1920x1080 reference screen, relative to the parent's centre
// (a Canvas root sits at the screen's centre with the screen's size), as Unity's RectTransform does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WeldadexExample
{
    public static class B
    {
        // ---------- objects ----------
        public static GameObject Go(string name, GameObject parent, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }
        public static GameObject Go(string name, GameObject parent, Vector3 localPosition, params Type[] components)
        {
            GameObject go = Go(name, parent, components);
            go.transform.localPosition = localPosition;
            return go;
        }
        public static T Get<T>(this GameObject go) where T : Component
        {
            T c = go.GetComponent<T>();
            return c != null ? c : go.AddComponent<T>();
        }

        /// <summary>A layer of the engine's fixed table.</summary>
        public static int L(string layerName)
        {
            int l = LayerMask.NameToLayer(layerName);
            if (l >= 0) return l;
            // Layers the scripts only know by mask (scene values): numbers of this start's own.
            if (s_Own.TryGetValue(layerName, out l)) return l;
            throw new ArgumentException("no layer named " + layerName);
        }
        static readonly Dictionary<string, int> s_Own = new Dictionary<string, int>
        {
            { "Ignore Raycast", 2 }, { "UI", 5 }, { "Products", 12 }, { "Handle", 13 }, { "Box", 14 },
        };
        /// <summary>A layer mask of the named layers.</summary>
        public static LayerMask M(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) m |= 1 << L(n);
            LayerMask mask = m;
            return mask;
        }

        // ---------- UI ----------
        public static Vector2 Ref = new Vector2(1920, 1080);

        /// <summary>A UI object: centre (x, y) from the parent's centre and size (w, h), in reference pixels.</summary>
        public static GameObject Ui(string name, GameObject parent, float x, float y, float w, float h, params Type[] components)
        {
            List<Type> list = new List<Type> { typeof(RectTransform) };
            list.AddRange(components);
            GameObject go = Go(name, parent, list.ToArray());
            RectTransform rt = (RectTransform)go.transform;
            rt.localPosition = new Vector3(x, y, 0);
            rt.sizeDelta = new Vector2(w, h);
            return go;
        }
        /// <summary>A UI object that fills its parent.</summary>
        public static GameObject Full(string name, GameObject parent, params Type[] components)
        {
            Vector2 size = parent != null && parent.transform is RectTransform prt ? prt.sizeDelta : Ref;
            return Ui(name, parent, 0, 0, size.x, size.y, components);
        }

        /// <summary>A root canvas at the screen's centre with the screen's size.</summary>
        public static GameObject Canvas(string name, bool raycaster = true, params Type[] components)
        {
            List<Type> list = new List<Type> { typeof(Canvas) };
            if (raycaster) list.Add(typeof(GraphicRaycaster));
            list.AddRange(components);
            GameObject go = Ui(name, null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height, list.ToArray());
            go.layer = L("UI");
            return go;
        }

        public static Text Label(string name, GameObject parent, string text, float x, float y, float w = 400, float h = 60)
        {
            Text t = Ui(name, parent, x, y, w, h, typeof(Text)).GetComponent<Text>();
            t.text = text;
            t.raycastTarget = false;
            return t;
        }
        public static Image Img(string name, GameObject parent, float x, float y, float w, float h, bool raycast = true)
        {
            Image i = Ui(name, parent, x, y, w, h, typeof(Image)).GetComponent<Image>();
            i.raycastTarget = raycast;
            return i;
        }
        /// <summary>A button with an image and a label child "Text".</summary>
        public static Button Btn(string name, GameObject parent, string label, float x, float y, float w = 240, float h = 90, params Type[] components)
        {
            List<Type> list = new List<Type> { typeof(Image), typeof(Button) };
            list.AddRange(components);
            GameObject go = Ui(name, parent, x, y, w, h, list.ToArray());
            Button b = go.GetComponent<Button>();
            b.targetGraphic = go.GetComponent<Image>();
            if (label != null) Label("Text", go, label, 0, 0, w, h);
            return b;
        }
        /// <summary>A toggle: 0 Background (Image), 1 Label (Text), 2 Checkmark (Image).</summary>
        public static Toggle Tog(string name, GameObject parent, string label, bool on, float x, float y, float w = 240, float h = 90)
        {
            GameObject go = Ui(name, parent, x, y, w, h, typeof(Toggle));
            Image bg = Img("Background", go, 0, 0, w, h);
            Label("Label", go, label, 0, 0, w, h);
            Image check = Img("Checkmark", go, -w / 2 + 20, 0, 30, 30, false);
            Toggle t = go.GetComponent<Toggle>();
            t.targetGraphic = bg;
            t.graphic = check;
            t.isOn = on;
            return t;
        }

        // ---------- 3D ----------
        static Mesh s_Cube;
        /// <summary>A unit cube mesh centred on the origin.</summary>
        public static Mesh CubeMesh()
        {
            if (s_Cube != null) return s_Cube;
            Vector3[] c =
            {
                new Vector3(-.5f, -.5f, -.5f), new Vector3(.5f, -.5f, -.5f), new Vector3(.5f, .5f, -.5f), new Vector3(-.5f, .5f, -.5f),
                new Vector3(-.5f, -.5f, .5f), new Vector3(.5f, -.5f, .5f), new Vector3(.5f, .5f, .5f), new Vector3(-.5f, .5f, .5f),
            };
            int[] t =
            {
                0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4,
                3, 6, 2, 3, 7, 6, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5,
            };
            s_Cube = new Mesh { name = "Cube" };
            s_Cube.vertices = c;
            s_Cube.triangles = t;
            return s_Cube;
        }
        /// <summary>A visible box: a cube mesh with a renderer of that colour.</summary>
        public static GameObject Box(string name, GameObject parent, Color color, Vector3 localPosition, Vector3 scale)
        {
            GameObject go = Go(name, parent, localPosition, typeof(MeshFilter), typeof(MeshRenderer));
            go.transform.localScale = scale;
            go.GetComponent<MeshFilter>().sharedMesh = CubeMesh();
            go.GetComponent<MeshRenderer>().sharedMaterial = Mat(name, color);
            return go;
        }
        public static Material Mat(string name, Color color)
        {
            Material m = new Material(Shader.Find("Standard")) { name = name };
            m.color = color;
            return m;
        }

        /// <summary>A blank picture for a Sprite field a scene would hold.</summary>
        public static Sprite BlankSprite(string name, int w = 4, int h = 4)
        {
            Texture2D t = new Texture2D(w, h) { name = name };
            Sprite s = Sprite.Create(t, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }
}
