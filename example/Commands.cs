// The typed commands: each becomes the input the player would give, then the frames run.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using CYDARIX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Commands
    {
        /// <summary>
        /// Runs one command line; false on quit.
        /// </summary>
        public static bool Run(string line)
        {
            var args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            float Arg(int i) => float.Parse(args[i], CultureInfo.InvariantCulture);
            try
            {
                switch (args.FirstOrDefault())
                {
                    case null:
                        break;
                    case "wait":
                        EngineHost.Run(Arg(1));
                        break;
                    case "drag":
                        var delta = new Vector2(Arg(1), Arg(2));
                        for (int i = 0; i <= 5; i++)
                            Frame(centre + delta * (i / 5f), true);
                        Frame(centre + delta, false);
                        break;
                    case "tap":
                        Frame(centre, true);
                        Frame(centre, false);
                        break;
                    case "key":
                        KeyboardCanvas.Instance.GetComponentsInChildren<KeyboardKey>()[(int)Arg(1) - 1].OnClicked();
                        EngineHost.Step();
                        break;
                    case "send":
                        KeyboardCanvas.Instance.OnSendButton();
                        EngineHost.Step();
                        break;
                    case "event":
                        LevelData.Instance.debugEvents[(int)Arg(1) - 1].ExecuteEvent();
                        EngineHost.Step();
                        break;
                    case "look":
                        Console.Write(Look());
                        break;
                    case "quit":
                        return false;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException)
            {
                Console.WriteLine($"cannot {line}: {e.Message}");
            }
            return true;
        }

        private static void Frame(Vector2 mouse, bool pressed)
        {
            EngineHost.SetMouse(mouse, pressed);
            EngineHost.Step();
        }

        /// <summary>
        /// A status line, then every visible renderer: its path, sprite or text, alpha and world position.
        /// </summary>
        public static string Look()
        {
            var cameraManager = CameraManager.Instance;
            var events = LevelData.Instance ? LevelData.Instance.debugEvents.Select(e => e.eventName) : Enumerable.Empty<string>();
            var text = new StringBuilder();
            text.AppendLine($"state={GameManager.Instance.State} centre={cameraManager.ScreenCenterWorldPos} " +
                $"npc={(cameraManager.currentNpc ? cameraManager.currentNpc.name : "-")} keyboard={(KeyboardCanvas.Instance.isOpen ? "open" : "closed")} " +
                $"stack=[{string.Join(", ", ParserManager.Instance.ParsingStack.Select(r => r.Name))}] events=[{string.Join(", ", events)}] " +
                $"maxLevel={GameManager.Instance.MaxLevel}");
            foreach (var c in Object.FindObjectsOfType<Component>())
            {
                var shown = c switch
                {
                    SpriteRenderer s when s.enabled => (s.sprite ? s.sprite.name : "-", s.color.a),
                    Image i when i.enabled => (i.sprite ? i.sprite.name : "-", i.color.a),
                    TMP_Text t when t.enabled => ($"\"{t.text}\"", t.color.a),
                    MeshRenderer m when m.enabled => ("mesh", m.material.color.a),
                    LineRenderer l when l.enabled => ($"line {l.GetPosition(0)} {l.GetPosition(1)}", 1f),
                    _ => default
                };
                if (shown.Item1 != null)
                    text.AppendLine($"  {Path(c.transform)} {shown.Item1} a={shown.Item2.ToString("0.00", CultureInfo.InvariantCulture)} at {c.transform.position}");
            }
            return text.ToString();
        }

        private static string Path(Transform t) => t.parent ? Path(t.parent) + "/" + t.name : t.name;
    }
}
