/*
 * Describes one trick as a record in the JSON-backed TrickInfo database, with editor-facing
 * fields, lazily cached derived values and static lookups. Records come from
 * JSONBaseManager.getDatabase<TrickInfo>(), whose data dictionary is keyed by id, and GetById,
 * GetByName and GetByNameAll all read that same dictionary. A trick can point at another trick
 * through similarTo. The helpers states() and tricks() supply the choices for the two restricted
 * inspector pickers.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using Beldera.Terrain;
using UnityEngine;

namespace Beldera.JSONBase
{
	[Serializable]
	public class TrickInfo : StorableWithUserDataInt<TrickInfo>, IEquatable<TrickInfo>, IComparable<TrickInfo>
	{
		[AdvancedInspector.Inspect(-3)]
		public string name;
		[RestrictAttribute("states", RestrictDisplay.Toolbox)]
		[AdvancedInspector.Inspect(-2)]
		public string stateName;
		public bool defaultAllowed;
		public int price;
		public bool multiCountable;
		public bool tutorial;
		[Inspect("tutorialCheck")]
		public string tutorialTerrainPattern;
		[Inspect("tutorialCheck")]
		public bool tutorialIfRunning;
		public bool setPreviewTerain;
		[Inspect("terrainPatternCheck")]
		public string previewTerrain;
		public int terrainIconIndex;
		[NonSerialized]
		private TerrainCondition[] _terrain;
		[NonSerialized]
		private TrickInfo similarToConnection;
		[Inspect("tutorialCheck")]
		public string tutorialString;
		public int gesture;

		[RestrictAttribute("tricks", RestrictDisplay.Toolbox)]
		[AdvancedInspector.Inspect(-1)]
		public int similarTo = -1;

		[Inspect(0)]
		[DescriptorAttribute(Name = "  ")]
		public string similarToName {
			get {
				return similarTo >= 0 ? JSONBaseManager.getDatabase<TrickInfo> ().data [similarTo].name : string.Empty;
			}
		}
		public int score = 300;
		public int jumpScoreMultiplier = 1;
		/// <summary>
		/// -1 means not yet computed; stateHash fills it from stateName on first read and reuses it
		/// afterwards.
		/// </summary>
		private int _stateHash = -1;
		[NonSerialized]
		static List<NameIdSelector> allTricksList;
		public TrickInfo()
		{
			
		}
		[Inspect(-10)]
		void setPurchased()
		{
			// Stores 1 in the record's integer userData slot.
			userData = 1;
		}

		public TerrainCondition[] terrain {
			get {
				// Parsed on first read and kept, so later changes to tutorialTerrainPattern are
				// not re-parsed on the same instance.
				if (_terrain == null) {
					_terrain = TerrainMatcher.parseTerrain (tutorialTerrainPattern);
				}
				return _terrain;
			}
		}

		public int stateHash {
			get {
				if (_stateHash == -1) {
					_stateHash = Animator.StringToHash (stateName);
				}
				return _stateHash;
			}
		}

		public bool tutorialCheck()
		{
			return tutorial;
		}

		public bool terrainPatternCheck()
		{
			return setPreviewTerain;
		}

		public override string ToString ()
		{
			return name + " (" + stateName + ")";
		}

		System.Collections.IList states()
		{
			return AnimatorStateSniffer.Instance.stateNames;
		}

		System.Collections.IList tricks()
		{
			// The list holds a "nothing" entry with id -1 plus one entry per trick, so 12 tricks
			// give 13 entries; it is rebuilt only when that count no longer matches the database.
			if (allTricksList == null || (allTricksList.Count-1) != JSONBaseManager.getDatabase<TrickInfo> ().getCount ()) {
				allTricksList = new List<NameIdSelector> ();
				allTricksList.Add (new NameIdSelector (-1, "nothing"));
				foreach (var a in JSONBaseManager.getDatabase<TrickInfo> ().data.Values) {
					allTricksList.Add (new NameIdSelector (a.id, a.name));
				}
			}
			return allTricksList;
		}
		/// <summary>
		/// Equality and ordering use only id, so two records with the same id compare equal
		/// whatever their other fields; CompareTo sorts ascending by id.
		/// </summary>
		public bool Equals(TrickInfo other)
		{
			return other.id == this.id;
		}

		public int CompareTo(TrickInfo other)
		{
			if (other.id != id) {
				return other.id > this.id ? -1 : 1;
			}
			return 0;
		}

		static public TrickInfo GetByName(string name)
		{
			var db = JSONBaseManager.getDatabase<TrickInfo> ();
			var tricks = db.data;
			foreach (KeyValuePair<int, TrickInfo> entry in tricks) {
				// Variants with similarTo set are skipped, and when several base tricks share the
				// name, the first one met in dictionary enumeration is returned.
				if (entry.Value.name.Equals (name) && entry.Value.similarTo == -1) {
					return entry.Value;
				}
			}
			return null;
		}

		static public List<TrickInfo> GetByNameAll(string name)
		{
			var db = JSONBaseManager.getDatabase<TrickInfo> ();
			var tricks = db.data;
			var result = new List<TrickInfo> ();
			foreach (KeyValuePair<int, TrickInfo> entry in tricks) {
				// Unlike GetByName, variants that point at another trick are included.
				if (entry.Value.name.Equals (name)) {
					result.Add (entry.Value);
				}
			}
			return result;
		}

		static public TrickInfo GetById(int id)
		{
			var db = JSONBaseManager.getDatabase<TrickInfo> ();
			var tricks = db.data;
			// An unknown id yields null instead of an exception.
			if (tricks.ContainsKey (id)) {
				return tricks [id];
			}
			return null;
		}
	}
}
