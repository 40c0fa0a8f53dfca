/*
 * Gives each xunit test a fresh game world on the stub Host. The constructor starts a GameServer
 * on a free port, points the environment at it, and resets PlayerPrefs and the Modules statics.
 * Start builds the scene and runs one frame. Dispose runs a frame so the queued destroy happens,
 * closes the server and resets the statics again. Tests drive the game through Do, read the scene
 * through Find, Part and Row, and call the server directly through Ask, Post and Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Modules' statics are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a server of its own on a free loopback port, GAME_SERVER pointed at it, empty
/// PlayerPrefs, its device id and Modules' statics as at launch; Start builds the example's scene.
/// </summary>
public abstract class GameTest : IDisposable
{
    static readonly string[] linkNames = { "linkGetMyScore", "linkGetScores", "linkPostScore", "linkPostAvatar", "linkGetAvatar" };
    /// <summary>
    /// Read once, when GameTest is first used and before any test has changed the links.
    /// </summary>
    static readonly Dictionary<string, object> launch = linkNames.ToDictionary(n => n, n => Static(n).GetValue(null));
    static readonly HttpClient client = new HttpClient();

    readonly HttpListener server;
    protected readonly string serverUrl;
    protected GameObject scene;

    protected GameTest()
    {
        // Binding port 0 lets the operating system pick a free port. Stopping the probe releases
        // that port for the server.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = GameServer.Start(port);
        serverUrl = "http://127.0.0.1:" + port + "/GameServer/";
        Environment.SetEnvironmentVariable("GAME_SERVER", serverUrl);
        Environment.SetEnvironmentVariable("DEVICE_ID", "me");
        Environment.SetEnvironmentVariable("PLAYER_PREFS", Path.Combine(Path.GetTempPath(), "prefs-tests.txt"));
        // This replaces the in-memory table, so a prefs file left by an earlier test is never read
        // back.
        PlayerPrefs.DeleteAll();
        PutBackModules();
    }

    // Modules' statics as at launch, the links pointed at GAME_SERVER.
    static void PutBackModules()
    {
        // Every name here must be a field of Modules; otherwise Static gives null and SetValue
        // throws.
        foreach (var (name, value) in launch.Concat(new Dictionary<string, object>
        {
            ["firstTime"] = true, ["firstTimeBadge"] = true, ["endProcess"] = false, ["countPlayWow"] = 0, ["typeReward"] = 0,
            ["xSpeed"] = 1, ["imageAvatar"] = null, ["TotalFruit"] = 0, ["countTimeInterAd"] = 0
        })) Static(name).SetValue(null, value);
        Scene.PointLinks();
    }

    static FieldInfo Static(string name) => typeof(Modules).GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

    protected void Start()
    {
        scene = Scene.Build();
        // This frame sends Start, then Update, to each running script before the test acts.
        Host.Frame();
    }

    public void Dispose()
    {
        if (scene != null) UnityEngine.Object.Destroy(scene);
        // Destroy only queues the scene; this frame removes it and its timers from GameObject.all.
        Host.Frame();
        server.Close();
        PutBackModules();
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands) Program.Execute(command);
    }

    protected static GameObject Find(string name) => GameObject.Find(name);
    protected static bool Shown(string name) => GameObject.Find(name) != null;
    protected static T Part<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Each path segment names a direct child. A missing one gives null, and the next step throws.
    /// </summary>
    protected static T Part<T>(Transform under, string path) => path.Split('/').Aggregate(under, (t, n) => t.Find(n)).GetComponent<T>();
    protected static string TextOf(string name) => Part<Text>(name).text;
    protected static string SpriteOf(string name) => Part<Image>(name).sprite.name;
    /// <summary>
    /// Child 0 is skipped, so Row("x", 0) is child 1.
    /// </summary>
    protected static Transform Row(string tier, int row) => Find(tier).transform.GetChild(row + 1);

    // A request of the test's own, fields as "name=value".
    protected string Ask(string endpoint, params string[] fields) =>
        client.PostAsync(serverUrl + endpoint, new FormUrlEncodedContent(fields.Select(f => f.Split('=')).ToDictionary(f => f[0], f => f[1])))
            .Result.Content.ReadAsStringAsync().Result;

    protected string Post(string device, string name, int score, int avatar = 1) =>
        Ask("PostScore.php", "idDevice=" + device, "name=" + name, "score=" + score, "weapon=1", "indexAvatar=" + avatar);

    protected HttpResponseMessage Get(string path) => client.GetAsync(serverUrl + path).Result;

    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // The console is restored even when the action throws, and the exception still propagates.
        try { action(); } finally { Console.SetOut(console); }
        return output.ToString();
    }

    protected static string Image(int width, int height)
    {
        string path = Path.Combine(Path.GetTempPath(), "picked-" + width + "x" + height + ".jpg");
        // A new texture's pixels are all default Color. The same size reuses and overwrites the
        // same file.
        File.WriteAllBytes(path, new Texture2D(width, height).EncodeToJPG());
        return path;
    }
}
