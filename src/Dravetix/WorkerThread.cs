using System;
using System.Threading;
using UnityEngine;

namespace Dravetix
{
    /// <summary>
    /// A background thread that runs its action once each time DoWork is called, so the work stays
    /// off the main thread. Calls made while the action runs fold into one more run.
    /// </summary>
    public class WorkerThread
    {
        private readonly Action action;
        private readonly AutoResetEvent signal = new AutoResetEvent(false);
        private volatile bool running;

        public WorkerThread(Action action)
        {
            this.action = action;
        }

        public void Start()
        {
            running = true;
            new Thread(Run) { IsBackground = true, Name = "WorkerThread" }.Start();
        }

        /// <summary>
        /// Ends the thread once it is idle; a run in progress finishes first.
        /// </summary>
        public void Stop()
        {
            running = false;
            signal.Set();
        }

        public void DoWork()
        {
            signal.Set();
        }

        private void Run()
        {
            while (true)
            {
                signal.WaitOne();
                if (!running)
                {
                    return;
                }

                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
