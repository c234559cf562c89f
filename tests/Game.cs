// Test helper: starts the game as the example host does, plays its commands and reads what it prints.
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class Game
    {
        private readonly StringWriter _output = new();

        static Game() => Scenes.Register();

        protected Game()
        {
            Console.SetOut(_output);
            Scenes.Start();
        }

        protected string Output => _output.ToString();

        protected static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>Commands as typed to the example: press, release, point, click, wait.</summary>
        protected static void Play(params string[] commands)
        {
            foreach (var command in commands) Program.Run(command);
        }

        /// <summary>Loads the scene and runs its first frame.</summary>
        protected static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            Engine.Frame();
            Engine.Frame();
        }

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindFirstObjectByType<T>();

        protected static T[] FindAll<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None);

        protected static Transform Named(string name) => FindAll<Transform>().FirstOrDefault(t => t.name == name);
    }
}
