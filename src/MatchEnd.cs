using UnityEngine;
using AdvancedInspector;
using PridaVia;
using Beldera.Terrain;
using Beldera.JSONBase;

/// <summary>
/// Occurs at the end of matching.
/// </summary>
public class MatchEnd : BelderaEvent<MatchEnd>
{
}
