// Stand-in for the game's high-score web site (a server that can't be had here). Listens on
// 127.0.0.1 at the given port and answers the three requests BelmeRen makes, in the form it parses
// ("name=value&..."): get-key hands out a key, save stores a score for the player named by the page's
// "username" cookie when the key is one it handed out, dump lists the stored scores. Scores are kept
// in memory. It cannot check the request's hash, whose secret is a placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class ScoreServer
{
    readonly HttpListener listener = new HttpListener();
    readonly HashSet<string> keys = new HashSet<string>();
    readonly List<string> scores = new List<string>();
    public readonly int port;

    public ScoreServer(int port)
    {
        this.port = port;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public void Start()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop() { listener.Close(); }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            string body = Answer(context.Request);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    string Answer(HttpListenerRequest request)
    {
        var q = request.QueryString;
        lock (scores)
        {
            switch (request.Url.AbsolutePath)
            {
                case "/games/score/get-key":
                    string key = Guid.NewGuid().ToString("N");
                    keys.Add(key);
                    return "result=success&key=" + key;
                case "/games/score/save":
                    if (q["k"] == null || !keys.Contains(q["k"])) return "result=failure&reason=unknown-key";
                    Cookie user = request.Cookies["username"];
                    scores.Add("game=" + q["game"] + "&user=" + (user != null ? user.Value : "anonymous") + "&score=" + q["score"]
                        + "&level=" + q["level"] + "&opt1=" + q["opt1"] + "&opt2=" + q["opt2"]);
                    return "result=success";
                case "/games/score/dump":
                    return string.Join("\n", scores.Where(s => s.StartsWith("game=" + q["game"] + "&")));
                default:
                    return "result=failure&reason=unknown-request";
            }
        }
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
        ScoreServer server = new ScoreServer(port);
        server.Start();
        Console.WriteLine("Score server stand-in on http://127.0.0.1:" + port + "/ (Ctrl+C to stop)");
        Thread.Sleep(Timeout.Infinite);
    }
}
