using System;
using Newtonsoft.Json.Serialization;

namespace Beldera.JSONBase.Serialization
{
	/// <summary>
	/// Finds a "$type" by its full name in the loaded assemblies, so data files need not name
	/// the assembly.
	/// </summary>
	public class TypeNameBinder : DefaultSerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				Type type = assembly.GetType(typeName);
				if (type != null) {
					return type;
				}
			}
			return base.BindToType(assemblyName, typeName);
		}
	}
}
