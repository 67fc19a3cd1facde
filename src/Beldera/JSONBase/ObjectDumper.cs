using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Beldera.JSONBase
{
	/// <summary>
	/// Writes an object as indented JSON of its public fields, for logs.
	/// </summary>
	public static class ObjectDumper
	{
		/// <summary>
		/// Fields only: engine values such as Vector3 have properties that return new values of
		/// their own type (normalized), which would be followed without end.
		/// </summary>
		class FieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				return new List<MemberInfo>(objectType.GetFields(BindingFlags.Instance | BindingFlags.Public));
			}
		}

		static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
			ContractResolver = new FieldsResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			Converters = { new StringEnumConverter() },
			Formatting = Formatting.Indented
		};

		public static string Dump(object obj)
		{
			if (obj == null) {
				return "null";
			}
			return obj.GetType().Name + " " + JsonConvert.SerializeObject(obj, settings);
		}
	}
}
