// Stands in for the festival's web server (Debian's xsp4 fails on this Mono): hosts the ASMX service in-process.
// Usage: mono FringeService.exe PORT   (listens on http://127.0.0.1:PORT/, runs until killed)
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace FringeStub
{
    /// <summary>
    /// The server keeps Host alive until the process is killed.
    /// </summary>
    public class Program
    {
        static void Main(string[] args)
        {
            Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", AppDomain.CurrentDomain.BaseDirectory);
            host.Run(Convert.ToInt32(args[0]));
        }
    }

    // Lives in the ASP.NET app domain, so the listener's contexts never cross domains.
    public class Host : MarshalByRefObject
    {
        static readonly byte[] blank_png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public override object InitializeLifetimeService() { return null; }

        public void Run(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                byte[] body = blank_png;
                if (ctx.Request.Url.AbsolutePath == "/blank.png")
                    ctx.Response.ContentType = "image/png";
                else
                {
                    Request wr = new Request(ctx);
                    HttpRuntime.ProcessRequest(wr);
                    wr.done.WaitOne();
                    body = wr.output.ToArray();
                }
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }
    }

    public class Request : SimpleWorkerRequest
    {
        HttpListenerContext ctx;
        byte[] body;
        public MemoryStream output = new MemoryStream();
        public ManualResetEvent done = new ManualResetEvent(false);

        public Request(HttpListenerContext ctx) : base(ctx.Request.Url.AbsolutePath.TrimStart('/'), ctx.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.ctx = ctx;
            MemoryStream ms = new MemoryStream();
            ctx.Request.InputStream.CopyTo(ms);
            body = ms.ToArray();
        }

        public override string GetHttpVerbName() { return ctx.Request.HttpMethod; }
        public override string GetKnownRequestHeader(int index) { return ctx.Request.Headers[GetKnownRequestHeaderName(index)]; }
        public override string[][] GetUnknownRequestHeaders()
        {
            return Array.ConvertAll(Array.FindAll(ctx.Request.Headers.AllKeys, k => GetKnownRequestHeaderIndex(k) < 0), k => new string[] { k, ctx.Request.Headers[k] });
        }
        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        /// <summary>
        /// The runtime's status text is ignored, so the listener sends its own default reason
        /// phrase for the code. A full web server would send the text it was given.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription) { ctx.Response.StatusCode = statusCode; }
        public override void SendKnownResponseHeader(int index, string value)
        {
            // Only Content-Type reaches the client, and every other known response header from the
            // runtime is dropped. A full web server passes them all on.
            if (index == HeaderContentType) ctx.Response.ContentType = value;
        }
        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }
        public override void EndOfRequest() { done.Set(); }
    }
}
