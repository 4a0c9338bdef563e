/*
 * Loads a fixed set of effect asset bundles from local disk and serves GameObjects and sprites
 * from them or from Resources. Init registers each bundle in resourceBundle, and for each
 * animation bundle it also adds an empty sprite list to dicAssetSprite. LoadAssetBundleFile then
 * walks that list one bundle at a time, stores each bundle in dicAssetbundle and starts a sprite
 * load that fills dicAssetSprite. Init must run before LoadAssetBundleFile. The bundle-based
 * getters log an error and return null until their bundle is in dicAssetbundle.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class ResLoadManager : MonoBehaviour {


    private static ResLoadManager instance;
    /// <summary>
    /// Cache keyed by resource path, filled by CatchAndTips only when the caller asks for caching,
    /// and created in Awake.
    /// </summary>
    private Hashtable ht;
    /// <summary> key assetbundle名称  value 资源包</summary>
    private Dictionary<AssetBundleName, AssetBundle> dicAssetbundle = new Dictionary<AssetBundleName, AssetBundle>();
    /// <summary> key assetbundle名称 value 该资源包下的单张资源  </summary>
    public Dictionary<AssetBundleName, List<Sprite>> dicAssetSprite = new Dictionary<AssetBundleName, List<Sprite>>();
    /// <summary> 需要加载的资源包</summary>
    public List<AssetInfo> resourceBundle = new List<AssetInfo>();

    private float loadProcess;

    /// <summary>
    /// Finished bundles count as whole units, plus the fraction of the bundle in flight. For
    /// example, with 2 bundles and the second at 0.5, (1 + 0.5) / 2 = 0.75. When no request is in
    /// flight or the current one is done, the last computed value is returned unchanged.
    /// </summary>
    public float LoadProcess {
        get {
            if (tempObj != null && !tempObj.isDone) {
                loadProcess = (currentIndex + tempObj.progress) / resourceBundle.Count; }
            return loadProcess;
        }
    }

    /// <summary>
    /// Index in resourceBundle of the bundle now loading. LoadResourse sets it and LoadProcess
    /// reads it.
    /// </summary>
    private int currentIndex;
    private AssetBundleCreateRequest tempObj;
    /// <summary>
    /// Creates the carrying GameObject on the first call and reuses it afterwards, so par matters
    /// only on that first call. AddComponent runs Awake at once, so ht exists before this returns.
    /// </summary>
    public static ResLoadManager GetInstance(Transform par = null) {
        if (instance == null) {
            GameObject ResLoadManagerParent = new GameObject("ResLoadManager");
            instance = ResLoadManagerParent.AddComponent<ResLoadManager>();
            if (par != null)
                ResLoadManagerParent.transform.parent = par;
        }
        return instance;
    }

    void Awake() {
        ht = new Hashtable();
    }

    /// <summary> 创建需要加载的资源包数据列表 </summary>
    public void Init() {
        AddAssetBundleInfo(AssetBundleName.androidfruithitanim, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.starboom, AssetType.Animation);
    }

    /// <summary> 创建AssetInfo对象存储数据并添加到列表里</summary>
    private void AddAssetBundleInfo(AssetBundleName objName, AssetType objType) {
        AssetInfo ainfo = new AssetInfo(objName, objType);
        // Only animation bundles get a sprite list. Dictionary.Add throws on a repeated name, so
        // calling Init twice raises an ArgumentException.
        if (objType == AssetType.Animation) {
            List<Sprite> dic = new List<Sprite>();
            dicAssetSprite.Add(objName, dic);
        }
        resourceBundle.Add(ainfo);
    }

    /// <summary> 判断是否加载了资源包 </summary>
    /// <param name="objName"></param>
    /// <returns></returns>
    public bool ISLoadAssetBundle(AssetBundleName objName) {
        bool isObj = false;
        // Checks registration in resourceBundle only, so it returns true as soon as Init has added
        // the bundle, even before the bundle loads.
        for (int i = 0; i < resourceBundle.Count; i++) {
            if (resourceBundle[i].assetName == objName) {
                isObj = true;
                break;
            }
        }
        return isObj;
    }

    /// <summary> 加载资源 </summary>
    /// <param name="action"> 加载完成回调  </param>
    public void LoadAssetBundleFile(Action action) {
        // Resets progress so that LoadProcess restarts at 0. LoadResourse indexes element 0
        // straight away, so at least one bundle must be registered.
        loadProcess = 0;
        tempObj = null;
        currentIndex = 0;
        StartCoroutine(LoadResourse(0, resourceBundle.Count, action));
    }

    /// <summary> 用携程加载资源,按照资源包列表数据遍历 </summary>
    /// <param name="beginPos"> 起始位置 </param>
    /// <param name="endPos"> 结束位置 </param>
    /// <param name="action"> 加载完成回调 </param>
    private IEnumerator LoadResourse(int beginPos, int endPos, Action action) {
        currentIndex = beginPos;
        // The file name is the enum name appended to AliYunManager's local effect path, and no
        // separator is added here.
        string filePath = Singleton<AliYunManager>.Instance.effectFilePathLocal + resourceBundle[beginPos].assetName.ToString();
        AssetBundleCreateRequest assetObj = AssetBundle.LoadFromFileAsync(filePath);
        tempObj = assetObj;
        yield return assetObj;
        AssetBundle obj = assetObj.assetBundle;
        AssetBundleName objName = resourceBundle[beginPos].assetName;
        // Dictionary.Add throws if this name is already stored, so a second LoadAssetBundleFile
        // call fails here.
        dicAssetbundle.Add(objName, obj);
        // The sprite coroutine started here is not awaited, so the last bundle's sprite list may
        // still be the empty one when action runs.
        LoadAssetbudlePic(objName);
        beginPos += 1;
        if (beginPos < endPos) {
            // Each step starts a new coroutine for the next index, so bundles load strictly one
            // after another and the callback runs only after the last one.
            StartCoroutine(LoadResourse(beginPos, endPos, action));
        } else {
            action();
        }
    }

    /// <summary>  加载资源包里的单张资源(目前是图片，后续可以拓展)</summary>
    /// <param name="objName"> 资源包名称  </param>
    /// <param name="action"> 回调  </param>
    public void LoadAssetbudlePic(AssetBundleName objName, Action action = null) {
        // Does nothing, and never calls action, when the bundle is not in dicAssetbundle.
        if (dicAssetbundle.ContainsKey(objName)) {
            AssetBundle assetbundle = dicAssetbundle[objName];
            StartCoroutine(LoadSpriteAsync(assetbundle, objName, action));
        }
    }

    /// <summary> 加载资源包里的单张资源(目前是图片，后续可以拓展) 放协程里做</summary>
    /// <param name="obj"> 资源包资源 </param>
    /// <param name="objName"> 资源包名称 </param>
    /// <param name="action"> 回调 </param>
    private IEnumerator LoadSpriteAsync(AssetBundle obj, AssetBundleName objName, Action action = null) {
        AssetBundleRequest wwwObj = obj.LoadAllAssetsAsync<Sprite>();
        yield return wwwObj;
        object[] objSprite = wwwObj.allAssets;
        List<Sprite> addSprite = new List<Sprite>();
        for (int i = 0; i < objSprite.Length; i++) {
            addSprite.Add((Sprite)objSprite[i]);
        }
        // Swaps the list Init created for a new one instead of appending to it.
        dicAssetSprite[objName] = addSprite;
        if (action != null) {
            action();
        }
    }

    /// <summary> 如果资源加载不成功 报错</summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path"> 资源名 </param>
    /// <param name="TResource"> 资源对象 </param>
    /// <param name="isCatch"> 是否缓存</param>
    private void CatchAndTips<T>(string path, T TResource, bool isCatch) where T : UnityEngine.Object {
        // A null resource is only logged. A non-null one goes into ht when isCatch is set, and
        // Hashtable.Add throws if the same path is cached twice.
        if (TResource == null) {
            Debug.LogError(this.GetType() + "/GetInstance()/TResource 提取的资源找不到，请检查。 path=" + path);
        }
        //如果缓存
        else if (isCatch)
            ht.Add(path, TResource);
    }

    /// <summary> 加载gameObject，如果要加载gameobject 集合用 此 </summary>
    /// <param name="path"></param>
    /// <param name="isCatch"></param>
    /// <returns></returns>
    public GameObject LoadAssetOfResource(string path, bool isCatch = false) {
        // Each call returns a new clone and leaves the loaded prefab itself out of the scene. A
        // null result means the prefab came back null and an error was logged.
        GameObject resourcePrefab = LoadResource<GameObject>(path, isCatch);
        GameObject goClone = null;
        if (resourcePrefab == null) {
            Debug.LogError(this.GetType() + "/LoadAsset()/克隆资源不成功，请检查。 path=" + path);
        } else {
            goClone = Instantiate(resourcePrefab) as GameObject;
        }
        return goClone;
    }

    /// <summary> 加载AssetBundle包里的GameObject并克隆</summary>
    /// <returns></returns>
    public GameObject LoadGameObjectOfBundle(AssetBundleName assetPackage, string fileName, bool isCatch = false) {
        GameObject resourcePrefab = null;
        // An unknown package leaves resourcePrefab null, which falls through to the error log and
        // a null return.
        if (dicAssetbundle.ContainsKey(assetPackage))
            resourcePrefab = LoadResource<GameObject>(fileName, dicAssetbundle[assetPackage], isCatch);
        GameObject goClone = null;
        if (resourcePrefab != null)
            goClone = Instantiate(resourcePrefab);
        if (goClone == null) {
            Debug.LogError(this.GetType() + "/LoadAsset()/克隆资源不成功，请检查。 path=" + fileName);
        }
        return goClone;
    }


    /// <summary> 加载从assetbundle加载sprite </summary>
    /// <returns></returns>
    public Sprite LoadSpriteOfBundle(AssetBundleName assetPackage, string fileName, bool isCatch = false) {
        Sprite resourcePrefab = null;
        if (dicAssetbundle.ContainsKey(assetPackage))
            resourcePrefab = LoadResource<Sprite>(fileName, dicAssetbundle[assetPackage], isCatch);
        if (resourcePrefab == null) {
            Debug.LogError(this.GetType() + "/LoadAsset()/克隆资源不成功，请检查。 path=" + fileName);
        }
        // Returns the sprite asset itself, not a clone.
        return resourcePrefab;
    }
}
/// <summary>
/// One entry of resourceBundle, pairing a bundle name with its asset type.
/// </summary>
public class AssetInfo {
    public AssetBundleName assetName;
    public AssetType assetType;

    public AssetInfo(AssetBundleName name, AssetType type) {
        assetName = name;
        assetType = type;
    }
}
