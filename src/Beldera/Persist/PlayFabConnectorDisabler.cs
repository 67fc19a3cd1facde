/*
 * Sets the enableSyncing flag on the first PlayFabConnector in PersistData's connectors, for
 * example from a UI event; the other connectors are left unchanged.
 */
using UnityEngine;

namespace Beldera.Persist
{
public class PlayFabConnectorDisabler : MonoBehaviour 
{
    public void SetPlayFabConnectorActive(bool enable)
    {
        foreach (var conn in PersistData.Instance.connectors)
        {
            if (conn is PlayFabConnector)
            {
                ((PlayFabConnector) conn).enableSyncing = enable;
                break;
            }
        }
    }
}
}
