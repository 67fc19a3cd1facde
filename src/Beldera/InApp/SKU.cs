using Beldera.Persist;
using UnityEngine;

namespace Beldera.InApp
{
	/// <summary>
	/// One in-app product of the catalog, with whether its purchase has already been announced to the
	/// player. That flag is kept in the persistent data, so an announcement is made once.
	/// </summary>
	public class SKU
	{
		public string id;

		public SKU(string id)
		{
			this.id = id;
		}

		public bool isRead
		{
			get
			{
				return Singleton<PersistData, DontDestroyOnLoad>.Instance.Get<int>(IAPStoreManager.ToStoredKey(id) + "_read") == 1;
			}
			set
			{
				Singleton<PersistData, DontDestroyOnLoad>.Instance.Set(IAPStoreManager.ToStoredKey(id) + "_read", value ? 1 : 0);
			}
		}
	}
}
