/*
 * Rule that passes when a terrain pattern matches at the check position or up to ten steps ahead
 * of it along the current direction. The pattern is parsed once from the terrain string into a
 * cached TerrainMacro. The walk gives up when predicted ground rises above the check height, or
 * stays below it for two steps in a row. purchased gates the rule and is set by
 * GestureTrickMapper.UpdateConditionPurchase.
 */
using AdvancedInspector;
using Beldera.Terrain;
using Newtonsoft.Json;
using UnityEngine;

#pragma warning disable 618

namespace Gesturator
{
    [System.Serializable]
    [Background(r: 1)]
    public class AutoTerrainCheck : Rule
    {
        public string terrain;

        [ReadOnly]
        public string fromTransition;

        [System.NonSerialized]
        [JsonIgnore]
        public bool purchased;

        private TerrainMacro macro; 

        public AutoTerrainCheck() { }

        public AutoTerrainCheck(string terrain, string fromTransition)
        {
            this.terrain = terrain;
            this.fromTransition = fromTransition;
        }

        public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
        {
            if (!purchased)
            {
                return false;
            }

            if (context.tm == null)
            {
                return false;
            }

            if (macro == null)
            {
                macro = new TerrainMacro(string.Empty, terrain);
                macro.generate();
            }
            var data = context.mc.terrain.predictedTerrain;
            int lastH = 0;
            var direction = context.direction;
            for (int i = 0; i <= 10; i++)
            {
                // E.g. step 5 with direction 1 tests steps 5 through 15, each passed through
                // normalizeStep.
                int pos = CollisionResolver.normalizeStep(checkPosition.step + (i * direction));
                if (
                    context.tm.testTerrain(pos, checkPosition.height,
                        macro.parsedTerrain, direction, absoluteReference: true))
                {
                    // GestureCondition adds this offset to stepAfterState, so a match two steps
                    // ahead gives 2.
                    offsetToDestinationStep = i;
                    return true;
                }
                if (data[pos] > checkPosition.height
                    || (data[pos] < checkPosition.height && i > 0 && lastH != checkPosition.height))
                {
                    return false;
                }
                lastH = data[pos];

                // Without autoRun on the parent, only the current step is tried; the cast requires
                // that parent to be an AutoGestureCondition.
                if (i == 0 && !((AutoGestureCondition) parent).autoRun)
                {
                    return false;
                }
            }

            return false;
        }

        public override string ToString()
        {
            return terrain;
        }
    }
}
