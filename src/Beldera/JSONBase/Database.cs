using System.Collections.Generic;
using System.Linq;
using Beldera.JSONBase.Serialization;
using Beldera.Persist;
using UnityEngine;
using UnityEngine.Events;

namespace Beldera.JSONBase
{
	/// <summary>
	/// The records of one type, read once from a JSON array in Resources and kept for the run,
	/// keyed by id in the order of the file.
	/// </summary>
	public class Database<T> : IDatabase where T : Storable
	{
		public Dictionary<int, T> data = new Dictionary<int, T>();

		/// <summary>
		/// Raised on save and whenever the per-player values of the records change.
		/// </summary>
		public UnityEvent onUpdated = new UnityEvent();

		readonly string _name;

		static readonly bool carriesUserData = hasUserData();

		public string name {
			get { return _name; }
		}

		public Database(string name, string path)
		{
			_name = name;
			TextAsset file = Resources.Load<TextAsset>(path);
			if (file == null) {
				Debug.LogWarning("Database " + name + " has no data in Resources/" + path);
				return;
			}
			foreach (T record in DatabaseJson.Read<T>(file.text)) {
				data.Add(record.id, record);
			}
		}

		static bool hasUserData()
		{
			for (System.Type t = typeof(T); t != null; t = t.BaseType) {
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(StorableWithUserDataInt<>)) {
					return true;
				}
			}
			return false;
		}

		public int getCount()
		{
			return data.Count;
		}

		public T[] ToArray()
		{
			return data.Values.ToArray();
		}

		/// <summary>
		/// Gives the record the next free id and keeps it.
		/// </summary>
		public void add(T record)
		{
			record.id = data.Count == 0 ? 1 : data.Keys.Max() + 1;
			data.Add(record.id, record);
		}

		/// <summary>
		/// The records stay in memory for the run; per-player values are written by PersistData.
		/// </summary>
		public void save()
		{
			if (carriesUserData) {
				PersistData.Instance.Save();
			}
			onUpdated.Invoke();
		}
	}
}
