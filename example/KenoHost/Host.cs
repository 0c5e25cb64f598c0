// The host's loop and its typed commands, one a line:
//   <object> <method> [argument]   tap a button bound to that method (an argument naming an
//                                  active object is passed as that object); refused when that
//                                  button is disabled or not on screen, called as it is when no
//                                  button is bound to the method
//   toggle <object>                type <object> <text>      key escape
//   wait <seconds>                 show                      quit
// An object is named by its name, or by the end of its path ("Levels/7") where names repeat.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace KenoHost
{
    public static class Host
    {
        /// <summary>Sim seconds run after each command, so that answers and requests land.</summary>
        public const float SettleTime = 1f;

        public static void Main()
        {
            Launch();
            Console.WriteLine("Ready: type a command a line (show, wait <s>, toggle <object>, type <object> <text>, key escape, <object> <method> [argument]).");
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.WriteLine(Execute(line));
            }
        }

        /// <summary>Starts the game as the phone does: LoadingScene, then GameScene once loading ends.</summary>
        public static void Launch()
        {
            Scenes.Register();
            SceneManager.LoadScene("LoadingScene");
            Engine.RunUntil(() => Engine.CurrentScene == "GameScene", 60f);
            Engine.Run(SettleTime);
        }

        /// <summary>The active object of that name or path end ("Levels/7").</summary>
        public static GameObject Find(string path, bool includeInactive = false)
        {
            var parts = path.Split('/');
            return Engine.AllObjects().Reverse().FirstOrDefault(g => (includeInactive || g.activeInHierarchy) && PathEndsWith(g.transform, parts));
        }

        static bool PathEndsWith(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return true;
        }

        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        public static string Execute(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return string.Empty;
            string result;
            try
            {
                result = Command(words);
            }
            catch (Exception e)
            {
                // As in Unity, what a script throws is logged and the game goes on.
                Engine.Errors.Add(e);
                Console.Error.WriteLine(e);
                result = "error: " + e.Message;
            }
            if (words[0] != "show" && words[0] != "wait") Engine.Run(SettleTime);
            return result;
        }

        static string Command(string[] words)
        {
            switch (words[0])
            {
                case "show":
                    return Show();
                case "wait":
                    Engine.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                    return "ok";
                case "quit":
                    Engine.QuitRequested = true;
                    return "bye";
                case "key" when words.Length == 2 && words[1] == "escape":
                    Engine.PressKey(KeyCode.Escape);
                    return "ok";
                case "toggle" when words.Length >= 2:
                    var toggle = Find(string.Join(" ", words.Skip(1)))?.GetComponent<Toggle>();
                    if (toggle == null || !toggle.interactable) return "no toggle to click there";
                    toggle.isOn = !toggle.isOn;
                    return "ok";
                case "type" when words.Length >= 2:
                    var field = Find(words[1])?.GetComponent<InputField>();
                    if (field == null) return "no input field " + words[1];
                    field.text = string.Join(" ", words.Skip(2));
                    return "ok";
                default:
                    return Tap(words);
            }
        }

        /// <summary>The longest run of words naming an active object is the object, the next word the method.</summary>
        static string Tap(string[] words)
        {
            for (int n = words.Length - 1; n >= 1; n--)
            {
                string method = words[n], argument = string.Join(" ", words.Skip(n + 1));
                // A button that opens a panel is bound to the panel's SetActive.
                var target = Find(string.Join(" ", words.Take(n)), method == "SetActive");
                if (target == null) continue;
                // Where the scene binds buttons to the method, the tap goes through one, as on the phone.
                var buttons = Engine.AllObjects().Select(g => g.GetComponent<Button>()).Where(b => b != null && b.onClick.Binds(target, method)).ToList();
                if (buttons.Count > 0)
                {
                    var shown = buttons.Where(b => b.onClick.Binds(target, method, argument) && b.gameObject.activeInHierarchy).ToList();
                    var button = shown.FirstOrDefault(b => b.IsInteractable());
                    if (button == null) return shown.Count > 0 ? "button " + PathOf(shown[0].transform) + " is disabled" : "no button for " + string.Join(" ", words.Skip(n)) + " on screen";
                    button.onClick.Invoke();
                    return "ok";
                }
                foreach (var script in target.GetComponents<MonoBehaviour>().Cast<object>().Append(target))
                {
                    var info = Engine.FindMethod(script.GetType(), method);
                    if (info == null || !info.IsPublic) continue;
                    var parameters = info.GetParameters();
                    object[] args = new object[0];
                    if (parameters.Length == 1)
                    {
                        var type = parameters[0].ParameterType;
                        if (type == typeof(GameObject))
                        {
                            var go = Find(argument);
                            if (go == null) return "no active object " + argument;
                            args = new object[] { go };
                        }
                        else args = new[] { Convert.ChangeType(argument, type, System.Globalization.CultureInfo.InvariantCulture) };
                    }
                    Engine.Call(script, method, args);
                    return "ok";
                }
                return "no method " + method + " on " + target.name;
            }
            return "no active object named in: " + string.Join(" ", words);
        }

        /// <summary>Each active Text as path: text, and each Toggle that is on.</summary>
        public static string Show()
        {
            var lines = Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g =>
            {
                // A number's label is left out: its toggle shows it.
                var text = g.transform.parent?.GetComponent<Toggle>() == null ? g.GetComponent<Text>() : null;
                var toggle = g.GetComponent<Toggle>();
                return new[]
                {
                    text != null && text.enabled && !string.IsNullOrEmpty(text.text) ? PathOf(g.transform) + ": " + text.text : null,
                    toggle != null && toggle.isOn ? PathOf(g.transform) + " [on]" : null,
                };
            }).Where(l => l != null);
            return string.Join(Environment.NewLine, lines);
        }
    }
}
