/*
 * Rule that passes when the terrain's distanceBack is strictly less than the distanceLessThan
 * threshold, so an equal distance fails; its ToString feeds GestureCondition's summary.
 */
using UnityEngine;

#pragma warning disable 618

namespace Gesturator
{
    [System.Serializable]
    public class BackDistanceLessThan : Rule
    {
        public float distanceLessThan;
        public BackDistanceLessThan() : base() { }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.terrain.distanceBack < distanceLessThan;
        }

        public override string ToString()
        {
            return "distanceBack < " + distanceLessThan;
        }
    }
}
