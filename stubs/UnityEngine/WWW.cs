// Stand-in for the Unity engine: WWW, which fetches for real (http:// through HttpClient, file:// from
// disk). A frame waits for the downloads under way, so runs are repeatable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        static readonly List<WWW> pending = new List<WWW>();

        readonly Task task;
        readonly string m_url;
        byte[] m_bytes = new byte[0];
        string m_error;

        public WWW(string url)
        {
            m_url = url;
            task = Task.Run(() => Fetch());
            lock (pending) pending.Add(this);
        }

        void Fetch()
        {
            try
            {
                Uri uri = new Uri(m_url);
                if (uri.IsFile) { m_bytes = File.ReadAllBytes(uri.LocalPath); return; }
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, uri);
                // The browser sends the page's cookies with the player's requests.
                if (!string.IsNullOrEmpty(Engine.cookies)) request.Headers.Add("Cookie", Engine.cookies);
                using (HttpResponseMessage response = client.SendAsync(request).Result)
                {
                    m_bytes = response.Content.ReadAsByteArrayAsync().Result;
                    if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                Exception inner = e is AggregateException ? e.InnerException : e;
                m_error = inner.Message;
            }
        }

        internal static void WaitForPending()
        {
            WWW[] now;
            lock (pending) { now = pending.ToArray(); pending.Clear(); }
            foreach (WWW w in now) w.task.Wait(TimeSpan.FromSeconds(30));
        }

        public string url { get { return m_url; } }
        public bool isDone { get { return task.IsCompleted; } }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, while Unity reports fractions as a download
        /// proceeds.
        /// </summary>
        public float progress { get { return isDone ? 1 : 0; } }
        public string error { get { return isDone ? m_error : null; } }
        public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                LoadImageIntoTexture(t);
                return t;
            }
        }
        /// <summary>
        /// Always null in this stub, whereas Unity builds an AssetBundle from the downloaded data.
        /// </summary>
        public AssetBundle assetBundle { get { return null; } }

        // The image's size is read from its PNG header; its pixels stay blank, as nothing is drawn.
        public void LoadImageIntoTexture(Texture2D tex)
        {
            byte[] b = bytes;
            if (b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                tex.Resize((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
            else
                tex.Resize(8, 8);
            tex.name = Path.GetFileName(m_url);
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }

        /// <summary>
        /// Empty in this stub, so the fetch task keeps running. In Unity, Dispose stops a download
        /// that is under way.
        /// </summary>
        public void Dispose() { }
    }
}
