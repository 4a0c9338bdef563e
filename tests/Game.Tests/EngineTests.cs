using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

/// <summary>The engine stand-in's run time: each test makes its own objects and puts back the statics it sets.</summary>
[Collection("Engine")]
public class EngineTests
{
    class Recorder : MonoBehaviour
    {
        public readonly List<string> calls = new List<string>();
        void Awake() { calls.Add("Awake"); }
        void OnEnable() { calls.Add("OnEnable"); }
        void Start() { calls.Add("Start"); }
        void Update() { if (!calls.Contains("Update")) calls.Add("Update"); }
        void OnDisable() { calls.Add("OnDisable"); }
        void OnDestroy() { calls.Add("OnDestroy"); }
    }

    [Fact]
    public void LifecycleRunsInUnitysOrder()
    {
        GameObject go = new GameObject("recorder");
        Recorder r = go.AddComponent<Recorder>();
        Assert.Equal(new[] { "Awake", "OnEnable" }, r.calls);
        Engine.Tick();
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update" }, r.calls);
        go.SetActive(false);
        Assert.Equal("OnDisable", r.calls[^1]);
        Object.Destroy(go);
        Assert.True(go != null);   // deferred to the frame's end
        Engine.Tick();
        Assert.True(go == null);
        Assert.True(r == null);
    }

    class Waiter : MonoBehaviour
    {
        public bool scaled, realtime;
        public IEnumerator Scaled() { yield return new WaitForSeconds(1f); scaled = true; }
        public IEnumerator Realtime() { yield return new WaitForSecondsRealtime(1f); realtime = true; }
    }

    [Fact]
    public void WaitForSecondsStopsUnderTimeScaleZeroButRealtimeGoesOn()
    {
        GameObject go = new GameObject("waiter");
        Waiter w = go.AddComponent<Waiter>();
        try
        {
            Time.timeScale = 0f;
            w.StartCoroutine(w.Scaled());
            w.StartCoroutine(w.Realtime());
            Engine.RunFor(1.5f);
            Assert.True(w.realtime);
            Assert.False(w.scaled);
            Time.timeScale = 1f;
            Engine.RunFor(1.5f);
            Assert.True(w.scaled);
        }
        finally
        {
            Time.timeScale = 1f;
            Object.DestroyImmediate(go);
        }
    }

    [Fact]
    public void SceneLoadKeepsDontDestroyOnLoadRoots()
    {
        var before = Engine.LoadSceneByIndex;
        int index = Engine.ActiveSceneIndex;
        Engine.LoadSceneByIndex = i =>
        {
            Engine.DestroyNonPersistentRoots();
            new GameObject("scene" + i);
        };
        GameObject kept = new GameObject("kept"), child = new GameObject("child"), dropped = new GameObject("dropped");
        child.transform.SetParent(kept.transform);
        Object.DontDestroyOnLoad(kept);
        try
        {
            AsyncOperation op = SceneManager.LoadSceneAsync(3);
            for (int i = 0; i < 10 && !op.isDone; i++) Engine.Tick();
            Assert.True(op.isDone);
            Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
            Assert.True(kept != null && child != null);
            Assert.True(dropped == null);
            Assert.Contains(Engine.Roots, r => r.name == "scene3");
        }
        finally
        {
            Engine.LoadSceneByIndex = before;
            Engine.ActiveSceneIndex = index;
            Object.DestroyImmediate(kept);
            foreach (GameObject r in new List<GameObject>(Engine.Roots))
                if (r.name == "scene3") Object.DestroyImmediate(r);
        }
    }
}
