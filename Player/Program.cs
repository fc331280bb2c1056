// The start: does the Unity player's part and no more. It runs the game's [RuntimeInitializeOnLoadMethod]
// hooks, puts AppLauncher on a GameObject as the first scene would, and runs frames through the stand-in's loop.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class Player
{
    const int DEFAULT_FRAMES = 300;

    static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : DEFAULT_FRAMES;
        Assembly game = typeof(TypeSafeEnum).Assembly;

        RunHooks(game, RuntimeInitializeLoadType.SubsystemRegistration);
        RunHooks(game, RuntimeInitializeLoadType.AfterAssembliesLoaded);
        RunHooks(game, RuntimeInitializeLoadType.BeforeSplashScreen);
        RunHooks(game, RuntimeInitializeLoadType.BeforeSceneLoad);
        Type launcher = game.GetType("AppLauncher");
        if (launcher == null)
        {
            Console.Error.WriteLine("AppLauncher is not in the build yet.");
            return 1;
        }
        new GameObject("AppLauncher").AddComponent(launcher);
        RunHooks(game, RuntimeInitializeLoadType.AfterSceneLoad);

        for (int i = 0; i < frames && !PlayerLoop.QuitRequested; i++)
            PlayerLoop.Step();
        PlayerLoop.SendApplicationQuit();
        Console.WriteLine("Ran " + Time.frameCount + " frames; " + PlayerLoop.Exceptions.Count + " script exceptions.");
        return 0;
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
