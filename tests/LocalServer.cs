using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// A web server on this machine for the game's web requests (UNITY_WWW_BASE points at it). It
/// answers each request with what the handler gives for the path and query.
/// </summary>
public sealed class LocalServer : IDisposable {
    readonly HttpListener listener = new HttpListener();
    public readonly string Base;

    public LocalServer(Func<string, string> answer) {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Base = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(Base + "/");
        listener.Start();
        Task.Run(async () => {
            while (listener.IsListening) {
                HttpListenerContext context;
                try {
                    context = await listener.GetContextAsync();
                } catch (Exception) {
                    return;
                }
                string text = answer(context.Request.Url.PathAndQuery);
                if (text == null) {
                    context.Response.StatusCode = 404;
                    text = "not found";
                }
                byte[] body = Encoding.UTF8.GetBytes(text);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
    }

    public void Dispose() {
        listener.Close();
    }
}
