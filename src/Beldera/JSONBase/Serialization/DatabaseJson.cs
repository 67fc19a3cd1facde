using System.Collections.Generic;
using Newtonsoft.Json;

namespace Beldera.JSONBase.Serialization
{
	/// <summary>
	/// How database files are read: a JSON array of records with Json.NET's usual members
	/// (public fields and properties, less [JsonIgnore] and [NonSerialized]); a member whose
	/// declared type is a base class names the derived class as "$type", by its full name.
	/// </summary>
	public static class DatabaseJson
	{
		public static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
			TypeNameHandling = TypeNameHandling.Auto,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			SerializationBinder = new TypeNameBinder()
		};

		public static List<T> Read<T>(string json)
		{
			return JsonConvert.DeserializeObject<List<T>>(json, settings);
		}
	}
}
