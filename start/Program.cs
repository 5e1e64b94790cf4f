using System;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The host's part: registers the scenes, loads "Main Menu" and passes on the player's commands
    /// from standard input until it ends or the game quits.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Scenes.Register();
            Engine.LoadScene("Main Menu");
            Engine.Frame();
            Console.WriteLine(Commands.Help);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
                Commands.Execute(line);
        }
    }
}
