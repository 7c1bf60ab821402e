using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The shared fixture: boots the game the way the host does, with the host's scene builders.
/// </summary>
public static class TestGame
{
    /// <summary>
    /// Loads Initialization and then the scene additively, running frames until the scene has
    /// started and its career is loaded. newCareer uses a fresh GAME_DATA_DIR (so a new career
    /// starts); false keeps the previous boot's folder, so its saves and settings load.
    /// </summary>
    public static void Boot(string scene, bool newCareer = true)
    {
        if (newCareer || string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_DIR")))
        {
            string folder = Path.Combine(Path.GetTempPath(), "jalnenia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
        }

        HostCommands.Paced = false;
        EngineLoop.Reset();
        Scenes.RegisterAll();
        if (!Program.Open(scene))
            throw new ArgumentException("No scene named " + scene);
    }

    /// <summary>Runs one typed host command and returns what it prints.</summary>
    public static string Run(string command)
    {
        return HostCommands.Run(command);
    }

    public static void Seconds(float seconds)
    {
        Program.RunFrames((int)Math.Round(seconds * Program.FramesPerSecond));
    }
}
