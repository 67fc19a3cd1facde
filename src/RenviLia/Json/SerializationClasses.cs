using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// This namespace contains converters that allow us to easily serialize
/// and deserialize types like Vector3 and Quaternion with the new
/// Json.NET-based system. Do not edit unless you know what you are doing.
/// </summary>
namespace RenviLia.Json
{
	#region Partial Converters
	/// <summary>
	/// A partial converter used to serialize and deserialize quanternions.
	/// </summary>
	public class QuaternionConverter : PartialConverter<Quaternion>
	{
		/// <summary>
		/// Gets the property names.
		/// </summary>
		/// <returns>The property names.</returns>
		protected override string[] GetPropertyNames()
		{
			return new []{ "x", "y", "z", "w" };
		}
	}

	/// <summary>
	/// A partial converter used to serialize and deserialize Rects.
	/// </summary>
	public class RectConverter : PartialConverter<Rect>
	{
		/// <summary>
		/// Gets the property names.
		/// </summary>
		/// <returns>The property names.</returns>
		protected override string[] GetPropertyNames()
		{
			return new []{ "x", "y", "width", "height" };
		}
	}

	/// <summary>
	/// A partial converter used to serialize and deserialize RectOffsets.
	/// </summary>
	public class RectOffsetConverter : PartialConverter<RectOffset>
	{
		/// <summary>
		/// Gets the property names.
		/// </summary>
		/// <returns>The property names.</returns>
		protected override string[] GetPropertyNames()
		{
			return new []{ "left", "right", "top", "bottom" };
		}
	}

	/// <summary>
	/// A partial converter used to serialize and deserialize Vector2s.
	/// </summary>
	public class Vector2Converter : PartialConverter<Vector2>
	{
		/// <summary>
		/// Gets the property names.
		/// </summary>
		/// <returns>The property names.</returns>
		protected override string[] GetPropertyNames()
		{
			return new []{ "x", "y" };
		}
	}

	/// <summary>
	/// A partial converter used to serialize and deserialize Vector3s.
	/// </summary>
	public class Vector3Converter : PartialConverter<Vector3>
	{
		/// <summary>
		/// Gets the property names.
		/// </summary>
		/// <returns>The property names.</returns>
		protected override string[] GetPropertyNames()
		{
			return new []{ "x", "y", "z" };
		}
	}

	/// <summary>
	/// A partial converter used to serialize and deserialize Vector4s.
	/// </summary>
	public class Vector4Converter : PartialConverter<Vector4>
	{
		/// <summary>
		/// Gets the property names.
		/// </summary>
		/// <returns>The property names.</returns>
		protected override string[] GetPropertyNames()
		{
			return new []{ "x", "y", "z", "w" };
		}
	}
	#endregion
}
