using System;
using System.Security.Cryptography;
using System.Text;

namespace Dravetix
{
    /// <summary>
    /// 哈希工具。
    /// </summary>
    public static class HashUtility
    {
        /// <summary>
        /// The MD5 of the text's UTF-8 bytes, as 32 lower-case hex digits.
        /// </summary>
        public static string GetMD5Hash(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
