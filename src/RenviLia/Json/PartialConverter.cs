/*
 * WriteJson writes an object holding only the names from GetPropertyNames, in that order. Each
 * value is read by reflection, with a public field tried before a property of the same name.
 * ReadJson creates a new T and fills only those of the names that the JSON holds. Values in both
 * directions go through the given serializer, so nested types use its converters and settings.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenviLia.Json
{
	/// <summary>
	/// Writes a T as a JSON object of the named fields or properties only, and reads it back from one.
	/// </summary>
	public abstract class PartialConverter<T> : JsonConverter
	{
		/// <summary>
		/// Gets the property names.
		/// </summary>
		/// <returns>The property names.</returns>
		protected abstract string[] GetPropertyNames();

		public override bool CanConvert(Type objectType)
		{
			// Matches only T itself; a subclass of T is not handled by this converter.
			return objectType == typeof(T);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteStartObject();
			foreach (string name in GetPropertyNames())
			{
				writer.WritePropertyName(name);
				serializer.Serialize(writer, GetValue(value, name));
			}
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
			{
				// A JSON null returns existingValue unchanged, which may be null, instead of
				// creating a T.
				return existingValue;
			}
			JObject json = JObject.Load(reader);
			// Activator.CreateInstance needs a parameterless constructor on T. Members not named,
			// or named but absent from the JSON, keep the values the constructor gave them.
			object result = Activator.CreateInstance(typeof(T));
			foreach (string name in GetPropertyNames())
			{
				JToken token = json[name];
				if (token != null)
				{
					SetValue(result, name, token, serializer);
				}
			}
			return result;
		}

		private static object GetValue(object target, string name)
		{
			// GetField and GetProperty with only a name find public members. A name that matches
			// neither field nor property throws when GetValue or SetValue is called on the null
			// result.
			FieldInfo field = typeof(T).GetField(name);
			return field != null ? field.GetValue(target) : typeof(T).GetProperty(name).GetValue(target, null);
		}

		private static void SetValue(object target, string name, JToken token, JsonSerializer serializer)
		{
			FieldInfo field = typeof(T).GetField(name);
			if (field != null)
			{
				field.SetValue(target, token.ToObject(field.FieldType, serializer));
				return;
			}
			PropertyInfo property = typeof(T).GetProperty(name);
			property.SetValue(target, token.ToObject(property.PropertyType, serializer), null);
		}
	}
}
