/*
 * Unity component that forwards save requests to the PersistData singleton; ForceSave writes even
 * when nothing changed.
 */
namespace Beldera.Persist
{
    using UnityEngine;

    public class PersistConnector : MonoBehaviour
    {
        public void ForceSave()
        {
            PersistData.Instance.Save(true);
        }

        public void Save()
        {
            PersistData.Instance.Save();
        }
    }
}
