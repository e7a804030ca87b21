using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using PowerApp.HttpServer.Handlers;

namespace PowerApp.HttpServer
{
    /// <summary>
    /// Web server the HTML5 battery monitor pages talk to (port 8088). A POST carries a battery
    /// reading as JSON (AboutHandler.PostbackMessage) and is answered with the main window's
    /// status reply; a GET serves the page files from the "www" folder next to the program.
    /// </summary>
    public class HttpServerRuntime
    {
        public const int Port = 8088;
        private readonly MainWindow main;
        private HttpListener listener;

        public HttpServerRuntime(MainWindow mainWindow)
        {
            main = mainWindow;
        }

        public void StartEngine()
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + Port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "HttpServerRuntime" }.Start();
        }

        public void StopEngine()
        {
            listener?.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    if (ctx.Request.HttpMethod == "POST")
                    {
                        string data;
                        using (StreamReader rd = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                            data = rd.ReadToEnd();
                        Reply(ctx, 200, "application/json", Encoding.UTF8.GetBytes(main.RaiseHTTPPostbackData(data)));
                    }
                    else
                    {
                        string path = Path.Combine(System.Windows.Forms.Application.StartupPath, "www", ctx.Request.Url.AbsolutePath.TrimStart('/'));
                        if (Directory.Exists(path))
                            path = Path.Combine(path, "index.html");
                        if (File.Exists(path))
                            Reply(ctx, 200, "text/html", File.ReadAllBytes(path));
                        else
                            Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLog("HttpServerRuntime", "Serve()", ex.Message);
                    try { ctx.Response.Abort(); } catch (Exception) { }
                }
            }
        }

        private static void Reply(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }
}

namespace PowerApp.HttpServer.Handlers
{
    public class AboutHandler
    {
        /// <summary>
        /// Battery reading posted by a monitor page: its connection id, the page's run id, level and source.
        /// </summary>
        public class PostbackMessage
        {
            public int id { get; set; }
            public string RNID { get; set; }
            public double percentage { get; set; }
            public string source { get; set; }
        }
    }
}
