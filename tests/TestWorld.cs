using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine for each test: an empty data folder and the Resources folder the game ships.
/// </summary>
public abstract class TestWorld : IDisposable
{
    protected readonly string dataPath;

    protected TestWorld()
    {
        Engine.Reset();
        dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Engine.Setup(dataPath, Path.Combine(AppContext.BaseDirectory, "Resources"));
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
