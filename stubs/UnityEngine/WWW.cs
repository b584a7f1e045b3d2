// Engine stand-in: WWW, loading http(s) and file:// URLs in the background, and decoding images.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        Task<byte[]> load;
        Texture2D decoded;

        public WWW(string url)
        {
            // While a load is in flight the frames keep pace with the clock, as they would on a device.
            Engine.realtimeUsers++;
            load = Task.Run(() => Fetch(url));
            load.ContinueWith(t => Engine.mainThread.Enqueue(() => Engine.realtimeUsers--));
        }

        static async Task<byte[]> Fetch(string url)
        {
            Uri uri = new Uri(url, UriKind.Absolute);
            if (uri.IsFile) return File.ReadAllBytes(uri.LocalPath);
            if (uri.Scheme != "http" && uri.Scheme != "https") throw new IOException("Unsupported protocol " + uri.Scheme);
            using (HttpResponseMessage response = await client.GetAsync(uri))
            {
                if (!response.IsSuccessStatusCode)
                    throw new IOException((int)response.StatusCode + " " + response.ReasonPhrase);
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        public bool isDone { get { return load.IsCompleted; } }
        public float progress { get { return load.IsCompleted ? 1 : 0; } }

        public string error
        {
            get
            {
                if (!load.IsCompleted || !load.IsFaulted) return null;
                Exception e = load.Exception.GetBaseException();
                return e is HttpRequestException || e is TaskCanceledException ? "Cannot resolve destination host: " + e.Message : e.Message;
            }
        }

        public byte[] bytes { get { return isDone && error == null ? load.Result : new byte[0]; } }

        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        /// <summary>The decoded image; data that is no image gives the engine's small 8x8 stand-in texture.</summary>
        public Texture2D texture
        {
            get
            {
                if (!isDone || error != null) return null;
                try
                {
                    return Texture2D.Decode(bytes);
                }
                catch (Exception)
                {
                    return new Texture2D(8, 8);
                }
            }
        }

        public Texture2D textureNonReadable { get { return decoded ?? (decoded = texture); } }

        /// <summary>Lets go of the loaded data; textures taken from it before stay valid.</summary>
        public void Dispose()
        {
            load = Task.FromException<byte[]>(new ObjectDisposedException("WWW"));
            decoded = null;
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }
}
