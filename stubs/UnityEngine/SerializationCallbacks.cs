// Stand-in for the Unity engine's ISerializationCallbackReceiver: the stand-in's serialization (Resources,
// JsonUtility, Instantiate) calls it around storing and loading an object.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
