// Boots the game as the player does and drives it through the player's screen and finger.
using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    public static PlayerScreen Screen;

    /// <summary>A clean engine on a fresh device, the server's player and the settings of <paramref name="setup"/>, then the scene and 10 s of frames.</summary>
    public static void Boot(bool returning = false, Action setup = null, int frames = 600)
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Debug.Echo = false;
        GameServer.ReturningPlayer = returning;
        setup?.Invoke();
        Screen = new PlayerScreen();
        GameScene.Load();
        Engine.RunFrames(frames);
    }

    public static void Wait(int frames = 60) => Engine.RunFrames(frames);

    public static List<string> Lines() => Screen.Read();

    public static bool Shows(string fragment) => Lines().Any(line => line.Contains(fragment));

    /// <summary>Runs frames, a tenth of a second at a time, until the screen shows <paramref name="fragment"/> (at most <paramref name="frames"/>).</summary>
    public static void WaitFor(string fragment, int frames = 1200)
    {
        for (int i = 0; i < frames && !Shows(fragment); i += 6)
            Engine.RunFrames(6);
        AssertShows(fragment);
    }

    /// <summary>Fails with the screen's lines unless one of them holds <paramref name="fragment"/>.</summary>
    public static void AssertShows(string fragment)
    {
        var lines = Lines();
        Assert.True(lines.Any(line => line.Contains(fragment)), $"no \"{fragment}\" on screen:\n{string.Join("\n", lines)}");
    }

    /// <summary>Taps the first button whose line names <paramref name="fragment"/>, then waits a second.</summary>
    public static void Tap(string fragment)
    {
        var line = Lines().FirstOrDefault(l => l.Contains(" Button ") && l.Contains(fragment));
        Assert.True(line != null, $"no button {fragment} on screen:\n{string.Join("\n", Lines())}");
        Assert.True(Screen.Tap(int.Parse(line.Split(' ')[0])));
        Wait();
    }

    /// <summary>The actions of this type sent to the server (not the analytics events of the same name).</summary>
    public static int Actions(string type) => GameServer.Requests.Count(r => r.StartsWith("POST /api/action/") && r.Contains($"\"type\":\"{type}\""));

    /// <summary>The requests sent to the server whose text holds <paramref name="fragment"/>.</summary>
    public static int Sent(string fragment) => GameServer.Requests.Count(r => r.Contains(fragment));
}
