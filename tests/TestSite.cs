/*
 * Serves in-memory files over HTTP on a free loopback port. The constructor starts the listener
 * and a background loop, and Add registers a body by path. Dispose closes the listener, which ends
 * the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// A small website on 127.0.0.1 for the crawl tests: each path answers with its bytes, any other
/// path with 404, and every request is counted by path.
/// </summary>
public sealed class TestSite : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
    public readonly ConcurrentDictionary<string, int> Hits = new ConcurrentDictionary<string, int>();
    public readonly string Root;
    public readonly string Host = "127.0.0.1";

    public TestSite()
    {
        // Binding to port 0 lets the system pick a free port, which is released and then claimed
        // by the HttpListener prefix.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Root = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(Root + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public void Add(string path, string text) => Files[path] = Encoding.UTF8.GetBytes(text);

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // Closing the listener makes GetContextAsync throw, and that ends the loop.
            try { context = await listener.GetContextAsync(); } catch { return; }
            string path = context.Request.Url.AbsolutePath;
            // Counting comes before the lookup, so requests answered with 404 are counted too.
            Hits.AddOrUpdate(path, 1, (_, n) => n + 1);
            if (Files.TryGetValue(path, out byte[] body))
                context.Response.OutputStream.Write(body, 0, body.Length);
            else
                context.Response.StatusCode = 404;
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}
