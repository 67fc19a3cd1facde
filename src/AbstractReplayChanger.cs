/*
 * Plays back a time-ordered array of changes held in changes: each frame the timer advances, at
 * most one change whose Time has passed goes to the abstract SetState, and the component disables
 * itself once counter reaches the end.
 */
using UnityEngine;
using UnityEngine.Events;
using Beldera.Editor;
using Beldera;
using Beldera.Gameserver.Replay;

public abstract class AbstractReplayChanger<T>  : MonoBehaviour where T : IChanges
{
    protected T[] changes;
    public int counter;
    protected float timer;

    public abstract void StartReplay(T[] data);

    protected abstract void SetState(T data);

    public void Update()
    {
        if (changes == null || changes.Length == 0 || counter == changes.Length)
        {
            this.enabled = false;
            return;
        }

        timer += Time.deltaTime;

        // Only one change is applied per frame, so entries that share a time land on consecutive
        // frames.
        if (changes[counter].Time <= timer)
        {
            SetState(changes[counter]);
            counter++;
        }
    }
}
