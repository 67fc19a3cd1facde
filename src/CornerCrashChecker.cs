using System;
using Beldera.JSONBase;

/// <summary>
/// Holds the corner-crash records of the JSON database.
/// </summary>
public static class CornerCrashChecker
{
    [Serializable]
    public class CornerCrashState : Storable
    {
    }
}
