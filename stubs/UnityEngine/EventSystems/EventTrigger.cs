// Stand-in for the Unity UI event system's EventTrigger component; the game only looks it up.
namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour { }
}
