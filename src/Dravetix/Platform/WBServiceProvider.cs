/*
 * Plain data holders: purchase arguments, and a method name with its argument string.
 */
using UnityEngine;
namespace Dravetix.Platform
{
    public class PurchaseArgs
    {
        public string productID;
        public string expireTime;
    }

    public class JavaMessage
    {
        public string method;
        public string args;
    }
}
