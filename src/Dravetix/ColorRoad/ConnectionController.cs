using System;
using Lidgren.Network;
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

        /// <summary>
        /// Seconds between two attempts to connect while the server cannot be reached.
        /// </summary>
        public float reconnectInterval = 5f;

        private bool connected;
        private bool wasConnected;
        private float nextAttemptTime;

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

        /// <summary>
        /// The online session's requests go out through NetworkCore's client, as the game's do.
        /// </summary>
        private void Start()
        {
            ClientNetworkService.Instance.ServerService = new ServerNetworkServiceProxy(NetworkCore.Instance.Client);
        }

        /// <summary>
        /// Follows the client: Connected the first time it connects, Disconnected when the
        /// connection is lost, Reconnected each time it connects again. While it is down, a new
        /// attempt is made every reconnectInterval seconds.
        /// </summary>
        private void Update()
        {
            var status = NetworkCore.Instance.Client.ConnectionStatus;

            if (status == NetConnectionStatus.Connected && !connected)
            {
                connected = true;
                Action connectedEvent = wasConnected ? Reconnected : Connected;
                wasConnected = true;
                if (connectedEvent != null)
                {
                    connectedEvent();
                }
            }
            else if (status == NetConnectionStatus.Disconnected)
            {
                if (connected)
                {
                    connected = false;
                    nextAttemptTime = Time.realtimeSinceStartup + reconnectInterval;
                    if (Disconnected != null)
                    {
                        Disconnected();
                    }
                }

                if (Time.realtimeSinceStartup >= nextAttemptTime)
                {
                    nextAttemptTime = Time.realtimeSinceStartup + reconnectInterval;
                    NetworkCore.Instance.Connect();
                }
            }
        }
    }
}
