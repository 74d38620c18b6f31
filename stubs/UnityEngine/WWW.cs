// Stand-in for Unity's WWW and Texture2D: WWW really downloads its URL over HTTP, and a coroutine
// that yields it waits until the download ends. Images are not decoded: the texture keeps the
// downloaded bytes and EncodeToPNG gives them back as they came.
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IEnumerator
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> download;

        public WWW(string url) { download = client.GetByteArrayAsync(url); }

        public Texture2D texture
        {
            get { return new Texture2D(download.IsCompletedSuccessfully ? download.Result : new byte[0]); }
        }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !download.IsCompleted; }
        void IEnumerator.Reset() { }
    }

    public class Texture2D : Object
    {
        readonly byte[] data;

        internal Texture2D(byte[] data) { this.data = data; }

        public byte[] EncodeToPNG() { return data; }
    }
}
