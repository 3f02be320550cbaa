// Stand-in for the Unity engine: a camera that renders nothing.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float orthographicSize;

        public static Camera main => Engine.Objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }
}
