// Stand-in for the SharePoint host, which is not rebuilt: it serves the application pages under
// /_layouts/ on every web application of the stand-in farm (farm.xml), running ASP.NET in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;

namespace SharePointHost
{
    public static class Program
    {
        public static void Main()
        {
            // The site is this folder: the pages sit in _layouts/, and ASP.NET loads the assemblies,
            // this one included, and the farm's data file from bin/.
            string site = AppDomain.CurrentDomain.BaseDirectory;
            string bin = Directory.CreateDirectory(Path.Combine(site, "bin")).FullName;
            foreach (string file in Directory.GetFiles(site).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe") || f.EndsWith("farm.xml")))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)), true);

            var host = (RequestHost)ApplicationHost.CreateApplicationHost(typeof(RequestHost), "/", site);

            var listener = new HttpListener();
            foreach (XElement webApplication in XDocument.Load(Path.Combine(site, "farm.xml")).Root.Elements("webApplication"))
            {
                listener.Prefixes.Add((string)webApplication.Attribute("url"));
                Console.WriteLine("Serving {0}_layouts/Galviro/SharePoint/UI/Config.aspx", (string)webApplication.Attribute("url"));
            }
            listener.Start();

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Serve(host, context);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Serve(RequestHost host, HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);

            Response response = host.Process(request.HttpMethod, request.Url.AbsolutePath.TrimStart('/'), request.Url.Query.TrimStart('?'),
                request.Url.Host, request.Url.Port, request.ContentType, body.ToArray());

            context.Response.StatusCode = response.Status;
            foreach (KeyValuePair<string, string> header in response.Headers)
            {
                if (header.Key == "Content-Type")
                    context.Response.ContentType = header.Value;
                else if (header.Key != "Content-Length" && header.Key != "Transfer-Encoding")
                    context.Response.AddHeader(header.Key, header.Value);
            }
            context.Response.ContentLength64 = response.Body.Length;
            context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
        }
    }

    [Serializable]
    public class Response
    {
        public int Status = 200;
        public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        public byte[] Body;
    }

    /// <summary>
    /// Lives in the ASP.NET application's domain and runs one request at a time through HttpRuntime.
    /// </summary>
    public class RequestHost : MarshalByRefObject
    {
        private readonly object requestLock = new object();

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public Response Process(string verb, string page, string query, string hostName, int port, string contentType, byte[] body)
        {
            // Holding the lock from ProcessRequest until EndOfRequest sets Done runs every request
            // of every web application alone, one after another, and Main's loop takes the next
            // connection only after the previous one is answered; SharePoint under IIS serves
            // requests concurrently.
            lock (requestLock)
            {
                var request = new WorkerRequest(page, query, verb, hostName, port, contentType, body);
                HttpRuntime.ProcessRequest(request);
                request.Done.WaitOne();
                request.Response.Body = request.Output.ToArray();
                return request.Response;
            }
        }
    }

    /// <summary>
    /// A request as it came in on a web application's host and port, with its verb and body.
    /// </summary>
    internal class WorkerRequest : SimpleWorkerRequest
    {
        private readonly string page;
        private readonly string verb;
        private readonly string hostName;
        private readonly int port;
        private readonly string contentType;
        private readonly byte[] body;

        public WorkerRequest(string page, string query, string verb, string hostName, int port, string contentType, byte[] body)
            : base(page, query, TextWriter.Null)
        {
            this.page = page;
            this.verb = verb;
            this.hostName = hostName;
            this.port = port;
            this.contentType = contentType;
            this.body = body;
        }

        public readonly Response Response = new Response();
        public readonly MemoryStream Output = new MemoryStream();
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        // The whole path names the page: SimpleWorkerRequest would take what follows its first '/' as path info.
        public override string GetUriPath() { return "/" + page; }
        public override string GetFilePath() { return "/" + page; }
        public override string GetPathInfo() { return ""; }
        public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, page); }
        public override string GetHttpVerbName() { return verb; }
        public override string GetServerName() { return hostName; }
        public override int GetLocalPort() { return port; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override string GetKnownRequestHeader(int index)
        {
            switch (index)
            {
                case HeaderContentType: return contentType;
                case HeaderContentLength: return body.Length.ToString();
                case HeaderHost: return hostName + ":" + port;
                default: return base.GetKnownRequestHeader(index);
            }
        }

        public override void SendStatus(int statusCode, string statusDescription) { Response.Status = statusCode; }

        public override void SendKnownResponseHeader(int index, string value)
        {
            Response.Headers.Add(new KeyValuePair<string, string>(GetKnownResponseHeaderName(index), value));
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            Response.Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }

        public override void EndOfRequest() { Done.Set(); }
    }
}
