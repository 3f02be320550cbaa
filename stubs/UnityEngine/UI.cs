// Stand-in for the Unity engine: nothing of UnityEngine.UI is used.
namespace UnityEngine.UI
{
}
