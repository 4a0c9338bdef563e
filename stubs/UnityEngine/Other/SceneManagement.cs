// Stand-in for UnityEngine.SceneManagement: scene loads by build index through the engine's hooks (Engine.LoadSceneByIndex, Engine.ActiveSceneIndex).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int buildIndex) { this.buildIndex = buildIndex; }

        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Engine.ActiveSceneIndex); }

        /// <summary>As Unity: the scene is loaded at the next frame, not during the call.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            SceneLoadOperation op = SceneLoadOperation.Queue(sceneBuildIndex);
            op.Loaded();
        }

        /// <summary>
        /// As Unity: loads run in order, one frame to reach progress 0.9, then the scene replaces the old one
        /// on a later frame once allowSceneActivation is true (and isDone turns true); until then it blocks
        /// the loads asked for after it.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return SceneLoadOperation.Queue(sceneBuildIndex); }
    }

    sealed class SceneLoadOperation : AsyncOperation
    {
        static readonly List<SceneLoadOperation> s_Queue = new List<SceneLoadOperation>();
        static SceneLoadRunner s_Runner;

        readonly int m_Index;
        readonly int m_Frame = Time.frameCount;

        SceneLoadOperation(int index) { m_Index = index; }

        internal static SceneLoadOperation Queue(int index)
        {
            if (s_Runner == null)
                s_Runner = new GameObject("SceneLoader", false).AddComponent<SceneLoadRunner>();
            var op = new SceneLoadOperation(index);
            s_Queue.Add(op);
            return op;
        }

        internal void Loaded() { SetProgress(0.9f); }

        internal static void Step()
        {
            if (s_Queue.Count == 0) return;
            SceneLoadOperation op = s_Queue[0];
            if (Time.frameCount <= op.m_Frame) return;
            if (op.progress < 0.9f) { op.Loaded(); return; }
            if (!op.allowSceneActivation) return;
            s_Queue.RemoveAt(0);
            if (Engine.LoadSceneByIndex != null) Engine.LoadSceneByIndex(op.m_Index);
            Engine.ActiveSceneIndex = op.m_Index;
            op.SetDone();
        }
    }

    /// <summary>Steps the scene loads once a frame; on a detached object, so scene changes leave it alone.</summary>
    sealed class SceneLoadRunner : Behaviour
    {
        void Update() { SceneLoadOperation.Step(); }
    }
}
