// Stand-in for the game's leaderboard server, the target of http_proxy: it answers the game's
// http://www. requests by path, whatever the host. /<board>/add keeps each id's best score when the
// hash is right, /<board>/get lists a board best first, and any other path answers 200.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public static class Server
{
    const string secret = "YOUR_SCORE_SECRET";
    static Dictionary<string, Dictionary<string, (int score, string skin, string name)>> boards = new Dictionary<string, Dictionary<string, (int, string, string)>>();

    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
        Console.WriteLine("Leaderboard stand-in listening; Ctrl+C stops it.");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    Answer(listener.GetContext());
                }
                catch (Exception)
                {
                }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Answer(HttpListenerContext context)
    {
        string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
        var query = context.Request.QueryString;
        string body = "";
        if (path.Length == 2 && (path[1] == "add" || path[1] == "get"))
        {
            if (!boards.TryGetValue(path[0], out var board))
            {
                board = boards[path[0]] = new Dictionary<string, (int, string, string)>();
            }
            if (path[1] == "get")
            {
                body = string.Join("#", board.OrderByDescending(row => row.Value.score).Select(row => row.Key + "|" + row.Value.score + "|" + row.Value.skin + "|" + row.Value.name));
            }
            else if (Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(query["name"] + query["score"] + secret))).ToLowerInvariant() != query["hash"])
            {
                context.Response.StatusCode = 403;
            }
            else if (!board.TryGetValue(query["id"], out var kept) || kept.score < int.Parse(query["score"]))
            {
                board[query["id"]] = (int.Parse(query["score"]), query["skin"], query["name"]);
            }
        }
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}
