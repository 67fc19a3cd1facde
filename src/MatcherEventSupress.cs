using UnityEngine;
using AdvancedInspector;
using PridaVia;
using Beldera.Terrain;
using Beldera.JSONBase;

/// <summary>
/// This class has deactivated methods. Use this to prevent events during some matching (like move from static position with death etc.).
/// </summary>
public class MatcherEventSupress : Matcher {
    private void OnEnable() {
    }

    void Start()
    {

    }

    private void Update()
    {
    }

    void OnDrawGizmos()
    {

    }

    public override void match(string values) {
    }
}
