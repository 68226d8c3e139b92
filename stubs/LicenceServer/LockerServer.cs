// Stand-in for the licence server (the locker REST service), which can't be had. It listens on
// this machine only, serves every path that LockerServiceRestApi calls and always refuses: every
// licence answer carries LockStatus NoLicense and every trial answer TrialLicenseStatus NoTrial,
// each with the client info it was sent. Start: mono LicenceServer.exe [port ...] (443 444 unset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using CoreServiceDTO.Contracts;

namespace LicenceServer
{
    public class LockerServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Method and path of each request served, in order.
        /// </summary>
        public List<string> Requests { get; } = new List<string>();

        public LockerServer(params int[] ports)
        {
            foreach (var port in ports)
            {
                _listener.Prefixes.Add($"http://localhost:{port}/rest_locker/");
            }
            _listener.Start();
            Task.Run(Listen);
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Serve(context);
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Substring("/rest_locker/".Length);
            lock (Requests) Requests.Add(request.HttpMethod + " " + path);
            Console.WriteLine(request.HttpMethod + " " + path);

            int status = 200;
            string body;
            var authorization = request.Headers["Authorization"];
            if (authorization == null || !authorization.StartsWith("Basic "))
            {
                status = 401;
                body = "Authorization required";
            }
            else if (path == "Test/api")
            {
                body = request.QueryString["message"];
            }
            else if (path == "Test/db")
            {
                body = "stand-in licence server: no database";
            }
            else if (path.StartsWith("License/") || path.StartsWith("Trial/"))
            {
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                var info = JsonSerializer.Deserialize<RestApiClientInfo>(new StreamReader(request.InputStream).ReadToEnd(), options);
                info.LockStatus = LockStatus.NoLicense;
                var trial = new TrialResponse(TrialLicenseStatus.NoTrial, 0, info.RequestTrialEmail);
                object answer = path == "License/statuses" ? new AllStatusesDTO { ClientInfo = info, TrialResponse = trial }
                    : path.StartsWith("Trial/") ? trial : (object)info;
                body = JsonSerializer.Serialize(answer);
            }
            else
            {
                status = 404;
                body = "Not found";
            }

            var bytes = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 && body.StartsWith("{") ? "application/json" : "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private static void Main(string[] args)
        {
            var ports = args.Any() ? args.Select(int.Parse).ToArray() : new[] { 443, 444 };
            using (new LockerServer(ports))
            {
                Console.WriteLine("Stand-in licence server on http://localhost, ports " + string.Join(", ", ports) + ". It always refuses.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
