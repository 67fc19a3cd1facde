/*
 * Samples the predicted terrain at a step offset from the gesturator's first check position along
 * its direction, keeping that step and its height; equality compares only these two, not localStep
 * or stateHash.
 */
using System;
using UnityEngine;

namespace Gesturator
{
    public class CheckPosition : IEquatable <CheckPosition>
    {
        public int step;
        public int height;

        public CheckPosition(int localStep, int stateHash, GesturatorRoot context   )
        { 
            this.localStep = localStep;
            this.stateHash = stateHash;
            // The offset's sign follows direction, e.g. first step 5, direction -1 and localStep 2
            // give 3 before normalizeStep is applied.
            step = CollisionResolver.normalizeStep(context.checkPositions[0].step +  context.direction * localStep);
            height = context.mc.terrain.predictedTerrain[step];
        }

        public CheckPosition()
        {
        }

        public int localStep;
        public int stateHash;

        public bool Equals(CheckPosition other)
        {
            return other.step == this.step && other.height == this.height;
        }
    }
}
