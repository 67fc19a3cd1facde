/*
 * Creates one warning object per circle step, each turned to that step's angle, and plays the
 * warning for the column the runner is on whenever a new piece appears there.
 */
using UnityEngine;

public class WarningControl : MonoBehaviour
{
    public static PartWarning[] warnings;

    public GameObject warningPrefab;

    private void OnEnable()
    {
        // The static array is rebuilt on each enable; until then setWarning does nothing.
        warnings = new PartWarning[Level.Instance.circleSteps];

        var terrainGenerator = FindObjectOfType<TerrainGenerator>();
        for (var i = 0; i < Level.Instance.circleSteps; i++)
        {
            var rot = new Quaternion();
            rot.eulerAngles = new Vector3(0, Level.Instance.angleStep * i, 0);
            var warn = Instantiate(warningPrefab, Vector3.zero, rot);
            warn.transform.parent = transform;
            // Each warning sits 100 units up at the centre axis and differs from the others only
            // by its rotation.
            warn.transform.position = new Vector3(0, 100, 0);
            warnings[i] = warn.GetComponent<PartWarning>();
            warnings[i].terrainGenerator = terrainGenerator;
            warnings[i].id = i;
        }
    }

    public static void setWarning(int position)
    {
        if (warnings != null)
        warnings[position].play();
    }

    private PartHandler warned;

    /// <summary>
    /// Each piece falling onto the runner's column is announced once.
    /// </summary>
    private void Update()
    {
        // The piece is compared by reference with the last one warned about, so a new piece
        // arriving in the same column triggers again, but the same piece does not.
        int step = Level.Instance.Mc.stepCorrected;
        PartHandler next = Level.Instance.terrain.activeColumns.get(step);
        if (next != null && next != warned)
        {
            warned = next;
            setWarning(step);
        }
    }
}
