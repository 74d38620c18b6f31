using System;
using UnityEngine;

namespace Dravetix.ColorRoad
{
    /// <summary>
    /// Owns the connection to the game server and tells the SessionController on the same object
    /// when it is connected, lost and connected again.
    /// </summary>
    public class ConnectionController : MonoBehaviour
    {
        private static ConnectionController instance;

        public static ConnectionController Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(ConnectionController)) as ConnectionController;

                    if (!instance)
                    {
                        Debug.Log("Can not find ConnectionController instance");
                    }
                }

                return instance;
            }
        }

        public event Action Connected;
        public event Action Disconnected;
        public event Action Reconnected;

        private SessionController sessionController;

        public SessionController SessionController
        {
            get
            {
                if (sessionController == null)
                {
                    sessionController = GetComponent<SessionController>();
                }

                return sessionController;
            }
        }
    }
}
