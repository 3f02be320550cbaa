// Stand-in for the Unity engine: GUI content; nothing is drawn.
namespace UnityEngine
{
    public class GUIContent
    {
    }
}
