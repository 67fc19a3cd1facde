using System;
using Beldera.Persist;
using Newtonsoft.Json;
using UnityEngine;

namespace Beldera.JSONBase
{
	/// <summary>
	/// A record with one int of per-player state. The values of all records of a type are kept
	/// in PersistData under one key, the type name starting lower case (e.g. "trickInfo"), as an
	/// int[] indexed by record id, so they are saved and synced with the other persisted keys.
	/// </summary>
	[Serializable]
	public abstract class StorableWithUserDataInt<T> : Storable where T : StorableWithUserDataInt<T>
	{
		public static readonly string userDataKey = char.ToLowerInvariant(typeof(T).Name[0]) + typeof(T).Name.Substring(1);

		static PersistData subscribedTo;

		[JsonIgnore]
		public int userData {
			get {
				int[] all = store().Get<int[]>(userDataKey);
				return id >= 0 && id < all.Length ? all[id] : 0;
			}
			set {
				PersistData persist = store();
				int[] all = persist.Get<int[]>(userDataKey);
				int[] changed = new int[Mathf.Max(all.Length, id + 1)];
				Array.Copy(all, changed, all.Length);
				changed[id] = value;
				persist.Set<int[]>(userDataKey, changed);
			}
		}

		/// <summary>
		/// The database of T hears of every change of the key, also of values loaded from the
		/// device or the cloud, through its onUpdated.
		/// </summary>
		static PersistData store()
		{
			PersistData persist = PersistData.Instance;
			if (subscribedTo != persist) {
				subscribedTo = persist;
				persist.Subscribe(userDataChanged, userDataKey);
			}
			return persist;
		}

		static void userDataChanged(Source source)
		{
			JSONBaseManager.getDatabase<T>().onUpdated.Invoke();
		}
	}
}
