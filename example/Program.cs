// The host's part: starts the game at MainMenu, plays the keyboard and mouse from commands typed one a line on
// standard input, and prints what the screen shows. It stops at the end of its input or after [quit].
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Scenes.Register();
            Scenes.Start();
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Run(line);
            }
        }

        /// <summary>press PATH, release PATH, point X Y, click NAME, wait SECONDS or show; # starts a comment.</summary>
        public static void Run(string line)
        {
            var words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "press":
                    InputSystem.Press(words[1]);
                    break;
                case "release":
                    InputSystem.Release(words[1]);
                    break;
                case "point":
                    InputSystem.Point(Number(words[1]), Number(words[2]));
                    break;
                case "click":
                    var button = UnityEngine.Object.FindObjectsByType<Button>(FindObjectsSortMode.None).FirstOrDefault(b => b.name == words[1]);
                    if (button) button.onClick.Invoke();
                    else Console.WriteLine($"no active button {words[1]}");
                    break;
                case "wait":
                    Engine.Run(Number(words[1]));
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine($"unknown command {words[0]}: press, release, point, click, wait or show");
                    break;
            }
        }

        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        /// <summary>The scene's name and the time, then each active object with its position and a Slider's value.</summary>
        private static void Show()
        {
            Console.WriteLine($"{SceneManager.GetActiveScene().name} at {Time.time:0.00} s");
            foreach (var transform in UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None))
            {
                var slider = transform.GetComponent<Slider>();
                Console.WriteLine($"  {transform.name} {transform.position}{(slider ? $" value {slider.value:0.00}" : "")}");
            }
        }
    }
}
