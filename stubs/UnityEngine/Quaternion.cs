// Stand-in for the Unity engine: a rotation; only the identity is used.
namespace UnityEngine
{
    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }
}
