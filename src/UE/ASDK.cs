/*
 * Wraps calls into the current Android activity for payments, ads, purchase checks and quitting,
 * and keeps one persistent game object whose name is passed along with a callback method name.
 * Each request stores a one-shot delegate, and the matching public callback method runs it once
 * and clears it. Price, product name and localization tables are filled at construction; owned
 * purchases are loaded from and saved to PlayerPrefs as a '|' separated list, and a TextMeshPro
 * font can be loaded from an asset bundle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using TMPro;

namespace UE
{
	public class ASDK : MonoBehaviour
	{
		/// <summary>
		/// Looks for an existing object named "ASDK" before creating one, so the shared instance is
		/// the same object whose name is sent to the activity; the result is cached in _instance.
		/// </summary>
		public static ASDK instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = GameObject.Find("ASDK");
					if (!go)
						go = new GameObject("ASDK");
					_instance = go.GetComponent<ASDK>() ?? go.AddComponent<ASDK>();
				}
				return _instance;
			}
		}


		private static ASDK _instance;
		public bool m_isNoAd = false;
		/// <summary>
		/// Shared by all three checkPay overloads: the first one to run clears it, so only one
		/// PayCheck request is sent; nothing in this class sets it back to true.
		/// </summary>
		public bool m_isNeedCheckPay = true;
		Dictionary<string, string> PriceDict;
		Dictionary<string, string> NameDict;
		Action _paySuccessDelegate;
		Action _payFailDelegate;
		Action _adSuccessDelegate;
		Action _adFailDelegate;
		Action<string> _checkPaySuccessDelegate;

		Dictionary<string, string> LocalDict;
		Action<string> _adCallbackDelegate;
		Action<string> _payCallbackDelegate;
		TextMeshPro m_textMeshPro;

		/// <summary>
		/// The dictionaries must exist before initDict, which also fills LocalDict through
		/// localInit, and before initPayRecord; isNoAd already calls into the Android activity
		/// here.
		/// </summary>
		private ASDK()
		{
			PriceDict = new Dictionary<string, string>();
			NameDict = new Dictionary<string, string>();
			LocalDict = new Dictionary<string, string>();
			PayRecord = new Dictionary<string, bool>();
			m_isNeedCheckPay = true;
			initDict();
			isNoAd();
			initPayRecord();
		}

		public TMP_FontAsset font
		{
			get
			{
				if (m_textMeshPro)
				{
					return m_textMeshPro.font;
				}
				return null;
			}
		}

		private void isNoAd()
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			m_isNoAd = jo.Call<bool>("isNoAd", new object[] { "isNoAd" });
		}

		public void checkPay()
		{
			if (m_isNeedCheckPay)
			{
				m_isNeedCheckPay = false;
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call("PayCheck", new object[] { gameObject.name, "payCallback", "checkPay" });
			}
		}

		public bool check_isNoAd()
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			return jo.Call<bool>("isNoAd", new object[] { "isNoAd" });
		}

		public void checkPay(string gameObject, string methodName, string nation)
		{
			if (m_isNeedCheckPay)
			{
				m_isNeedCheckPay = false;
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call("PayCheck", new object[] { gameObject, methodName, nation });
			}
		}

		public string getPrice(string sku)
		{
			return "买1A买";
		}

		/// <summary>
		/// Only a SKU present in both PriceDict and NameDict is sent, together with its price and
		/// name; any other SKU, or null, sends nothing.
		/// </summary>
		public void Pay(string gameObject, string methodName, string sku)
		{
			if (sku != null && PriceDict.ContainsKey(sku) && NameDict.ContainsKey(sku))
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call("Pay", new object[] { gameObject, methodName, sku, PriceDict[sku], NameDict[sku] });
			}
		}

		void initDict()
		{
			PriceDict.Add("ticket2", "500");
			PriceDict.Add("ticket6", "1000");
			PriceDict.Add("ticket15", "2000");
			PriceDict.Add("ticket35", "3500");
			PriceDict.Add("starterpack", "3500");

			NameDict.Add("ticket2", "20门票");
			NameDict.Add("ticket6", "50门票");
			NameDict.Add("ticket15", "120门票");
			NameDict.Add("ticket35", "250门票");
			NameDict.Add("starterpack", "新角色礼包");
			localInit();
		}

		public void preCheckPay(string msg)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("preCheckPay", new object[] { msg });
		}

		public bool hasPayToNoAd()
		{
			return false;
		}

		public void rewardVideo(string gameObject, string methodName, string msg)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("showAd", new object[] { gameObject, methodName, msg });
		}

		public void showInsert(string msg)
		{
			Debug.Log("dev-showInsert-------" + msg);
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("showInsert", new object[] { msg });
		}

		public bool removeGameContent(string msg)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			return jo.Call<bool>("removeGameContent", new object[] { msg });
		}

		public void exitGame(string msg)
		{
			Debug.Log("dev-exitGame-------" + msg);
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call<string>("onQuit", new object[] { 0});
		}


		/// <summary>
		/// Keeps this object, and with it the name the callbacks are addressed to, alive across
		/// scene loads.
		/// </summary>
		void Start()
		{
			DontDestroyOnLoad(this.gameObject);
		}

		/// <summary>
		/// 发起购买请求
		/// </summary>
		/// <param name="sku"></param>
		/// <param name="paySuccess"></param>
		/// <param name="payFail"></param>
		public void Pay(string sku, Action paySuccess = null, Action payFail = null)
		{
			_paySuccessDelegate = paySuccess;
			_payFailDelegate = payFail;

			if (sku != null && PriceDict.ContainsKey(sku) && NameDict.ContainsKey(sku))
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call("Pay", new object[] { this.gameObject.name, "payCallback", sku, PriceDict[sku], NameDict[sku] });
			}
		}

		/// <summary>
		/// Runs the delegate stored by Pay(sku, Action&lt;string&gt;) once and clears it, so a
		/// later result without a new Pay call is dropped.
		/// </summary>
		public void payCallback(string result)
		{
			if (_payCallbackDelegate != null)
			{
				_payCallbackDelegate(result);
				_payCallbackDelegate = null;
			}
		}

		/// <summary>
		/// 每次启动游戏进行货物查询，主要为非消耗品的商品补单功能使用
		/// </summary>
		public void checkPay(Action<string> checkPaySuccess = null)
		{
			if (m_isNeedCheckPay)
			{
				_checkPaySuccessDelegate = checkPaySuccess;
				m_isNeedCheckPay = false;
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call("PayCheck", new object[] { this.gameObject.name, "checkPayCallback", "checkPay" });
			}
		}

		/// <summary>
		/// A null result is ignored and leaves the delegate in place, so a later non-null result
		/// still reaches it.
		/// </summary>
		public void checkPayCallback(string result)
		{
			if (result != null && _checkPaySuccessDelegate != null)
			{
				_checkPaySuccessDelegate(result);
				_checkPaySuccessDelegate = null;
			}
		}

		public void initFont()
		{
			if (!m_textMeshPro)
			{
				loadFromLocal();
			}
		}

		private void loadFromLocal()
		{
			// If the bundle cannot be opened at this path, loading falls back to the streaming
			// assets copy fetched asynchronously, so m_textMeshPro may still be unset when
			// initFont returns.
			AssetBundle ab = AssetBundle.LoadFromFile(Application.dataPath + "!assets/zhfont");
			if (ab == null)
			{
				loadFromWWW();
				return;
			}
			handleBundle(ab);
		}

		private void loadFromWWW()
		{
			string url = Application.streamingAssetsPath + "/zhfont";
			StartCoroutine(LoadWWW(url, assetBundle =>
			{
				handleBundle(assetBundle);
			}));
		}
		/// <summary>
		/// On a download error the coroutine stops without calling fileCallback, so the font stays
		/// unloaded and a later initFont call tries again.
		/// </summary>
		IEnumerator LoadWWW(string path, Action<AssetBundle> fileCallback)
		{
			WWW www = new WWW(path);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				yield break;
			}
			if (www.assetBundle != null)
			{
				fileCallback(www.assetBundle);
			}
		}
		/// <summary>
		/// The copy is parented under this persistent object so it survives scene loads and is kept
		/// only for its TextMeshPro font; Unload(false) frees the bundle but keeps the loaded
		/// assets, and the copy is deactivated so it never renders.
		/// </summary>
		private void handleBundle(AssetBundle assetBundle)
		{
			GameObject go = assetBundle.LoadAsset<GameObject>("Assets/AssetBundle/Te111.prefab");
			if (go == null)
			{
				return;
			}
			go = GameObject.Instantiate(go);
			go.transform.parent = this.gameObject.transform;
			TextMeshPro textMeshPro = go.GetComponent<TextMeshPro>();
			if (textMeshPro != null)
			{
				m_textMeshPro = textMeshPro;
			}
			assetBundle.Unload(false);
			go.SetActive(false);
		}

		void localInit()
		{
			LocalDict.Add("Endless", "无尽模式");
		}

		/// <summary>
		/// Returns null for any key not in LocalDict, so callers need their own fallback text.
		/// </summary>
		public string localization(string key)
		{
			if (LocalDict != null && LocalDict.ContainsKey(key))
			{
				return LocalDict[key];
			}
			return null;
		}

		/// <summary>
		/// With a null callback no ad request is sent at all; otherwise adCallback later passes on
		/// the result and clears the delegate.
		/// </summary>
		public void showRewardVideo(string msg, Action<string> adCallback)
		{
			Debug.Log("dev-showRewardVideo-------" + msg);
			_adCallbackDelegate = adCallback;
			if (_adCallbackDelegate != null)
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call("showAd", new object[] { this.gameObject.name, "adCallback", msg });
			}
		}

		public void adCallback(string result)
		{
			if (_adCallbackDelegate != null)
			{
				_adCallbackDelegate(result);
				_adCallbackDelegate = null;
			}
		}

		/// <summary>
		/// Maps a SKU to its display price; an unknown key is returned unchanged, e.g. "ticket6"
		/// gives "10元" but "gold" gives "gold".
		/// </summary>
		public string GetRealPrice(string key)
		{
			if ("ticket2".Equals(key))
			{
				return "5元";
			}
			if ("ticket6".Equals(key))
			{
				return "10元";
			}
			if ("ticket15".Equals(key))
			{
				return "20元";
			}
			if ("ticket35".Equals(key))
			{
				return "35元";
			}

			if ("starterpack".Equals(key))
			{
				return "35元";
			}

			return key;
		}

		/// <summary>
		/// Unlike the other Pay overloads, this one skips the table lookup and sends the SKU itself
		/// in the price and name positions.
		/// </summary>
		public void Pay(string sku, Action<string> payCallback = null)
		{
			_payCallbackDelegate = payCallback;
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("Pay", new object[] { this.gameObject.name, "payCallback", sku, sku, sku });
		}

		/// <summary>
		/// Owned SKUs; every stored value is true, so a key's presence means purchased.
		/// </summary>
		Dictionary<string, bool> PayRecord;

		public bool check_isPurchased(string sku)
		{
			return PayRecord.ContainsKey(sku) && PayRecord[sku];
		}

		/// <summary>
		/// Splits the saved string on '|', skipping empty pieces and duplicates; e.g.
		/// "ticket2|starterpack|" yields ticket2 and starterpack, the trailing empty piece being
		/// dropped.
		/// </summary>
		private void initPayRecord()
		{
			string tmp = PlayerPrefs.GetString("payRecord");
			if (tmp != null)
			{
				string[] skus = tmp.Split('|');
				if (skus.Length > 0)
				{
					for (int i = 0; i < skus.Length; i++)
					{
						string sku = skus[i];
						if (!string.IsNullOrEmpty(sku))
						{
							if (!PayRecord.ContainsKey(sku))
							{
								PayRecord.Add(sku, true);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A SKU already recorded is left as is and nothing is saved; otherwise the whole list is
		/// rewritten with every key followed by '|', the format initPayRecord reads back.
		/// </summary>
		public void addPayRecord(string sku)
		{
			if (!PayRecord.ContainsKey(sku))
			{
				PayRecord.Add(sku, true);
				string strs = string.Empty;
				foreach (string key in PayRecord.Keys)
				{
					if (!string.IsNullOrEmpty(key))
						strs = strs + key + "|";
				}
				PlayerPrefs.SetString("payRecord", strs);
			}
		}
	}
}
