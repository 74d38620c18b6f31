/*
 * Connects the shared NetworkCore client to ClientService. Init wraps the client in a
 * ServerServiceProxy and installs it as ClientService.ServerService, Update calls
 * NetworkCore.GetMessage, and Shutdown closes the client. Init must run before Update or Shutdown.
 */
using UnityEngine;

namespace Dravetix.ColorRoad
{
    public class RemoteServer : IServer
    {
        private NetworkCore                 networkClient;
        private ServerServiceProxy          serverServiceProxy;

        /**
        @name:初始化网络连接
        @param:无
        @return:无
        */
        public void Init()
        {
            networkClient = NetworkCore.Instance;
            serverServiceProxy = new ServerServiceProxy(networkClient.Client);
            var clientService = ClientService.Instance;
            clientService.ServerService = serverServiceProxy;
        }

        /**
        @name:更新网络连接
        @param:无
        @return:无
        */

        public void Update()
        {
            networkClient.GetMessage();
        }

        public void Shutdown()
        {
            networkClient.Shutdown();
        }
    }
}
