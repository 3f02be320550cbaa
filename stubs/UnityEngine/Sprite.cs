// Stand-in for the Unity engine: an image from Resources, known by its name alone.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
