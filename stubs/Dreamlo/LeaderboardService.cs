// Stand-in for the web leaderboard service that dreamloLeaderBoard talks to: a small HTTP server on the loopback address.
// Setting: environment variable LEADERBOARD_URL (e.g. http://127.0.0.1:8765/lb/) or LeaderboardService.Url; by default the
// service starts in this process on a free loopback port when first needed. Requests to any other host with a path under
// /lb/ are routed here by the UnityWebRequest stand-in, so no run calls the public service.
//   GET {Url}{code}/add/{name}/{score}/{rating}/{ship}/{difficulty}  stores a score (best score per name is kept)
//   GET {Url}{code}/pipe   rows "name|score|rating|ship|yyyy-MM-dd HH:mm:ss|difficulty", best score first
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class LeaderboardService
{
    class Row { public string Name, Rating, Ship, Date, Difficulty; public int Score; }

    static readonly object gate = new object();
    static readonly List<Row> rows = new List<Row>();
    static string url;
    static TcpListener listener;

    public static string DataFile; // rows kept across runs; default persistentDataPath/leaderboard.txt

    public static string Url
    {
        get { lock (gate) return url ??= Start(Environment.GetEnvironmentVariable("LEADERBOARD_URL")); }
        set { lock (gate) url = Start(value); }
    }

    public static string Route(string requestUrl)
    {
        if (!Uri.TryCreate(requestUrl, UriKind.Absolute, out var u) || u.IsLoopback || !u.AbsolutePath.StartsWith("/lb/")) return requestUrl;
        return Url + u.AbsolutePath.Substring(4) + u.Query;
    }

    // Starts the server for a loopback URL (or a free port when none is set); if the port is taken, another process serves it.
    static string Start(string setting)
    {
        if (!string.IsNullOrEmpty(setting) && !setting.EndsWith("/")) setting += "/";
        Uri u = string.IsNullOrEmpty(setting) ? null : new Uri(setting);
        if (u != null && !u.IsLoopback) return setting;
        if (listener != null) { if (u == null || u.Port == ((IPEndPoint)listener.LocalEndpoint).Port) return url; listener.Stop(); }
        try
        {
            listener = new TcpListener(IPAddress.Loopback, u?.Port ?? 0);
            listener.Start();
        }
        catch (SocketException) { listener = null; return setting; }
        if (DataFile == null && !string.IsNullOrEmpty(UnityEngine.Application.persistentDataPath))
            DataFile = Path.Combine(UnityEngine.Application.persistentDataPath, "leaderboard.txt");
        Load();
        new Thread(Serve) { IsBackground = true, Name = "LeaderboardService" }.Start(listener);
        return setting ?? "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/lb/";
    }

    static void Serve(object state)
    {
        var l = (TcpListener)state;
        while (true)
        {
            TcpClient c;
            try { c = l.AcceptTcpClient(); } catch { return; }
            ThreadPool.QueueUserWorkItem(_ => { using (c) try { Handle(c.GetStream()); } catch (IOException) { } });
        }
    }

    static void Handle(NetworkStream s)
    {
        var reader = new StreamReader(s, Encoding.ASCII);
        var request = reader.ReadLine()?.Split(' ');
        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
        string status = "200 OK", body;
        var parts = request != null && request.Length > 1 ? request[1].Split('?')[0].Split('/').Skip(1).Select(Uri.UnescapeDataString).ToArray() : new string[0];
        if (parts.Length == 3 && parts[0] == "lb" && parts[2] == "pipe") body = Pipe();
        else if (parts.Length == 8 && parts[0] == "lb" && parts[2] == "add" && int.TryParse(parts[4], out int score))
        {
            Add(new Row { Name = Clean(parts[3]), Score = score, Rating = Clean(parts[5]), Ship = Clean(parts[6]), Difficulty = Clean(parts[7]), Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
            body = "OK";
        }
        else { status = "404 Not Found"; body = "unknown request"; }
        var b = Encoding.UTF8.GetBytes(body);
        var head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + b.Length + "\r\nConnection: close\r\n\r\n");
        s.Write(head, 0, head.Length);
        s.Write(b, 0, b.Length);
    }

    static string Clean(string v) => v.Replace('|', '/').Replace('\n', ' ').Replace('\r', ' ');

    static void Add(Row r)
    {
        lock (gate)
        {
            var old = rows.FirstOrDefault(x => x.Name == r.Name);
            if (old != null && old.Score >= r.Score) return;
            rows.Remove(old);
            rows.Add(r);
            if (DataFile != null) File.WriteAllText(DataFile, Pipe());
        }
    }

    static string Pipe()
    {
        lock (gate)
            return string.Concat(rows.OrderByDescending(r => r.Score).Select(r => r.Name + "|" + r.Score + "|" + r.Rating + "|" + r.Ship + "|" + r.Date + "|" + r.Difficulty + "\n"));
    }

    static void Load()
    {
        if (DataFile == null || !File.Exists(DataFile)) return;
        foreach (var f in File.ReadAllLines(DataFile).Select(l => l.Split('|')).Where(f => f.Length == 6 && int.TryParse(f[1], out _)))
            rows.Add(new Row { Name = f[0], Score = int.Parse(f[1]), Rating = f[2], Ship = f[3], Date = f[4], Difficulty = f[5] });
    }
}
