/*
 * Overwrites chosen components of one transform value on the animated object once per state entry,
 * after the state's normalized time passes a threshold, then logs the old and new values and
 * pauses the editor.
 */
using UnityEngine;
using System.Linq;

public class TransformValueReset : StateMachineBehaviour
{

    public Atribute atribute;
    public Vector3 value;
    public bool x, y, z;
    public float atNormalisedTime;

    private bool invoked;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Re-arms the reset so it fires once each time the state is entered.
        invoked = false;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // normalizedTime also counts completed loops, so a threshold above 1 waits past the first
        // pass; the comparison is strict.
        if (!invoked && stateInfo.normalizedTime > atNormalisedTime)
        {
            invoke(animator.transform);
        }
    }

    void invoke(Transform tr)
    {
        // Reads the selected value; Position is the fallback for any enum value not matched
        // earlier.
        Vector3 tmp = atribute == Atribute.EulerAngles ? tr.eulerAngles :
                      atribute == Atribute.LocalEulerAngles ? tr.localEulerAngles :
                      atribute == Atribute.LocalPosition ? tr.localPosition :
                      tr.position;
        Vector3 oldValue = tmp;

        // Only flagged axes take the configured value; e.g. value (0,2,0) with only y set turns
        // (3,1,4) into (3,2,4).
        tmp = new Vector3(x ? value.x : tmp.x,
                          y ? value.y : tmp.y,
                          z ? value.z : tmp.z);

        if (atribute == Atribute.EulerAngles)
        {
            tr.eulerAngles = tmp;
        }
        else
        if (atribute == Atribute.LocalEulerAngles)
        {
            tr.localEulerAngles = tmp;
        }
        else
        if (atribute == Atribute.LocalPosition)
        {
            tr.localPosition = tmp;
        }
        else tr.position = tmp;

        PridaVia.CLogger.LogFormat("Reseting {0} from {1} to {2}", atribute.ToString(), oldValue, tmp);
        // Debug.Break pauses play mode in the editor right after the reset.
        Debug.Break();
        invoked = true;
    }


    public enum Atribute
    {
        LocalPosition,
        Position,
        EulerAngles,
        LocalEulerAngles
    }

}
