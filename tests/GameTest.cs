// Test helper: each test starts on a fresh engine stand-in, with PlayerPrefs in a new temporary
// folder and the game's data in a copy of the built Assets/ (tests never write into the repository).
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string temp = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Reset();
        FreshStatics.Reset();
        var assets = Path.Combine(temp, "Assets");
        CopyTree(Path.Combine(AppContext.BaseDirectory, "Assets"), assets);
        CopyTree(Path.Combine(AppContext.BaseDirectory, "ProjectSettings"), Path.Combine(temp, "ProjectSettings"));
        Host.Configure(dataPath: assets, persistentDataPath: Path.Combine(temp, "persistent"), width: 1080, height: 1920, platform: RuntimePlatform.LinuxPlayer);
        Scenes.Register();
    }

    static void CopyTree(string from, string to)
    {
        Directory.CreateDirectory(to);
        if (!Directory.Exists(from)) return;
        foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(dir.Replace(from, to));
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(file, file.Replace(from, to));
    }

    public void Dispose()
    {
        Host.Reset();
        try { Directory.Delete(temp, true); } catch (IOException) { }
    }
}
