/*
 * Exposes one public parameterless method per event type. Each method dispatches that type's
 * shared Default instance through LevelOperations without a context, so every handler subscribed
 * for the type runs. The methods keep no state and differ only in the event type they send.
 */
using UnityEngine;

public class LevelOperationsHelper : MonoBehaviour
{  
   
    public void endGame()
    {
        // Default is one static object per event type, so every EndGame dispatch passes the same
        // instance, and changes a handler makes to it carry over to later dispatches.
        UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>.Instance.call(BelderaEvent<EndGame>.Default);
    }

    public void restart()
    {
        UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>.Instance.call(BelderaEvent<Restart>.Default);
    }

    public void pauseStart()
    {
        UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>.Instance.call(BelderaEvent<PauseStart>.Default);
    }

    public void pauseEnd()
    {
        UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>.Instance.call(BelderaEvent<PauseEnd>.Default);
    }

    public void resurrect()
    {
        UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>.Instance.call(BelderaEvent<Resurrect>.Default);
    }

    public void exit()
    {
        UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>.Instance.call(BelderaEvent<Exit>.Default);
    }

    public void newgesture()
    {
        UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>.Instance.call(BelderaEvent<Newgesture>.Default);
    }

    public void terrainChanged()
    {
        UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>.Instance.call(BelderaEvent<TerrainChanged>.Default);
    }
    public void playerPosChanged()
    {
        UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>.Instance.call(BelderaEvent<PlayerPosChanged>.Default);
    }
}
