using System;
using UnityEngine;

/// <summary>
/// Starts the game as the engine would: loads the scene, runs a few frames and prints what the
/// screen shows (the main menu).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Engine.Reset();
        HiveScene.Load();
        Engine.Frames(3);
        Console.WriteLine(Engine.Dump());
    }
}
