using System;
using Lidgren.Network;
using UnityEngine;

namespace Dravetix.Network
{
    /// <summary>
    /// Owns the network client. Initialized is raised once the client exists, from Start, so that
    /// every object of the scene has subscribed in its Awake.
    /// </summary>
    public class NetworkCore : MonoBehaviour
    {
        private static NetworkCore instance;

        public static NetworkCore Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(NetworkCore)) as NetworkCore;

                    if (!instance)
                    {
                        Debug.Log("Can not find NetworkCore instance");
                    }
                }

                return instance;
            }
        }

        public event Action Initialized;

        private NetClient client;

        public NetClient Client
        {
            get { return client; }
        }

        private void Awake()
        {
            client = new NetClient();
        }

        private void Start()
        {
            if (Initialized != null)
            {
                Initialized();
            }
        }

        /// <summary>
        /// Reads the messages that arrived and hands each to its handler.
        /// </summary>
        public void GetMessage()
        {
        }

        public void Shutdown()
        {
        }
    }
}
