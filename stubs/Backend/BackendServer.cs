// Stand-in for the product platform's backend (not part of this code): a small HTTP server on
// 127.0.0.1 that serves the files of a folder by path (family files, images, installers).
// Run: mono stubs/Backend/bin/Debug/net48/Backend.exe PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Backend
{
    public class BackendServer
    {
        HttpListener listener;
        string folder;

        /// <summary>The server's base address, http://127.0.0.1:PORT/.</summary>
        public string Address { get; private set; }

        public static void Main(string[] args)
        {
            var server = new BackendServer();
            server.Start(int.Parse(args[0]), args[1]);
            Console.WriteLine("Backend stand-in serving " + Path.GetFullPath(args[1]) + " at " + server.Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>A loopback port that is free now.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start(int port, string folder)
        {
            this.folder = Path.GetFullPath(folder);
            Address = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(Address);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string path = Path.Combine(folder, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/'));
                if (request.HttpMethod != "GET")
                    response.StatusCode = 405;
                else if (!File.Exists(path))
                    response.StatusCode = 404;
                else
                {
                    byte[] body = File.ReadAllBytes(path);
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception e)
            {
                response.StatusCode = 500;
                Console.Error.WriteLine(e);
            }
            response.Close();
        }
    }
}
