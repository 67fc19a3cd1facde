using System;
using AdvancedInspector;
using UnityEngine;


namespace Beldera.Terrain {
	public class TerrainMacroManager : PrefabSetup<TerrainMacroManager> {

		// array of macros to be edited by the AI
		[Collection (AlwaysExpanded = true)]
		public TerrainMacro[] macros;

		public TerrainMacroManager () {
			// Registers the instance in the constructor, so the latest constructed object becomes
			// the shared instance.
			_instance = this;
		}

	}

	/// <summary>
	/// Declarative approach to validate shape of chunk.
	/// </summary>
	[Serializable]
	public class TerrainMacro {

		/// <summary>
		/// Unique macro name
		/// </summary>
		public string name;

		/// <summary>
		/// Unparsed terrain validator, usually configured through JSON
		/// </summary>
		public string terrain;

		/// <summary>
		/// Kept out of serialization so the parse is rebuilt from the terrain string after loading.
		/// </summary>
		[NonSerialized]
		private TerrainCondition[] _parsedTerrain;

		public TerrainMacro (string name, string terrain) {
			this.name = name;
			this.terrain = terrain;
		}

		public TerrainMacro () {
		}

		public override string ToString () {
			return this.name + " (" + this.terrain + ")";
		}

		/// <summary>
		/// Used for neat representation in Inspector
		/// </summary>
		[Inspect]
		public string parsedResult {
			get {
				// Reparses on every read so edits made in the inspector show up at once.
				this.generate ();
				string result = string.Empty;
				if (parsedTerrain == null) {
					return result;
				}
				for (int i = 0; i < parsedTerrain.Length; i++) {
					result += parsedTerrain[i].mode + " " + parsedTerrain[i].treshold + ", ";
				}
				return result;
			}
		}

		[HideInInspector]
		public TerrainCondition[] parsedTerrain {
			get {
				// The cache is filled only once; call generate after changing terrain, since the
				// cached result is otherwise kept.
				if (_parsedTerrain == null) {
					_parsedTerrain = TerrainMatcher.parseTerrain (this.terrain);
				}
				return _parsedTerrain;
			}
		}

		/// <summary>
		/// Force re-generation of parsed terrain. Usefull before we fire State Machine
		/// with that macro.
		/// </summary>
		public void generate () {
			_parsedTerrain = TerrainMatcher.parseTerrain (this.terrain);
		}

	}

	public class TerrainMatcher {

		private PredictionCircleTerrainScanner ts;
		private CollisionResolver col;
		private MotionControl mc;

		public TerrainMatcher (PredictionCircleTerrainScanner ts, CollisionResolver col, MotionControl mc) {
			this.ts = ts;
			this.col = col;
			this.mc = mc;
		}

		/// <summary>
		/// Return reference height (with CCW motion it should be first segment)
		/// </summary>
		/// <returns>The height.</returns>
		/// <param name="condition">Condition.</param>
		public int refHeight (TerrainCondition[] condition) {
			if (condition == null) {
				return 0;
			}
			// The index of the first Equals condition is returned, not its threshold; 0 is the
			// fallback when there is none.
			for (int i = 0; i < condition.Length; i++) {
				if (condition[i].mode == ConditionMode.Equals) {
					return i;
				}
			}
			return 0;
		}

		/// <summary>
		/// Semantic-ally identifies comparsion between terrain shape and expected shape.
		/// </summary>
		/// <returns>The terrain.</returns>
		/// <param name="terrain">Terrain.</param>
		public static TerrainCondition[] parseTerrain (string terrain) {
			// Null or one-character input yields null instead of an empty array, so callers must
			// check for null.
			if (terrain == null || terrain.Length < 2) {
				return null;
			}
			// Each condition takes two characters, so an odd trailing character is dropped;
			// "=0>1<2" gives three conditions.
			TerrainCondition[] result = new TerrainCondition[terrain.Length / 2];
			for (int i = 0; i < result.Length * 2; i++) {

				// even item should be the mode, odd integral expected shape
				if (i % 2 == 0) {
					switch (terrain[i]) {
						case '=':
							result[i / 2].mode = ConditionMode.Equals;
							break;
						case '>':
							result[i / 2].mode = ConditionMode.Greater;
							break;
						case '<':
							result[i / 2].mode = ConditionMode.Less;
							break;
						default: // ignore unrecognized modes
							result[i / 2].mode = ConditionMode.Ignore;
							break;
					}
				} else { // assume odd item to be the segment number
						 // yummy subtraction of the ASCII char holding a number to get that number
					result[i / 2].treshold = terrain[i] - 48;
				}
			}
			return result;
		}

		public bool testTerrain (int start, int heightReference, TerrainCondition[] condition, int direction, bool absoluteReference = false, bool terrainWhenStateStart = false) {

			int[] terrain = terrainWhenStateStart ? ts.predictedTerrainOnStateStart : ts.predictedTerrain;
			// The reference is the height at the anchor segment minus its expected offset, so
			// later heights are measured from it. The anchor is stepped with the given direction,
			// as the loop below steps.
			int reference = absoluteReference ? heightReference : terrain[CollisionResolver.normalizeStep (start + (direction * heightReference))] - condition[heightReference].treshold;

			for (int i = 0; i < condition.Length; i++) {
				// Indexes wrap through normalizeStep, so the pattern may run past either end of
				// the predicted terrain.
				int height = terrain[CollisionResolver.normalizeStep (start + (direction * i))] - reference;
				// Ignore matches any height because none of the branches below handle it.
				if (condition[i].mode == ConditionMode.Equals) {
					if (height != condition[i].treshold) {
						return false;
					}
				}

				if (condition[i].mode == ConditionMode.Greater) {
					if (height <= condition[i].treshold) {
						return false;
					}
				}

				if (condition[i].mode == ConditionMode.Less) {
					if (height >= condition[i].treshold) {
						return false;
					}
				}

				if (condition[i].mode == ConditionMode.NotEqual) {
					if (height == condition[i].treshold) {
						return false;
					}
				}

			}

			return true;
		}

	}

	/// <summary>
	/// Represents condition against terrain piece of the chunk
	/// </summary>
	[Serializable]
	public struct TerrainCondition {
		public ConditionMode mode;
		public int treshold;

		public override string ToString () {
			return mode.ToString () + " " + this.treshold;
		}

	}

}
