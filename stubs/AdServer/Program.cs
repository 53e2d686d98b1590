// Stand-in for the cross-promotion ad server: one offer, its video, impression and click reports.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static class AdServer
{
    /// <summary>
    /// Serves http://127.0.0.1:port/v1 on a background thread until the listener is stopped.
    /// </summary>
    public static HttpListener Start(int port)
    {
        var listener = new HttpListener();
        string root = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(root);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                try { Answer(ctx, root + "v1"); } catch (Exception e) { Console.WriteLine(e.Message); }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Answer(HttpListenerContext ctx, string v1)
    {
        string route = ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath;
        string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
        Console.WriteLine("AdServer: " + route + " " + ctx.Request.Url.Query + body);
        byte[] reply = null;
        if (route == "GET /v1/offer")
        {
            reply = Encoding.UTF8.GetBytes("{\"code\":200,\"msg\":\"ok\",\"offers\":[{\"offer_id\":7,\"offer_name\":\"Cube Blast\",\"click_url\":\""
                + v1 + "/landing\",\"creative_url\":\"" + v1 + "/video.mp4\"}]}");
        }
        else if (route == "GET /v1/video.mp4")
        {
            // A kilobyte of counting bytes, not real MP4 data.
            reply = new byte[1024];
            for (int i = 0; i < reply.Length; i++) reply[i] = (byte)i;
        }
        else if (route == "POST /v1/impression" || route == "POST /v1/click")
        {
            reply = Encoding.UTF8.GetBytes("{\"code\":200,\"msg\":\"ok\"}");
        }
        if (reply == null) ctx.Response.StatusCode = 404;
        else ctx.Response.OutputStream.Write(reply, 0, reply.Length);
        ctx.Response.Close();
    }

    /// <summary>
    /// dotnet run --project stubs/AdServer [-- port]: serves until killed (Ctrl+C).
    /// </summary>
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        Start(port);
        Console.WriteLine("AdServer: http://127.0.0.1:" + port + "/v1");
        Thread.Sleep(Timeout.Infinite);
    }
}
