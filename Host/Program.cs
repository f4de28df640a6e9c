using System;
using System.Globalization;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: builds the scene as the engine would load it, then reads commands from standard
    /// input, one a line, runs the frames they need and prints what each did.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            SceneBuilder scene = SceneBuilder.Build();
            Console.WriteLine("scene built: " + string.Join(", ", scene.RootNames()));
            Engine.Frames(2);
            Commands commands = new Commands(scene, Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (!commands.Run(line))
                {
                    break;
                }
            }
            Engine.ApplicationQuit();
            PlayerPrefs.Save();
            return 0;
        }
    }
}
