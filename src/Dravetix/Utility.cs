/*
 * Small helpers: swapping two variables, a random Int32 built from four cryptographic random
 * bytes, and Json.NET conversion as extension methods.
 */
using System;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Dravetix
{
    /// <summary>
    /// 通用工具方法。
    /// </summary>
    public static class Utility
    {
        public static void Swap<T>(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }

        public static int GenerateRandomInt32()
        {
            // All four bytes form the value, so any Int32 can come out, negative ones included.
            return BitConverter.ToInt32(RandomNumberGenerator.GetBytes(4), 0);
        }

        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
