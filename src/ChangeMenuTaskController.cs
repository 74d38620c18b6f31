/*
 * Pushes a configured list of menu states, one step for each task, and keeps each step from
 * starting before its cumulative time mark. Awake turns each action's duration into a running
 * total. Each ExecuteAction call starts a coroutine that waits out whatever is left of the
 * previous step's mark, then pushes this step's state, advances stepIndex and marks the task done.
 * Once every step has run, further calls mark the task done at once.
 */
using Dravetix.UI.MenuStates;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeMenuTaskController : MonoBehaviour
{
    [System.Serializable]
    public class Action
    {
        public float duration;
        public string menuStateName;

        internal float time;
    }

    public List<Action> actions;

    public bool enableDebug;

    Action lastAction;

    ChangeMenuTask currentTask;

    int stepIndex = 0;

    bool updateTimer = false;
    Timer timer;

    /// <summary>
    /// For example, durations 1, 2 and 0.5 give times 1, 3 and 3.5.
    /// </summary>
    void Awake()
    {
        float cur = 0;
        foreach (var item in actions)
        {
            cur += item.duration;
            item.time = cur;
        }
    }

    void Update()
    {
        if (updateTimer)
        {
            timer.Update();
        }
    }

    public void ExecuteAction(ChangeMenuTask task)
    {
        updateTimer = true;

        currentTask = task;
        currentTask.done = false;

        if (stepIndex >= actions.Count)
        {
            if (enableDebug)
            {
                Debug.LogFormat("All done");
            }
            currentTask.done = true;
            return;
        }

        StartCoroutine(ExecuteAction());
    }

    IEnumerator ExecuteAction()
    {
        if (lastAction != null && !timer.Exceed(lastAction.time))
        {
            float t = lastAction.time - timer.Elapsed;
            if (enableDebug)
            {
                Debug.LogFormat("Wait for last action for {0}s", t);
            }
            yield return new WaitForSeconds(t);
        }

        if (enableDebug)
        {
            Debug.LogFormat("Execute action step {0}, t={1}", stepIndex, timer.Elapsed);
        }
        var currentAction = actions[stepIndex];
        var screenManager = ScreenManagerEx.Instance;
        screenManager.PushState(currentAction.menuStateName);
        lastAction = currentAction;
        stepIndex++;
        // Done
        currentTask.done = true;
        currentTask = null;
    }
}
