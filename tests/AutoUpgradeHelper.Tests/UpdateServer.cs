/*
 * Serves the files of a fresh test folder over HTTP on a loopback port so that download code under
 * test can fetch them. The constructor picks a free port, starts the listener and queues the first
 * request. Each Serve call queues the next request before answering, so the server keeps accepting
 * until Dispose closes the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The tests share the process environment (WMI_REPOSITORY), the registry and the application
// settings, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoUpgradeHelper.Tests
{
    /// <summary>
    /// Serves the files of a folder over HTTP on 127.0.0.1, as the update server does.
    /// </summary>
    internal sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public UpdateServer()
        {
            // Port 0 lets the system choose a free port; the probe is stopped so that the
            // HttpListener can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        public string Url { get; private set; }

        public string Folder { get; } = TestFolder.New();

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                // Queued before the answer is written, so that later requests are still accepted.
                listener.BeginGetContext(Serve, null);
            }
            catch (Exception)
            {
                // Once Dispose closes the listener, EndGetContext throws and the accept loop ends
                // here.
                return;
            }

            // The request path is mapped under Folder, e.g. "/catalog.cab" becomes
            // Folder\catalog.cab.
            string file = Path.Combine(Folder, context.Request.Url.AbsolutePath.TrimStart('/'));
            if (File.Exists(file))
            {
                byte[] content = File.ReadAllBytes(file);
                context.Response.ContentLength64 = content.Length;
                context.Response.OutputStream.Write(content, 0, content.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
