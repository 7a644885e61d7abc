using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CYDARIX;
using Example;

namespace Tests
{
    /// <summary>
    /// Starts the program's own scenes afresh and runs typed commands, returning what they printed.
    /// </summary>
    public static class Session
    {
        public static void Boot() => Capture(Scenes.Boot);

        public static string Run(params string[] commands) => Capture(() =>
        {
            foreach (var command in commands)
                Commands.Run(command);
        });

        public static string Capture(Action action)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// Every listener of the game's state event belongs to a live object: none outlives its scene.
        /// </summary>
        public static bool StateListenersLive() =>
            ((Delegate)typeof(GameManager).GetField(nameof(GameManager.OnAfterStateChanged), BindingFlags.Static | BindingFlags.NonPublic)
                .GetValue(null)).GetInvocationList().All(l => l.Target is UnityEngine.Object o && o);

        /// <summary>
        /// From the lobby into level 1 (or 2, after the unlock-everything button), then the centre on Bob (or Dan).
        /// </summary>
        public static void ToLevel(int level) => Run(level == 1
            ? new[] { "drag 150 -200", "wait 3" }
            : new[] { "drag 0 200", "wait 4", "drag -150 -400", "wait 4" });
    }
}
