// Stand-in for the Unity UI input field: holds the typed text.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public string text { get; set; } = string.Empty;
    }
}
