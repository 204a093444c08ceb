using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base of every test: a fresh engine with GameScene registered as the host registers it, and the
/// printed lines captured in Log.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();

    protected GameTest()
    {
        Driver.Reset();
        Driver.Output = Log.Add;
        GameScene.Register();
        UnityEngine.Random.InitState(1);
    }

    public void Dispose()
    {
        Driver.Reset();
        Driver.Output = Console.WriteLine;
    }

    /// <summary>
    /// Loads GameScene as the host does at its start.
    /// </summary>
    protected static void LoadGame()
    {
        Driver.LoadScene(GameScene.Name);
        Driver.Frame();
    }

    /// <summary>
    /// The host's lookup: the first active object whose path ends with the given names and that
    /// has the component.
    /// </summary>
    protected static T Find<T>(string path) where T : Component => Program.Find<T>(path);

    protected static void Click(string path)
    {
        Assert.True(Driver.Click(Find<Button>(path)), path + " is not clickable");
        Driver.Frame();
    }

    protected bool Logged(string text) => Log.Any(l => l.Contains(text));
}
