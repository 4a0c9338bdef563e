// Stands in for UnityEngine's AssetBundle and its load requests: a bundle file that exists loads as a bundle with no assets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<Object> assets = new List<Object>();

        private AssetBundle() { }

        /// <summary>The bundle of an existing file (it holds no assets: bundle content is not
        /// readable here); null, with an error logged, when the file is missing.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (path == null || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { name = Path.GetFileName(path) };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object LoadAsset(string name, Type type)
        {
            foreach (Object o in assets)
                if (type.IsInstanceOfType(o) && o.name == name) return o;
            return null;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in assets)
                if (o is T t) list.Add(t);
            return list.ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object => new AssetBundleRequest(LoadAllAssets<T>());

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            assetBundle = bundle;
            SetDone();
        }

        public AssetBundle assetBundle { get; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Object[] all;

        internal AssetBundleRequest(Object[] assets)
        {
            all = assets;
            SetDone();
        }

        public Object asset => all.Length > 0 ? all[0] : null;

        public Object[] allAssets => all;
    }
}
