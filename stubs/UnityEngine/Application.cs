// Stand-in for the Unity engine: the data folder that the start sets, and scene loading.
namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath;

        // Takes effect at the end of the frame.
        public static void LoadLevel(int index)
        {
            Engine.nextScene = index;
        }
    }
}
