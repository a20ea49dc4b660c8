// Stand-in for the Unity engine's WWW: a real HTTP GET, run in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient sClient = new HttpClient(new HttpClientHandler { UseProxy = false });
        private readonly CancellationTokenSource mCancel = new CancellationTokenSource();
        private volatile bool mDone;
        private long mReceived, mLength;

        public WWW(string url)
        {
            this.url = url;
            // error starts empty and stays empty on success, whereas Unity's WWW gives null when
            // there was no error.
            error = string.Empty;
            Task.Run(Fetch);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return mDone; }
        }

        public float progress
        {
            get { return mDone ? 1f : mLength > 0 ? (float)Interlocked.Read(ref mReceived) / mLength : 0f; }
        }

        // Empty on success; the HTTP status or the failure otherwise.
        public string error { get; private set; }

        public byte[] bytes { get; private set; }

        public string text
        {
            get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); }
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await sClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, mCancel.Token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        error = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                    }
                    else
                    {
                        mLength = response.Content.Headers.ContentLength ?? 0;
                        MemoryStream data = new MemoryStream();
                        Stream stream = await response.Content.ReadAsStreamAsync(mCancel.Token);
                        byte[] buffer = new byte[8192];
                        int n;
                        while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, mCancel.Token)) > 0)
                        {
                            data.Write(buffer, 0, n);
                            Interlocked.Add(ref mReceived, n);
                        }
                        bytes = data.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            mDone = true;
        }

        public void Dispose()
        {
            mCancel.Cancel();
        }
    }
}
