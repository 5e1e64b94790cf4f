using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Start
{
    /// <summary>
    /// Passes on the player's typed commands, one a line: click, slide, key, move, mouse, wait and
    /// screen.
    /// </summary>
    public static class Commands
    {
        public const string Help =
            "commands: click NAME [N] | slide NAME VALUE | key escape | move X Y | mouse X Y | wait SECONDS | screen";

        public static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            Console.WriteLine("> " + line);
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var args = words.Skip(1).ToArray();
            switch (words[0].ToLowerInvariant())
            {
                case "click":
                    Click(args);
                    break;
                case "slide" when args.Length >= 2:
                    Slide(string.Join(" ", args.Take(args.Length - 1)), Number(args[args.Length - 1]));
                    break;
                case "key" when args.Length == 1:
                    InputAction.Press(args[0].ToLowerInvariant());
                    Engine.Frame();
                    break;
                case "move" when args.Length == 2:
                    Input.SetAxis("Horizontal", Mathf.Clamp(Number(args[0]), -1f, 1f));
                    Input.SetAxis("Vertical", Mathf.Clamp(Number(args[1]), -1f, 1f));
                    break;
                case "mouse" when args.Length == 2:
                    Input.mousePosition = new Vector3(Number(args[0]), Number(args[1]), 0f);
                    break;
                case "wait" when args.Length == 1:
                    Engine.Run(Number(args[0]));
                    break;
                case "screen":
                    Console.Write(Screen());
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>Names as the screen shows them, without the "(Clone)" that Instantiate adds.</summary>
        static string Label(GameObject go) => go.name.Replace("(Clone)", "");

        static void Click(string[] args)
        {
            int number = 1;
            if (args.Length > 1 && int.TryParse(args[args.Length - 1], out var n))
            {
                number = n;
                args = args.Take(args.Length - 1).ToArray();
            }
            string name = string.Join(" ", args);
            var buttons = Object.FindObjectsOfType<Button>().Where(b => Label(b.gameObject) == name).ToArray();
            if (number < 1 || number > buttons.Length || !buttons[number - 1].interactable || !buttons[number - 1].enabled)
            {
                Console.WriteLine($"Button '{name}' {number} can't be clicked.");
                return;
            }
            buttons[number - 1].onClick.Invoke();
            Engine.Frame();
        }

        static void Slide(string name, float value)
        {
            var slider = Object.FindObjectsOfType<Slider>().FirstOrDefault(s => Label(s.gameObject) == name);
            if (slider == null)
            {
                Console.WriteLine($"Slider '{name}' isn't on the screen.");
                return;
            }
            slider.value = value;
            Engine.Frame();
        }

        static string Colour(Color c)
        {
            var names = new[] { ("red", Color.red), ("green", Color.green), ("blue", Color.blue), ("yellow", Color.yellow), ("black", Color.black) };
            foreach (var (name, named) in names)
                if (Mathf.Abs(c.r - named.r) + Mathf.Abs(c.g - named.g) + Mathf.Abs(c.b - named.b) < 0.1f) return " " + name;
            return c.r + c.g + c.b > 2.9f ? "" : $" ({c.r:F2}, {c.g:F2}, {c.b:F2})";
        }

        /// <summary>What the screen shows: menus, texts, sliders, buttons, and the world in view.</summary>
        public static string Screen()
        {
            var text = new System.Text.StringBuilder();
            text.AppendLine($"scene: {Engine.ActiveScene}");
            foreach (var menu in Object.FindObjectsOfType<MenuManager>())
                if (menu.ActiveUI) text.AppendLine($"menu: {Label(menu.ActiveUI)}");
            foreach (var t in Object.FindObjectsOfType<TMP_Text>())
                if (t.GetComponentInParent<Button>() == null && t.GetComponentInParent<CanvasGroup>()?.alpha != 0f && t.text.Length > 0)
                    text.AppendLine("text: " + t.text.TrimEnd('\n').Replace("\n", " | "));
            foreach (var s in Object.FindObjectsOfType<Slider>())
                text.AppendLine($"slider: {Label(s.gameObject)} = {s.value.ToString("0.###", CultureInfo.InvariantCulture)}");
            var buttons = Object.FindObjectsOfType<Button>();
            foreach (var b in buttons)
            {
                int number = buttons.Where(o => Label(o.gameObject) == Label(b.gameObject)).ToList().IndexOf(b) + 1;
                string caption = b.GetComponentInChildren<TMP_Text>()?.text ?? "";
                text.AppendLine($"button: {Label(b.gameObject)} {number} [{(b.interactable ? "clickable" : "not clickable")}] {caption.Replace("\n", " | ")}");
            }
            var cam = Camera.main;
            if (cam != null)
            {
                Vector3 c = cam.transform.position;
                text.AppendLine($"view centre: ({c.x:F1}, {c.y:F1})");
                foreach (var r in Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.enabled && r.isVisible))
                {
                    Vector3 p = r.transform.position;
                    text.AppendLine($"sees: {Label(r.transform.root.gameObject)}/{Label(r.gameObject)} at ({p.x:F1}, {p.y:F1}){Colour(r.color)}");
                }
            }
            return text.ToString();
        }
    }
}
