using System;
using System.IO;
using Start;
using UnityEngine;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The game as the start runs it: the start's scenes, its frames and its typed commands, with
    /// what it prints captured and its saved data in a temporary folder.
    /// </summary>
    public sealed class Game : IDisposable
    {
        readonly StringWriter _output = new StringWriter();
        readonly TextWriter _console = Console.Out;
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public Game(int seed = 7)
        {
            Console.SetOut(_output);
            Engine.PersistentDataPath = DataPath;
            Engine.QuitRequested = false;
            UnityEngine.Random.InitState(seed);
            Input.SetAxis("Horizontal", 0f);
            Input.SetAxis("Vertical", 0f);
            Input.mousePosition = new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height / 2f, 0f);
            Scenes.Register();
            Engine.LoadScene("Main Menu");
            Engine.Frame();
        }

        public string Output => _output.ToString();

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Do(params string[] commands)
        {
            int from = _output.GetStringBuilder().Length;
            foreach (var c in commands) Commands.Execute(c);
            return Output.Substring(from);
        }

        public string Screen() => Commands.Screen();

        /// <summary>From the main menu into the level, until the ship has landed and the first offers show.</summary>
        public void Land(string planet = "Mars", string character = "Knight") =>
            Do("click Play", "click " + planet, "click Next", "click " + character, "click Start", "wait 4");

        /// <summary>Picks the last generation's first card.</summary>
        public void Pick(int card = 1) => Do("click Card " + card);

        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        public static GameObject Named(string name) => GameObject.Find(name) ?? GameObject.Find(name + "(Clone)");

        public void Dispose()
        {
            Console.SetOut(_console);
            if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        }
    }
}
