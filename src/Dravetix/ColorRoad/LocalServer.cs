namespace Dravetix.ColorRoad
{
    /// <summary>
    /// Offline server: LocalServerService answers ClientService's requests. Requests are queued by
    /// a ServerServiceWrapper and answered when the server is pumped, once a frame.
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
        }

        public void Shutdown()
        {
            service.EndGame();
            service.Shutdown();
        }
    }
}
