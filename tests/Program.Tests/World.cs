// Shared test set-up: a fresh world, save folder and game singletons for each test, stepped through the stand-in's loop.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "ProgramTests", Guid.NewGuid().ToString("N"));

    protected World()
    {
        PlayerLoop.Reset();
        ResetGameSingletons();
        // One save folder for the run (the game keeps paths it read once in statics), emptied before each test.
        if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
        Directory.CreateDirectory(SaveFolder);
        Application.persistentDataPath = SaveFolder;
        PlayerPrefs.DeleteAll();
        PlayerLoop.RethrowExceptions = true;
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        ResetGameSingletons();
    }

    /// <summary>Ends the app as a kill would and clears the world; the save folder stays for the next start.</summary>
    protected static void Restart()
    {
        PlayerLoop.SendApplicationQuit();
        PlayerLoop.Reset();
        ResetGameSingletons();
    }

    /// <summary>Hosts a component on a new GameObject, as a scene would.</summary>
    protected static T Host<T>(string name = null) where T : Component
    {
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }

    protected static void Frames(int count, float deltaTime = 1f / 30f)
    {
        PlayerLoop.Run(count, deltaTime);
    }

    protected static void Seconds(float seconds, float deltaTime = 1f / 30f)
    {
        PlayerLoop.Run(Mathf.CeilToInt(seconds / deltaTime), deltaTime);
    }

    /// <summary>Sets a serialized field as the scene file would.</summary>
    protected static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    protected static T Get<T>(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    // Plain C# singletons of the game (not scene objects) would live across tests: drop them.
    static void ResetGameSingletons()
    {
        foreach (Type t in typeof(TypeSafeEnum).Assembly.GetTypes())
        {
            if (t.IsGenericTypeDefinition || typeof(Component).IsAssignableFrom(t)) continue;
            foreach (string name in new[] { "m_Instance", "s_Instance", "instance", "_instance", "m_instance" })
            {
                FieldInfo f = t.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null || f.FieldType != t || f.IsInitOnly) continue;
                // Some of them null their static in a finalizer: keep the dropped one's from racing the next test's.
                object old = f.GetValue(null);
                if (old != null) GC.SuppressFinalize(old);
                f.SetValue(null, null);
            }
        }
    }
}
