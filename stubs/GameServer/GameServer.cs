// Stand-in for the game's leaderboard server (not to be had here): answers the endpoints that
// Modules calls, by the last part of their path, keeping the players and avatars in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

public class GameServer
{
    class Player { public int id; public string name, weapon, indexAvatar, idDevice; public int score; }

    readonly List<Player> players = new List<Player>();
    readonly Dictionary<string, byte[]> avatars = new Dictionary<string, byte[]>();

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        Start(port);
        Console.WriteLine("Game server on http://127.0.0.1:" + port + "/GameServer/");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Listens on 127.0.0.1 at the port and answers one request at a time on a thread of its own.
    /// </summary>
    public static HttpListener Start(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        var server = new GameServer();
        new Thread(() =>
        {
            while (listener.IsListening)
                try { server.Answer(listener.GetContext()); }
                catch (Exception e) { if (listener.IsListening) Console.WriteLine(e.Message); }
        }) { IsBackground = true }.Start();
        return listener;
    }

    void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        string endpoint = path.Substring(path.LastIndexOf('/') + 1);
        var form = new Dictionary<string, string>();
        byte[] upload = null;
        string uploadName = null;
        if (context.Request.HasEntityBody)
        {
            string type = context.Request.ContentType ?? "";
            if (type.StartsWith("multipart/"))
            {
                var reader = new MultipartReader(HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(type).Boundary).Value, context.Request.InputStream);
                for (MultipartSection section; (section = reader.ReadNextSectionAsync().Result) != null;)
                {
                    var disposition = ContentDispositionHeaderValue.Parse(section.ContentDisposition);
                    string name = HeaderUtilities.RemoveQuotes(disposition.Name).Value;
                    var bytes = new MemoryStream();
                    section.Body.CopyTo(bytes);
                    if (name == "fileUpload")
                    {
                        upload = bytes.ToArray();
                        uploadName = HeaderUtilities.RemoveQuotes(disposition.FileName).Value;
                    }
                    else form[name] = Encoding.UTF8.GetString(bytes.ToArray());
                }
            }
            else
                foreach (var field in new FormReader(new StreamReader(context.Request.InputStream).ReadToEnd()).ReadForm())
                    form[field.Key] = field.Value;
        }

        int status = 200;
        byte[] reply;
        lock (players)
        {
            if (path.Contains("/avatars/"))
            {
                if (!avatars.TryGetValue(endpoint, out reply)) status = 404;
            }
            else reply = endpoint switch
            {
                "PostScore.php" => Text(PostScore(form)),
                "GetScore.php" => Text(GetScore(form)),
                "GetMyScore.php" => Text(GetMyScore(form)),
                "UpAvatar.php" => Text(UpAvatar(uploadName, upload)),
                _ => null
            };
            if (reply == null)
            {
                status = 404;
                reply = Text("Not found");
            }
        }
        context.Response.StatusCode = status;
        context.Response.OutputStream.Write(reply);
        context.Response.Close();
    }

    static byte[] Text(string text) => Encoding.UTF8.GetBytes(text);

    static string Field(Dictionary<string, string> form, string key) => form.TryGetValue(key, out string value) ? value : null;

    // Highest score first; on a tie, the player who posted first.
    IEnumerable<Player> Ranked() => players.OrderByDescending(p => p.score).ThenBy(p => p.id);

    string PostScore(Dictionary<string, string> form)
    {
        string idDevice = Field(form, "idDevice");
        if (string.IsNullOrEmpty(idDevice)) return "No idDevice";
        Player player = players.FirstOrDefault(p => p.idDevice == idDevice);
        if (player == null) players.Add(player = new Player { id = players.Count + 1, idDevice = idDevice });
        player.name = Field(form, "name") ?? "NoName";
        player.score = int.TryParse(Field(form, "score"), out int score) ? score : 0;
        player.weapon = Field(form, "weapon") ?? "0";
        player.indexAvatar = Field(form, "indexAvatar") ?? "1";
        return "Done";
    }

    // minScore <= score < maxScore, at most limit players, a line each.
    string GetScore(Dictionary<string, string> form)
    {
        int min = int.TryParse(Field(form, "minScore"), out int minScore) ? minScore : int.MinValue;
        int max = int.TryParse(Field(form, "maxScore"), out int maxScore) ? maxScore : int.MaxValue;
        int limit = int.TryParse(Field(form, "limit"), out int l) ? l : int.MaxValue;
        var lines = Ranked().Where(p => p.score >= min && p.score < max).Take(limit)
            .Select(p => string.Join(";", p.id, p.name, p.score, p.weapon, p.indexAvatar, p.idDevice) + "\n").ToList();
        return lines.Count == 0 ? "null" : string.Concat(lines);
    }

    string GetMyScore(Dictionary<string, string> form)
    {
        List<Player> ranked = Ranked().ToList();
        int index = ranked.FindIndex(p => p.idDevice == Field(form, "idDevice"));
        if (index < 0) return "null";
        Player player = ranked[index];
        return string.Join(";", player.id, player.name, player.score, index + 1, player.indexAvatar);
    }

    string UpAvatar(string fileName, byte[] bytes)
    {
        if (fileName == null) return "No fileUpload";
        avatars[fileName] = bytes;
        return "Done";
    }
}
