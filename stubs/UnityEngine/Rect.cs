// Stand-in for the Unity engine: a screen rectangle; nothing is laid out.
namespace UnityEngine
{
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
        }
    }
}
