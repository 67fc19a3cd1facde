using System.Collections.Generic;

namespace Beldera.JSONBase
{
	/// <summary>
	/// Hands out the databases, each loaded once and then shared. A database is read from
	/// Resources/JSONBase/&lt;name&gt;.json, the name being the record type's, unless a source
	/// path in Resources is given.
	/// </summary>
	public static class JSONBaseManager
	{
		public const string folder = "JSONBase/";

		static readonly Dictionary<string, object> databases = new Dictionary<string, object>();

		public static Database<T> getDatabase<T>() where T : Storable
		{
			return getDatabase<T>(typeof(T).Name, null);
		}

		public static Database<T> getDatabase<T>(string name, string source) where T : Storable
		{
			string path = string.IsNullOrEmpty(source) ? folder + name : source;
			string key = typeof(T).FullName + ":" + path;
			lock (databases) {
				object db;
				if (!databases.TryGetValue(key, out db)) {
					db = new Database<T>(name, path);
					databases.Add(key, db);
				}
				return (Database<T>)db;
			}
		}
	}
}
