// Stand-in for the Unity engine: the base of everything the scripts create, clone and destroy.
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static Object Instantiate(Object original)
        {
            return ((GameObject)original).Clone(null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = ((GameObject)original).Clone(null);
            copy.transform.position = position;
            return copy;
        }

        // Removes the object and its children at once; null or a destroyed object is ignored.
        public static void Destroy(Object obj)
        {
            var gameObject = obj as GameObject;
            if (gameObject == null || !Engine.Objects.Remove(gameObject))
                return;
            gameObject.transform.parent = null;
            foreach (var child in gameObject.transform.children.ToList())
                Destroy(child.gameObject);
            foreach (var script in gameObject.components.OfType<MonoBehaviour>())
                script.Call("OnDestroy");
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            ((GameObject)obj).kept = true;
        }
    }
}
