using System;
using System.IO;
using UnityEngine;

// Each test starts as a first launch: its own profile and preferences folder, a repeatable Random,
// the host's scenes registered; the log is kept to be read.
public abstract class GameTest
{
    readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        // A new temporary folder as XDG_CONFIG_HOME per test keeps profiles and prefs from leaking
        // between tests; the profile test asserts the profile lands under it.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("tonks").FullName);
        UnityEngine.Random.InitState(1);
        // This is captured before any scene runs, so every message the game prints ends up in Log
        // for the assertions.
        Console.SetOut(log);
        Host.Scenes.Register();
    }

    protected string Log { get { return log.ToString(); } }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Program.Run(command);
        }
    }

    protected static GameObject Find(string path) { return Host.Program.Find(path); }

    protected static T Get<T>(string path) { return Find(path).GetComponent<T>(); }
}
