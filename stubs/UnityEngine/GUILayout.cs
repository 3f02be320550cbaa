// Stand-in for the Unity engine: layout areas do nothing.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, GUIContent content)
        {
        }

        public static void EndArea()
        {
        }
    }
}
