/*
 * Rule that passes when the terrain's forward distance is strictly below the threshold; an equal
 * distance fails, and ToString gives the text GestureCondition joins with " && ".
 */
using UnityEngine;

#pragma warning disable 618

namespace Gesturator
{
    [System.Serializable]
    public class DistanceLessThan : Rule
    {
        public float distanceLessThan;
        public DistanceLessThan() : base() { }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.terrain.distance < distanceLessThan;
        }

        public override string ToString()
        {
            return "distance < " + distanceLessThan;
        }
    }
}
