/*
 * Rule that passes only when the motion control's current direction equals the configured
 * direction; its ToString feeds the readable summary built by GestureCondition.
 */
using UnityEngine;

#pragma warning disable 618

namespace Gesturator
{
    [System.Serializable]
    public class DirectionIs : Rule
    {
        public MotionControl.Direction direction;

        public DirectionIs() : base() { }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            return context.mc.direction == direction;
        }

        public override string ToString()
        {
            return "direction = " + direction;
        }
    }
}
