/*
 * Serializable holder of three connection-check settings: an interval defaulting to 10, a test URL
 * and expected response text.
 */
using UnityEngine;

namespace Beldera.Gameserver {

[System.Serializable]
public class ConnectionCheck {
    public float timeBetweenConnectionCheck = 10.0f;
    public string defaultTestUrl = string.Empty;
    public string responseShoudContain = string.Empty;
}
}
