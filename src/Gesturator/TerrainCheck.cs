/*
 * Rule that searches for the selected terrain macro at the checked step and up to
 * maxTerrainDistace steps beyond it along context.direction. It passes or fails according to okIf
 * and records how far away the match was.
 */
using System;
using UnityEngine;
using AdvancedInspector;

namespace Gesturator
{
	[Serializable]
	[AdvancedInspector.Background(1, 0, 0, 0)]
	public class TerrainCheck : Rule
	{
		[Restrict("terrains")]
		[Expandable(Expandable = false)]
		[SerializeField]
		public Beldera.Terrain.TerrainMacro terrain;

		public int maxTerrainDistace = 0;
		public bool heightByPlayer = false;

		public TrueFalse okIf = TrueFalse.equal;

		public TerrainCheck()
		{

		}


		public override bool resolve(GesturatorRoot context, CheckPosition checkPosition)
		{
			// Without context.tm the rule fails, whatever okIf says.
			if (context.tm == null) return false;

			// With heightByPlayer, the checked height is the reference; otherwise
			// context.tm.refHeight supplies it for the macro.
			int referenceHeight = heightByPlayer? checkPosition.height : context.tm.refHeight(terrain.parsedTerrain);

			// A negative distance searches the other way: max -2 with direction 1 tests step,
			// step-1 and step-2, while 0 tests only the step itself.
			int dir = maxTerrainDistace >= 0 ? 1 : -1;
			for (int i = 0;i <= dir*maxTerrainDistace;i++)
			{
				if (context.tm.testTerrain(checkPosition.step + dir*i * context.direction, referenceHeight, terrain.parsedTerrain, context.direction, heightByPlayer))
				{
					// Stores the unsigned count of steps to the match; left unchanged when nothing
					// matches.
					offsetToDestinationStep = i;
					return okIf == TrueFalse.equal;
				}
			}
			// With notEqual, the rule passes only when no scanned step matched.
			return okIf == TrueFalse.notEqual;
		}

		/// <summary>
		/// Option list for the Restrict attribute on terrain.
		/// </summary>
		Beldera.Terrain.TerrainMacro[] terrains()
		{
			return PrefabSetup<Beldera.Terrain.TerrainMacroManager>.Instance.macros;
		}

		public override string ToString()
		{
			if (terrain == null)
				return "SELECT TERRAIN!";

			return "terrain " + okIf + " " + terrain.ToString();
		}
	}
}
