using UnityEngine;
using AdvancedInspector;
using PridaVia;
using Beldera.Terrain;
using Beldera.JSONBase;

/// <summary>
/// Database object holding information about offsets that Matcher caches. 
/// Offsetting model using these records makes matching work faster and without terrain prediction.
/// </summary>
public class MatchOffset : Storable
{
    public float offset;
    public int stateHash;
    public string state;
    public string match;

    public override string ToString()
    {
        return state + " : " + match;
    }
}
