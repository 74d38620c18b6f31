using System;
using System.Collections;
using UnityEngine;

namespace Dravetix
{
    /// <summary>
    /// Runs timed tasks as coroutines on a persistent object, on real time so that a paused game
    /// does not hold them back.
    /// </summary>
    public class TimeService : MonoBehaviour
    {
        private static TimeService instance;

        public static TimeService Instance
        {
            get
            {
                if (!instance)
                {
                    var go = new GameObject("TimeService");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<TimeService>();
                }
                return instance;
            }
        }

        public IEnumerator CreateScheduledAction(Action action, TimeSpan delay)
        {
            yield return new WaitForSecondsRealtime((float)delay.TotalSeconds);
            action();
        }

        public void StartTask(IEnumerator task)
        {
            StartCoroutine(task);
        }

        public void StopTask(IEnumerator task)
        {
            StopCoroutine(task);
        }
    }
}
