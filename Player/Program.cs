// The start: does the Unity player's part and no more. It runs the game's [RuntimeInitializeOnLoadMethod]
// hooks, puts AppLauncher on a GameObject as the first scene would, and runs frames through the stand-in's loop.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class Player
{
    const int DEFAULT_FRAMES = 300;

    static void Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : DEFAULT_FRAMES;
        Assembly game = typeof(AppLauncher).Assembly;

        RunHooks(game, RuntimeInitializeLoadType.SubsystemRegistration);
        RunHooks(game, RuntimeInitializeLoadType.AfterAssembliesLoaded);
        RunHooks(game, RuntimeInitializeLoadType.BeforeSplashScreen);
        RunHooks(game, RuntimeInitializeLoadType.BeforeSceneLoad);
        new GameObject("AppLauncher").AddComponent<AppLauncher>();
        RunHooks(game, RuntimeInitializeLoadType.AfterSceneLoad);

        for (int i = 0; i < frames && !PlayerLoop.QuitRequested; i++)
        {
            // The device's back key: Escape pressed on the console, when there is one.
            Input.SetKey(KeyCode.Escape, !Console.IsInputRedirected && Console.KeyAvailable && Console.ReadKey(true).Key == ConsoleKey.Escape);
            PlayerLoop.Step();
        }
        PlayerLoop.SendApplicationQuit();
        Console.WriteLine("Ran " + Time.frameCount + " frames; " + PlayerLoop.Exceptions.Count + " script exceptions.");
    }

    static void RunHooks(Assembly game, RuntimeInitializeLoadType when)
    {
        MethodInfo[] hooks = game.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == when)
            .ToArray();
        foreach (MethodInfo hook in hooks)
            hook.Invoke(null, null);
    }
}
