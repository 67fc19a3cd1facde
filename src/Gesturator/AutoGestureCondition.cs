/*
 * Gesture condition whose result starts true and whose single rule is exposed as an
 * AutoTerrainCheck.
 */
using UnityEngine;

namespace Gesturator
{
	public class AutoGestureCondition : GestureCondition
	{

		public AutoGestureCondition():base()
		{
			result = true;
		}

		[AdvancedInspector.Inspect("inspectIfOne")]
		[AdvancedInspector.DisplayAsParent]
		public AutoTerrainCheck gesture 
		{
			// The cast throws if rules[0] is not an AutoTerrainCheck.
			get{ return (AutoTerrainCheck)rules[0]; }
			set{ rules[0] = value;	}
		}

		public override string ToString ()
		{
			// Shows "|" when the check is purchased and "X" otherwise, followed by its transition
			// and terrain.
			return "AUTO:  " + (gesture.purchased?"|":"X" ) + (rules[0] as AutoTerrainCheck).fromTransition + " : " + (rules[0] as AutoTerrainCheck).terrain;
		}
		private bool inspectIfOne()
		{
			// The gesture property is inspected only when there is exactly one rule.
			return rules.Length == 1;
		}
	}

}
