/*
 * Adds a multi-value mode to the inspector setting: with attribute MultiValue, getValue builds
 * every targetValues entry and wraps them in one MultiValue that animates them together; otherwise
 * the single-attribute mapping applies.
 */
using UnityEngine;
using AdvancedInspector;
using System;

namespace ValueAnimator
{
	[Serializable]
	public class AnimationValue : SimpleAnimationValue {
		[AdvancedInspector.Inspect("InspectValues")]
		public SimpleAnimationValue[] targetValues;
		bool InspectValues() {
			return (attribute == Attribute.MultiValue);
		}

		public override Value getValue() {
			if (attribute == Attribute.MultiValue) {
				Value[] values = new Value[targetValues.Length];
				for (int i = 0; i < targetValues.Length; i++) {
					values[i] = targetValues[i].getValue();
				}
				return new MultiValue(values);
			}
			else {
				return base.getValue();
			}
		}
	}
}
