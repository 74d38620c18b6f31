using System;
using Dravetix.ColorRoad;
using Lidgren.Network;
using UnityEngine;

namespace Dravetix.Network
{
    /// <summary>
    /// Owns the network client. Start connects it to the server's address and raises Initialized,
    /// so that every object of the scene has subscribed in its Awake. Replies of both ClientService
    /// and ClientNetworkService come through this one client and are dispatched by message type.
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

        [SerializeField]
        private string serverAddress;

        [SerializeField]
        private int serverPort;

        private NetClient client;

        private NetworkMessageHandlers handlers;

        public NetClient Client
        {
            get { return client; }
        }

        private void Awake()
        {
            client = new NetClient();
            handlers = new NetworkMessageHandlers();
            handlers.AddHandlers(ClientService.Instance.handlers);
            handlers.AddHandlers(ClientNetworkService.Instance.handlers);
        }

        private void Start()
        {
            Connect();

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
            NetIncomingMessage im;
            while ((im = client.ReadMessage()) != null)
            {
                ushort msgType = im.ReadUInt16();
                NetworkMessageDelegate handler = handlers.GetHandler(msgType);
                if (handler != null)
                {
                    handler(im);
                }
                else
                {
                    Debug.LogWarningFormat("No handler for message type {0}", msgType);
                }
            }
        }

        /// <summary>
        /// Connects the client to the server's address; ConnectionController watches how it goes.
        /// </summary>
        public void Connect()
        {
            client.Connect(serverAddress, serverPort);
        }

        public void Shutdown()
        {
            client.Shutdown("bye");
        }
    }
}
