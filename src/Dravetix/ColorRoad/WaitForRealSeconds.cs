/*
 * Coroutine wait that keeps yielding until a real-time deadline passes, ignoring Time.timeScale;
 * created at 10.0 with 2 seconds, MoveNext returns false from 12.0 on, and Reset does not rewind
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.ColorRoad
{
    public class WaitForRealSeconds : IEnumerator
    {
        float end;

        public WaitForRealSeconds(float seconds)
        {
            this.end = Time.realtimeSinceStartup + seconds;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return Time.realtimeSinceStartup < end;
        }

        public void Reset()
        {
           
        }
    }
}
