using UnityEngine;

namespace Gesturator
{
    /// <summary>
    /// Leaf for tutorial checking.
    /// </summary>
    public class GesturatorTutorialLeaf : GesturatorLeaf
    {
        /// <summary>
        /// Easy checking if this leaf is allowed gesture.
        /// </summary>
        public override bool isAllowed()
        {
            // In the tutorial every leaf counts as allowed, whatever the level state.
            return true;
        }
    }
}
