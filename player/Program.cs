// The start: the player. `Player --prefs FILE [--server URL]` builds the main scene, runs frames at the
// frame rate the game asks for and, between frames, the commands typed on standard input (README.md).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefs = Option(args, "--prefs");
            string server = Option(args, "--server") ?? "http://127.0.0.1:9080";
            // Without --prefs the usage line goes to standard error and the player exits with code
            // 2 before building anything.
            if (prefs == null)
            {
                Console.Error.WriteLine("usage: Player --prefs FILE [--server http://127.0.0.1:9080] [--set StandIn.Field=VALUE]...");
                return 2;
            }
            // Each pass looks for the next "--set" after the last one; a trailing "--set" with no
            // value ends the loop. Splitting on the first '=' only keeps later '=' in the value:
            // "FB.AppLinkUrl=a=b" sets "a=b". The first bad assignment exits with code 2.
            for (int i = Array.IndexOf(args, "--set"); i >= 0 && i + 1 < args.Length; i = Array.IndexOf(args, "--set", i + 1))
            {
                // As the set command, before the start (e.g. the link the app is opened with).
                string[] assignment = args[i + 1].Split(new[] { '=' }, 2);
                string error = assignment.Length == 2 ? Set(assignment[0], assignment[1]) : "--set StandIn.Field=VALUE";
                if (error != null)
                {
                    Console.Error.WriteLine(error);
                    return 2;
                }
            }

            Host.PlayerPrefsPath = prefs;
            MainScene.UseServer(server);
            PlayerPrefs.Save();

            // Console.ReadLine blocks, so lines are read on their own thread and queued for the
            // frame loop; CompleteAdding at end of input lets the loop see IsCompleted. As a
            // background thread it does not keep the process alive once Main returns.
            var commands = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.CompleteAdding();
            });
            reader.IsBackground = true;

            MainScene scene = MainScene.Build();
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            // nextFrame is in wall-clock seconds from the stopwatch, while waitUntil is in game
            // time (Time.time), set by the wait command.
            double nextFrame = 0;
            float waitUntil = 0f;
            bool running = true;
            while (running && !Host.QuitRequested)
            {
                // A positive target rate gives the frame length, e.g. 60 gives 1/60, about 0.0167
                // seconds; zero or less falls back to Host.DefaultFrameTime.
                float frameTime = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : Host.DefaultFrameTime;
                Host.RunFrame(frameTime);

                string command;
                // At most one command runs per frame, and none while game time is below waitUntil,
                // so frames keep running through a wait.
                if (Time.time >= waitUntil && commands.TryTake(out command))
                {
                    running = Run(scene, command.Trim(), ref waitUntil);
                }
                else if (commands.IsCompleted)
                {
                    // IsCompleted holds only once input has ended and every queued line has been
                    // taken.
                    running = false;
                }

                // The schedule advances one frame at a time but never lags the clock by more than
                // one frame, so after a stall the loop does not race to catch up: with frameTime
                // 0.02, nextFrame 1.00 and the clock at 1.50, nextFrame becomes max(1.02, 1.48) =
                // 1.48.
                nextFrame = Math.Max(nextFrame + frameTime, clock.Elapsed.TotalSeconds - frameTime);
                // Truncated to milliseconds; zero or negative means the frame is late and the next
                // one starts at once.
                int sleep = (int)((nextFrame - clock.Elapsed.TotalSeconds) * 1000);
                if (sleep > 0)
                {
                    Thread.Sleep(sleep);
                }
            }
            Host.Quit();
            return 0;
        }

        /// <summary>
        /// One command, between frames; false ends the player.
        /// </summary>
        private static bool Run(MainScene scene, string command, ref float waitUntil)
        {
            // At most three pieces: the verb, the first argument, and the rest of the line with
            // its spaces kept, so "press Type.Method a b" passes "a b" as the argument. Repeated
            // spaces are dropped.
            string[] words = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0] : string.Empty;
            string error = null;
            float seconds;
            // Blank lines are skipped without an echo.
            if (verb.Length == 0)
            {
                return true;
            }
            // Every command is echoed with "> " before its output; errors follow with "! ".
            Console.WriteLine("> " + command);
            switch (verb)
            {
                case "press":
                    error = words.Length > 1 ? scene.Press(words[1], words.Length > 2 ? words[2] : null) : "press Component.Method [arg]";
                    break;
                case "click":
                    // The path runs from where the second word starts to the end of the command,
                    // so a path containing spaces stays whole.
                    error = words.Length > 1 ? scene.Click(command.Substring(command.IndexOf(words[1], StringComparison.Ordinal))) : "click PATH";
                    break;
                case "key":
                    if (words.Length == 2 && (words[1] == "space" || words[1] == "escape"))
                    {
                        Host.PressKey(words[1] == "space" ? KeyCode.Space : KeyCode.Escape);
                    }
                    else
                    {
                        error = "key space|escape";
                    }
                    break;
                case "focus":
                    if (words.Length == 2 && (words[1] == "on" || words[1] == "off"))
                    {
                        Host.SetFocus(words[1] == "on");
                    }
                    else
                    {
                        error = "focus on|off";
                    }
                    break;
                case "wait":
                    if (words.Length == 2 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                    {
                        // A negative or zero number of seconds sets a deadline already reached, so
                        // the next command runs on the next frame.
                        waitUntil = Time.time + seconds;
                    }
                    else
                    {
                        error = "wait SECONDS";
                    }
                    break;
                case "show":
                    Console.WriteLine(scene.Show());
                    break;
                case "set":
                    // Unlike --set, the target and the value are separated by a space, and the
                    // value is the rest of the line.
                    error = words.Length > 2 ? Set(words[1], words[2]) : "set StandIn.Field VALUE";
                    break;
                case "quit":
                    return false;
                default:
                    error = "unknown command: " + command + " (press, click, key, focus, wait, show, set, quit)";
                    break;
            }
            if (error != null)
            {
                Console.WriteLine("! " + error);
            }
            return true;
        }

        /// <summary>
        /// What the world outside the game decides, told to a service stand-in through its public
        /// static field (e.g. FB.AppLinkUrl, the link the app is opened with); null when set, else
        /// why not.
        /// </summary>
        private static string Set(string target, string value)
        {
            int dot = target.LastIndexOf('.');
            // The type is matched by its simple name among the types of the assembly holding Host;
            // the first match is taken.
            Type type = dot > 0 ? typeof(Host).Assembly.GetTypes().FirstOrDefault(candidate => candidate.Name == target.Substring(0, dot)) : null;
            FieldInfo field = type != null ? type.GetField(target.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static) : null;
            // Only public static fields that are not readonly qualify, and none of a type in the
            // UnityEngine namespace.
            if (field == null || field.IsInitOnly || type.Namespace == "UnityEngine")
            {
                return "no stand-in field " + target;
            }
            try
            {
                // Enum values are parsed by name, ignoring case; the word null is passed on as a
                // null value, so it clears a reference field.
                field.SetValue(null, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value, true)
                    : Convert.ChangeType(value == "null" ? null : value, field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is ArgumentException)
            {
                return "\"" + value + "\" is not a " + field.FieldType.Name;
            }
            return null;
        }

        private static string Option(string[] args, string name)
        {
            int index = Array.IndexOf(args, name);
            // The value after the first occurrence of the option, or null when the option is
            // missing or is the last argument.
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
        }
    }
}
