/*
 * Maps 16-bit message types to handler delegates so incoming messages can be dispatched by type.
 * Registration replaces an existing entry, lookups return null for unknown types, and AddHandlers
 * merges another table into this one.
 */
using Dravetix.Network;
using Lidgren.Network;
using System.Collections.Generic;
using System.Reflection;
using Dravetix;
using Newtonsoft.Json;
using Dravetix.Network.Serializer;

namespace Dravetix
{
    public class NetworkMessageHandlers
    {
        Dictionary<ushort, NetworkMessageDelegate> handlers = new Dictionary<ushort, NetworkMessageDelegate>();

        static readonly ILogger logger = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public NetworkMessageHandlers()
        {

        }
        /// <summary>
        /// 注册协议处理句柄
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="handler"></param>
        public void RegisterHandler(ushort msgType, NetworkMessageDelegate handler)
        {
            // Null handlers are refused with an error log and leave any existing entry unchanged.
            if (handler == null)
            {
                logger.Error("Handler is null");
                return;
            }
            if (handlers.ContainsKey(msgType))
            {
                logger.Warn("Replace replace {0}", msgType);
                // Remove then Add replaces the handler; a plain Add would throw on the existing
                // key.
                handlers.Remove(msgType);
            }
            logger.Trace("RegisterHandler msgType: {0} handler {1}", msgType, handler.Method.Name);
            handlers.Add(msgType, handler);
        }

        /// <summary>
        /// 取消协议处理句柄
        /// </summary>
        /// <param name="msgType"></param>
        public void UnregisterHandler(ushort msgType)
        {
            // Unknown types only log a warning.
            if (!handlers.ContainsKey(msgType))
            {
                logger.Warn("Unregistered msgType " + msgType);
                return;
            }
            logger.Trace("UnregisterHandler msgType: {0}", msgType);
            handlers.Remove(msgType);
        }
        /// <summary>
        /// 添加管理器
        /// </summary>
        /// <param name="newHandlers"></param>
        public void AddHandlers(NetworkMessageHandlers newHandlers)
        {
            foreach (var item in newHandlers.handlers)
            {
                // Dictionary.Add throws ArgumentException when a type is already registered here,
                // and entries added before that point stay.
                handlers.Add(item.Key, item.Value);
            }
        }
        /// <summary>
        /// 获取事件处理句柄
        /// </summary>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public NetworkMessageDelegate GetHandler(ushort msgType)
        {
            if (handlers.ContainsKey(msgType))
            {
                return handlers[msgType];
            }
            // Callers must handle null for types with no registered handler.
            return null;
        }
        /// <summary>
        /// 重置管理器
        /// </summary>
        public void ClearHandler()
        {
            if (handlers != null)
            {
                handlers.Clear();
            }
        }
    }
}
