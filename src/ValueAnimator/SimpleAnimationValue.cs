/*
 * Holds one inspector animation setting: attribute selects the kind, and color, @float or vector
 * carries its target. The three Inspect predicates show only the field the chosen attribute uses,
 * and getValue turns the setting into the matching Value.
 */
using UnityEngine;
using AdvancedInspector;
using System;

namespace ValueAnimator
{
	[Serializable]
	public class SimpleAnimationValue {
		public Attribute attribute;
		[AdvancedInspector.Inspect("InspectColor")]
		public Color color;
		[AdvancedInspector.Inspect("InspectFloat")]
		public float @float;
		[AdvancedInspector.Inspect("InspectVector")]
		public Vector4 vector;

		bool InspectColor() {
			return (attribute == Attribute.GraphicColor);
		}
		
		bool InspectFloat() {
			return (attribute == Attribute.GroupOpacity || attribute == Attribute.TMPFontSize);
		}

		bool InspectVector() {
			return (attribute == Attribute.Anchors 
			        || attribute == Attribute.Rotation 
			        || attribute == Attribute.LocalPosition 
			        || attribute == Attribute.Offset 
			        || attribute == Attribute.Position 
			        || attribute == Attribute.Scale 
			        || attribute == Attribute.ScaleUnclamped 
			        || attribute == Attribute.Size
			       );
		}

		/// <summary>
		/// Builds a fresh Value on each call. For Anchors and Offset, x,y give the min and z,w give
		/// the max, so (0,0,1,1) means min (0,0) and max (1,1); the other vector kinds take x,y,z.
		/// </summary>
		public virtual Value getValue() {
			if (attribute == Attribute.Anchors) {
				return new Anchors(new Vector2(vector.x, vector.y), new Vector2(vector.z, vector.w));
			}
			if (attribute == Attribute.GraphicColor) {
				return new GraphicColor(color);
			}
			if (attribute == Attribute.GroupOpacity) {
				return new GroupOpacity(@float);
			}
			if (attribute == Attribute.TMPFontSize) {
				return new TMPFontSize(@float);
			}
			if (attribute == Attribute.LocalPosition) {
				return new LocalPostion(new Vector3(vector.x, vector.y, vector.z));
			}
			if (attribute == Attribute.Offset) {
				return new Offset(new Vector2(vector.x, vector.y), new Vector2(vector.z, vector.w));
			}
			if (attribute == Attribute.Position) {
				return new Position(new Vector3(vector.x, vector.y, vector.z));
			}
			if (attribute == Attribute.Scale) {
				return new Scale(new Vector3(vector.x, vector.y, vector.z));
			}
			if (attribute == Attribute.ScaleUnclamped) {
				return new ScaleUnclamped(new Vector3(vector.x, vector.y, vector.z));
			}
			// Size takes a Vector2, so z is dropped in the conversion.
			if (attribute == Attribute.Size) {
				return new Size(new Vector3(vector.x, vector.y, vector.z));
			}
			if (attribute == Attribute.Rotation) {
				return new Rotation(new Vector3(vector.x, vector.y, vector.z));
			}
			// Any other attribute, such as None or MultiValue, yields null; ValAnimation relies on
			// that to skip its initial value.
			return null;
		}

		public override string ToString() {
			return attribute.ToString();
		}
	}
}
