// Stand-in for the product platform's backend (not part of this code): a small HTTP server on
// 127.0.0.1 that serves the files of a folder by path (family files, images, installers) and takes
// uploads: a multipart POST with an Authorization header is stored in the folder's uploads/ and
// answered with its download info (hash: the file's SHA-256); one without the header gets 401.
// Run: mono stubs/Backend/bin/Debug/net48/Backend.exe PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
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
                if (request.HttpMethod == "POST")
                    Upload(request, response);
                else if (request.HttpMethod != "GET")
                    response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                else if (!File.Exists(path))
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                else
                {
                    byte[] body = File.ReadAllBytes(path);
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception e)
            {
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
                Console.Error.WriteLine(e);
            }
            response.Close();
        }

        void Upload(HttpListenerRequest request, HttpListenerResponse response)
        {
            if (string.IsNullOrEmpty(request.Headers["Authorization"]))
            {
                response.StatusCode = (int)HttpStatusCode.Unauthorized;
                return;
            }
            // Latin-1 keeps every byte as one character, so the file part's bytes come back unchanged
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            string body;
            using (var reader = new StreamReader(request.InputStream, latin1)) body = reader.ReadToEnd();
            string boundary = "--" + request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
            string fileName = null, content = null;
            foreach (string part in body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) continue;
                string headers = part.Substring(0, split), value = part.Substring(split + 4, part.Length - split - 6);
                if (headers.Contains("filename=")) content = value;
                else if (headers.Contains("file_name")) fileName = value;
            }
            if (content == null)
            {
                response.StatusCode = (int)HttpStatusCode.BadRequest;
                return;
            }
            byte[] file = latin1.GetBytes(content);
            string id = Guid.NewGuid().ToString();
            string location = Path.Combine("uploads", id + "_" + Path.GetFileName(fileName ?? "upload"));
            Directory.CreateDirectory(Path.Combine(folder, "uploads"));
            File.WriteAllBytes(Path.Combine(folder, location), file);
            string hash;
            using (var sha = SHA256.Create()) hash = BitConverter.ToString(sha.ComputeHash(file)).Replace("-", "").ToLowerInvariant();
            string now = DateTime.UtcNow.ToString("o");
            byte[] answer = Encoding.UTF8.GetBytes("{\"url\":\"" + Address + location.Replace('\\', '/') + "\",\"storage_location\":\"" + location.Replace('\\', '/')
                + "\",\"hash\":\"" + hash + "\",\"id\":\"" + id + "\",\"created_at\":\"" + now + "\",\"updated_at\":\"" + now + "\"}");
            response.ContentType = "application/json";
            response.StatusCode = (int)HttpStatusCode.Created;
            response.OutputStream.Write(answer, 0, answer.Length);
        }
    }
}
