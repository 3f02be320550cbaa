// Stand-in for the Unity engine: holds the sprite that would be drawn.
namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }
}
