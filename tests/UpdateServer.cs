/*
 * Serves HTTP on a loopback port found by FreePort, answering requests in a background loop until
 * Dispose closes the listener. The version path gets VersionAnswer if it is set, otherwise JSON
 * built from Version. Every other path gets the installer bytes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Tests
{
    /// <summary>An update server on 127.0.0.1: its version answer and its installer, as stubs/update-server serves them.</summary>
    sealed class UpdateServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        public readonly string Address = "http://127.0.0.1:" + FreePort();
        public string Version = "1.0.0";
        public string VersionAnswer;
        public readonly byte[] Installer = Encoding.ASCII.GetBytes("installer");

        public UpdateServer()
        {
            _listener.Prefixes.Add(Address + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, and the probe is stopped so HttpListener
            // can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                var body = context.Request.Url.AbsolutePath == "/version/touchcast"
                    ? Encoding.ASCII.GetBytes(VersionAnswer ?? "{\"version\": \"" + Version + "\"}")
                    : Installer;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
