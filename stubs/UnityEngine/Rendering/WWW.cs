// Stand-in for UnityEngine.WWW: a real HTTP GET started at construction on a background task; coroutines may
// yield it until it is done. Uses the machine's proxy settings (http_proxy etc.) or the host-side WWW.Proxy.
// Game time is simulated, so a coroutine yielding it waits for the answer in real time (up to 10 s a frame)
// rather than running thousands of frames meanwhile: to the game a request takes a frame or so.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IYieldable, IDisposable
    {
        // Host-side: a proxy such as "http://127.0.0.1:8080" for every later request (null: the system's).
        public static string Proxy { get; set; }

        readonly CancellationTokenSource cancel = new();
        readonly Task request;
        volatile bool done;
        byte[] body = new byte[0];
        string err;

        public string url { get; }
        public bool isDone => done;
        bool IYieldable.IsDone => done || request.Wait(TimeSpan.FromSeconds(10));
        public byte[] bytes => done ? body : new byte[0];
        public string text => done ? Encoding.UTF8.GetString(body) : "";
        public string error => done ? err : null;

        public WWW(string url)
        {
            this.url = url;
            string proxy = Proxy;
            request = Task.Run(async () =>
            {
                try
                {
                    var handler = new HttpClientHandler();
                    if (!string.IsNullOrEmpty(proxy)) { handler.Proxy = new WebProxy(proxy); handler.UseProxy = true; }
                    using var client = new HttpClient(handler);
                    using var response = await client.GetAsync(url, cancel.Token);
                    body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (!response.IsSuccessStatusCode) err = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { err = e.Message; }
                finally { done = true; }
            });
        }

        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));

        public void Dispose() => cancel.Cancel();
    }
}
