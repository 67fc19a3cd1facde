// Stand-in for the Unity engine's immediate-mode GUI style: nothing is drawn.
namespace UnityEngine
{
    public class GUIStyle { }
}
