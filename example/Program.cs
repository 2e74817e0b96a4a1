using System;
using UnityEngine;

/// <summary>
/// Starts the level and runs it on typed input: one line a step, a count of frames and the inputs
/// held for them. After each line it prints what the screen shows.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Level level = Level.Build();
        Console.WriteLine("Each line: a count of frames (0.02 s each), then the inputs held for them:");
        Console.WriteLine("left right up down fire1 fire2 cancel escape r, or resume, quit for the pause menu.");
        Console.WriteLine(level.Screen());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                if (!int.TryParse(words[0], out int frames) || frames < 0)
                    throw new ArgumentException("a line starts with a count of frames");
                level.Run(frames, words[1..]);
            }
            catch (ArgumentException e)
            {
                Console.WriteLine("? " + e.Message);
                continue;
            }
            Console.WriteLine(level.Screen());

            if (Engine.SceneRequested != null)
            {
                Console.WriteLine("scene requested: " + Engine.SceneRequested);
                return;
            }
            if (Engine.QuitRequested)
            {
                Console.WriteLine("quit");
                return;
            }
        }
    }
}
