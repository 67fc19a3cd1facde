using UnityEngine;

/// <summary>
/// A trail that follows a tapped piece while it falls.
/// </summary>
public class PartTrail : Singleton<PartTrail, DestroyOnLoad>
{
    /// <summary>
    /// The trail's visible part, shown while it follows a piece.
    /// </summary>
    public GameObject trail;

    private PartHandler target;

    public void EnableOnPart(PartHandler part)
    {
        target = part;
        follow();
        if (trail != null)
        {
            trail.SetActive(true);
        }
    }

    private void LateUpdate()
    {
        if (target == null)
        {
            return;
        }

        // The trail ends once the piece rests or is gone.
        if (target.stay || !target.gameObject.activeInHierarchy)
        {
            target = null;
            if (trail != null)
            {
                trail.SetActive(false);
            }
            return;
        }

        follow();
    }

    private void follow()
    {
        transform.position = target.transform.position;
        transform.rotation = target.transform.rotation;
    }
}
