// Stands in for UnityEngine.Resources: text assets are read from a Resources folder on disk; other assets, which are not shipped, are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Load of a path with a file "Folder/path.ext" (a TextAsset extension) gives a TextAsset of it; a
    /// TextAsset with no file gives null. Otherwise a GameObject (or untyped) load gives a blank
    /// placeholder prefab named as the path's end (an asset: never active, cloned by Instantiate; with the
    /// children that "path.hierarchy" lists), and
    /// another engine asset type (Sprite, AudioClip, ...) a blank one. The same path gives the same object.
    /// </summary>
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object[]> s_LoadedAll = new Dictionary<string, Object[]>();
        static string s_Folder;

        /// <summary>Stand-in setting: the folder read as Resources; Application.dataPath + "/Resources" unless set.</summary>
        public static string Folder { get => s_Folder ?? Application.dataPath + "/Resources"; set => s_Folder = value; }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            string key = systemTypeInstance.FullName + ":" + path;
            if (s_Loaded.TryGetValue(key, out Object o) && o != null) return o;
            return s_Loaded[key] = Make(path, systemTypeInstance, Name(path));
        }

        static Object Make(string path, Type type, string name)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in s_TextExtensions)
                {
                    string file = Path.Combine(Folder, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = name };
                }
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                GameObject prefab = new GameObject(name, false) { m_IsAsset = true };
                // A prefab's fixed children that its scripts count on: "Folder/path.hierarchy", a child path a
                // line, optionally ": Component" for a project component that the prefab holds there and
                // " = text" for the label its Text shows; a leading "!" for a child that starts inactive, and a leading
                // "*" for a parent whose children (listed before it) are Toggles sharing a ToggleGroup it holds.
                string hierarchy = Path.Combine(Folder, path + ".hierarchy");
                if (File.Exists(hierarchy))
                    foreach (string line in File.ReadAllLines(hierarchy))
                    {
                        // "path ~ MIN MAX": the range of the Slider there; the rest of the line says where it comes from.
                        string[] range = line.Split(" ~ ", 2);
                        if (range.Length > 1)
                        {
                            string[] figures = range[1].Split(' ');
                            UI.Slider slider = prefab.transform.Find(range[0].Trim()).gameObject.GetComponent<UI.Slider>();
                            slider.minValue = float.Parse(figures[0]);
                            slider.maxValue = float.Parse(figures[1]);
                            continue;
                        }
                        string[] text = line.Split(" = ", 2);
                        string[] part = text[0].Split(':');
                        string mark = part[0].Trim();
                        part[0] = mark.TrimStart('!', '*');
                        if (part[0].Trim().Length == 0) continue;
                        Transform child = prefab.transform.Find(part[0].Trim());
                        if (part.Length > 1) child.gameObject.AddComponent(ProjectType(part[1].Trim()));
                        if (text.Length > 1) child.gameObject.GetComponent<UI.Text>().text = text[1];
                        if (mark.StartsWith('!')) child.gameObject.SetActive(false);
                        if (mark.StartsWith('*'))
                            foreach (Transform toggle in child) toggle.GetComponent<UI.Toggle>().group = child.GetComponent<UI.ToggleGroup>();
                    }
                return prefab;
            }
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.Assembly != typeof(Object).Assembly
                || typeof(Component).IsAssignableFrom(type) || type == typeof(TextAsset))
                return null;
            try
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            catch (MissingMethodException) { return null; }
        }

        static Type ProjectType(string name)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (a.GetType(name) is Type t) return t;
            throw new TypeLoadException(name);
        }

        static string Name(string path) => path.Substring(path.LastIndexOf('/') + 1);

        /// <summary>
        /// The assets of a folder's text files; for another engine asset type (the sprite sheets src
        /// loads are digit sheets) ten blank placeholders named path_0 .. path_9.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            List<T> list = new List<T>();
            foreach (Object o in all)
                if (o is T t) list.Add(t);
            return list.ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            if (s_LoadedAll.TryGetValue(key, out Object[] cached)) return cached;
            List<Object> list = new List<Object>();
            string dir = Path.Combine(Folder, path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir))
                    if (Array.IndexOf(s_TextExtensions, Path.GetExtension(file)) >= 0)
                        list.Add(new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) });
            if (list.Count == 0 && systemTypeInstance != typeof(TextAsset) && systemTypeInstance != typeof(GameObject) && systemTypeInstance != typeof(Object))
                for (int i = 0; i < 10; i++)
                {
                    Object o = Make(path, systemTypeInstance, Name(path) + "_" + i);
                    if (o != null) list.Add(o);
                }
            return s_LoadedAll[key] = list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }
    }
}
