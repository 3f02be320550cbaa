// Stand-in for the Unity engine: a screen of fixed size.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 800;
        public static int height => 600;
    }
}
