/*
 * A task that hands itself to its owner controller on start; the controller sets done once the
 * next menu state is pushed.
 */
using UnityEngine;

public class ChangeMenuTask : MonoBehaviour, ITask
{
    public ChangeMenuTaskController owner;

    // Progress
    float progress;
    public float Progress
    {
        get { return progress; }
    }

    // Is task done
    internal bool done;
    public bool IsDone
    {
        get { return done; }
    }

    public void StartTask()
    {
        owner.ExecuteAction(this);
    }
}
