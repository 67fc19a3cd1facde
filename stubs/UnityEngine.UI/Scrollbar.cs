// Stand-in for the Unity UI Scrollbar.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable { }
}
