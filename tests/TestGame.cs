using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using LitJson;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh start of the game: an empty scene, its own persistent folder, copies of the resources and of the
// server's sample folder pointed at a free port on 127.0.0.1, and the log captured.
public sealed class TestGame : IDisposable
{
    public readonly string folder = Directory.CreateTempSubdirectory().FullName;
    public readonly int port;
    private readonly StringWriter mLog = new StringWriter();
    private readonly TextWriter mConsole = Console.Out;
    private Server mServer;

    public TestGame()
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();

        Engine.Reset();
        Engine.persistentDataPath = Path.Combine(folder, "persistent");
        Engine.resourcesPath = Copy("Resources");
        Copy("www");
        LoadConfig.initSuccessed = false;
        Console.SetOut(TextWriter.Synchronized(mLog));
    }

    public string log
    {
        get { return mLog.ToString(); }
    }

    string Copy(string name)
    {
        string from = Path.Combine(AppContext.BaseDirectory, name);
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(folder, name, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            if (file.EndsWith(".txt") || file.EndsWith(".json"))
                File.WriteAllText(to, File.ReadAllText(file).Replace(Server.DefaultPort.ToString(), port.ToString()));
            else
                File.Copy(file, to);
        }
        return Path.Combine(folder, name);
    }

    // Sets a key of a JSON file in the copies; null removes it.
    public void Set(string file, string key, string value)
    {
        string path = Path.Combine(folder, file);
        JsonData json = JsonMapper.ToObject(File.ReadAllText(path));
        if (value == null)
            ((System.Collections.IDictionary)json).Remove(key);
        else
            json[key] = value;
        File.WriteAllText(path, json.ToJson());
    }

    public void Serve()
    {
        mServer = new Server(Path.Combine(folder, "www"), port);
    }

    // The start scene with LoadConfig.Init running, until start-up succeeds or an alert shows.
    public StartUI RunStart()
    {
        StartUI ui = StartScene.Build();
        ui.StartCoroutine(LoadConfig.Init());
        Engine.RunUntil(() => LoadConfig.initSuccessed || ui.mAlart.activeSelf, 40);
        return ui;
    }

    public void Dispose()
    {
        Console.SetOut(mConsole);
        if (mServer != null)
            mServer.Stop();
        Directory.Delete(folder, true);
    }
}
