// Stand-in for the cross-promotion server (not the real service): on 127.0.0.1 it serves the promoted
// app from crosspromotion/app.json (GET /app), its blank placeholder icon (GET /icon), and counts each
// click posted to POST /click by bundle id.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public class CrossPromotionServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly string folder = Path.Combine(AppContext.BaseDirectory, "crosspromotion");
    public readonly ConcurrentDictionary<string, int> clicks = new ConcurrentDictionary<string, int>();
    public readonly string url;

    public CrossPromotionServer()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            string path = context.Request.Url.AbsolutePath;
            byte[] body = null;
            if (context.Request.HttpMethod == "GET" && path == "/app")
            {
                body = File.ReadAllBytes(Path.Combine(folder, "app.json"));
                context.Response.ContentType = "application/json";
            }
            else if (context.Request.HttpMethod == "GET" && path == "/icon")
            {
                body = File.ReadAllBytes(Path.Combine(folder, "icon.png"));
                context.Response.ContentType = "image/png";
            }
            else if (context.Request.HttpMethod == "POST" && path == "/click")
            {
                string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                string bundleId = WebUtility.UrlDecode(form.StartsWith("bundleId=") ? form.Substring(9) : form);
                Console.WriteLine("Cross-promotion server: click " + clicks.AddOrUpdate(bundleId, 1, (id, n) => n + 1) + " on " + bundleId);
                body = new byte[0];
            }
            context.Response.StatusCode = body == null ? 404 : 200;
            context.Response.OutputStream.Write(body ?? new byte[0]);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
