// Stand-in for the Unity engine's AssetBundle: the device holds no bundle files, so none loads.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) { return null; }

        public T LoadAsset<T>(string name) where T : Object { return null; }

        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
