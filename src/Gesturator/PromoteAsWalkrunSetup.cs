using System.Collections.Generic;
using UnityEngine;

namespace Gesturator
{
    /// <summary>
    /// Animator states, by hash, that the gesturator treats as walk/run when it predicts where the
    /// player stands.
    /// </summary>
    [CreateAssetMenu(fileName = "PromoteAsWalkrunSetup", menuName = "Beldera/Gesturator/Promote as walkrun setup")]
    public class PromoteAsWalkrunSetup : ScriptableObject
    {
        public List<int> walkrunStates = new List<int>();
    }
}
