/*
 * Once NetworkCore reports it is initialized, this Unity component picks a server backend from the
 * serialized serverMode. It then drives that backend, calling its Update each frame and its
 * Shutdown on quit. Its GameObject survives scene loads, and the component is found lazily through
 * Instance.
 */
using UnityEngine;

namespace Dravetix.ColorRoad
{
    public class ServerManager : MonoBehaviour
    {
        [SerializeField]
        private ServerMode serverMode;
        public ServerMode Mode { get { return serverMode; } }

        private IServer serverInstance;
        public IServer ServerInstance { get { return serverInstance; } set { serverInstance = value; } }

        private static ServerManager instance;
        public static ServerManager Instance
        {
            get
            {
                // Unity's bool test treats a destroyed component as false, so a stale reference
                // triggers a fresh scene search.
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(ServerManager)) as ServerManager;

                    if (!instance)
                    {
                        Debug.Log("Can not find ServerManager instance");
                    }
                }

                return instance;
            }
        }

        void OnDisable()
        {
            // Cleared so the next Instance read searches the scene again instead of returning this
            // disabled component.
            instance = null;
        }

        private void Awake()
        {
            // Init runs only from the Initialized event, so until NetworkCore fires it,
            // serverInstance stays null and Update and OnApplicationQuit return early.
            NetworkCore.Instance.Initialized += OnNetworkInitialized;
            GameObject.DontDestroyOnLoad(transform.gameObject);
        }

        private void OnNetworkInitialized()
        {
            Init();
        }
       /**
       @name:初始化网络类型
       @param:无
       @return:无
       */
        private void Init()
        {
            if (serverMode == ServerMode.RemoteServer)
            {
                serverInstance = new RemoteServer();
            }
            else if (serverMode == ServerMode.LocalServer)
            {
                serverInstance = new LocalServer();
            }
            else
            {
                Debug.LogError("Unknown server mode");
            }

            serverInstance.Init();
        }

       /**
       @name:更新网络类型
       @param:无
       @return:无
       */
        private void Update()
        {
            if(serverInstance == null)
            {
                return;
            }
            serverInstance.Update();
        }

        private void OnApplicationQuit()
        {
            if (serverInstance == null)
            {
                return;
            }
            serverInstance.Shutdown();
        }
    }
}
