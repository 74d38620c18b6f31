namespace Dravetix.ColorRoad
{
    /// <summary>
    /// Offline server: LocalServerService answers ClientService's requests. Requests are queued by
    /// a ServerServiceWrapper and answered when the server is pumped, once a frame. The online
    /// session's replies are pumped from NetworkCore here too, as RemoteServer pumps them.
    /// </summary>
    public class LocalServer : IServer
    {
        private LocalServerService service;
        private ServerServiceWrapper serverServiceWrapper;

        public void Init()
        {
            service = LocalServerService.Instance;
            var clientService = ClientService.Instance;
            service.clientService = clientService;
            serverServiceWrapper = new ServerServiceWrapper(service);
            clientService.ServerService = serverServiceWrapper;

            service.Init();
            service.BeginGame();
        }

        public void Update()
        {
            var queue = serverServiceWrapper.GetQueue();
            while (queue.Count > 0)
            {
                queue.Dequeue()();
            }

            NetworkCore.Instance.GetMessage();
        }

        public void Shutdown()
        {
            service.EndGame();
            service.Shutdown();
        }
    }
}
