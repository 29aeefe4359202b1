// Stands in for the engine starting the game on a phone: the save folder, the scene, then the player's commands one a line.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] Args)
    {
        Engine.Reset();
        Application.persistentDataPath = Args.Length > 0 ? Args[0] : Directory.GetCurrentDirectory();
        Directory.CreateDirectory(Application.persistentDataPath);
        Scene.Build();
        string Line;
        while (!Application.HasQuit && (Line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected && Line.Trim().Length > 0)
            {
                Console.WriteLine("> " + Line.Trim());
            }
            string Output = Game.Execute(Line);
            if (Output.Length > 0)
            {
                Console.WriteLine(Output);
            }
        }
    }
}
