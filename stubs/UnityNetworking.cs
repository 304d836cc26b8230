// Stand-in for Unity's UnityWebRequest and JsonUtility (not Unity itself), by way of the .NET library:
// plain HTTP requests and JSON of public fields.
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Task task;

        // Frames here run faster than real time, so the request is waited for when asked.
        public bool isDone { get { task.Wait(); return true; } }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data;

        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        HttpRequestMessage message;
        /// <summary>Seconds; 0 waits as long as it takes.</summary>
        public int timeout;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { message = new HttpRequestMessage(HttpMethod.Get, uri) }; }

        /// <summary>Posts the data as a url-encoded form.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, uri) { Content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded") };
            return new UnityWebRequest { message = message };
        }

        public AsyncOperation SendWebRequest() { return new AsyncOperation { task = Send() }; }

        async Task Send()
        {
            try
            {
                using CancellationTokenSource cancel = timeout > 0 ? new CancellationTokenSource(timeout * 1000) : new CancellationTokenSource();
                HttpResponseMessage response = await client.SendAsync(message, cancel.Token);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e is OperationCanceledException ? "Request timeout" : e.Message;
            }
        }

        public void Dispose() { message.Dispose(); }
    }
}
