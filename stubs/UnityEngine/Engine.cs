// Stand-in for the Unity engine: the host's side that the start drives: prefabs, scenes and frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static int? nextScene;

        // A GameObject outside the scene, with empty children, for a script's public field.
        public static GameObject Prefab(string name, params string[] children)
        {
            var count = Objects.Count;
            var prefab = new GameObject(name);
            foreach (var child in children)
                new GameObject(child).transform.parent = prefab.transform;
            Objects.RemoveRange(count, Objects.Count - count);
            return prefab;
        }

        // Destroys every object not passed to DontDestroyOnLoad, then builds the scene.
        public static void LoadScene(int index)
        {
            foreach (var gameObject in Objects.Where(o => !o.kept).ToList())
                Object.Destroy(gameObject);
            Scenes[index]();
        }

        public static void RunFrame()
        {
            GUI.Drawn.Clear();
            foreach (var script in Scripts().Where(s => !s.started))
            {
                script.started = true;
                script.Call("Start");
            }
            foreach (var script in Scripts().Where(s => s.started))
                script.Call("Update");
            foreach (var script in Scripts().Where(s => s.started))
                script.Call("OnGUI");
            GUI.clicks.Clear();
            GUI.slider = null;
            if (nextScene.HasValue)
            {
                var index = nextScene.Value;
                nextScene = null;
                LoadScene(index);
            }
        }

        // Drops every object, kept ones too, with no callbacks.
        public static void Clear()
        {
            Objects.Clear();
            nextScene = null;
        }

        private static List<MonoBehaviour> Scripts()
        {
            return Objects.Where(o => o.active).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }
    }
}
