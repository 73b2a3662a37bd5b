using System;
using System.Collections.Generic;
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

    /// <summary>
    /// The exceptions the game logs while <paramref name="play"/> runs, each with its stack.
    /// </summary>
    protected static List<string> ExceptionsDuring(Action play)
    {
        var exceptions = new List<string>();
        Application.LogCallback log = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message + "\n" + stack); };
        Application.logMessageReceived += log;
        try { play(); }
        finally { Application.logMessageReceived -= log; }
        return exceptions;
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
