/*
 * Rule that passes when the terrain's distanceBack is strictly greater than the value in
 * distanceLessThan, so equal distances fail; here that field holds the lower bound.
 */
using UnityEngine;

#pragma warning disable 618

namespace Gesturator
{
    [System.Serializable]
    public class BackDistanceMoreThan : Rule
    {
        public float distanceLessThan;
        public BackDistanceMoreThan() : base() { }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.terrain.distanceBack > distanceLessThan;
        }

        public override string ToString()
        {
            return "distanceBack > " + distanceLessThan;
        }
    }
}
