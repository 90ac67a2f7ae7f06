/*
 * Drives the game from standard input. Main seeds Random when asked, has Scene.Build create the
 * objects, calls Engine.Load, then hands each typed line to Run, which picks a command by its
 * first word. Input commands write into the static Input fields (mouse flags and position, key
 * sets, axes) and then call Frames, which advances the game one fixed Engine.Step at a time. A
 * command's effect therefore shows only through the frames it runs. Show and Inspect only read
 * Engine.objects and components by reflection, and step no frames.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads the scene, runs frames at 60 per second and turns typed lines into a player's
/// input. An optional argument seeds Random, so that a run can be repeated.
/// </summary>
public static class Host
{
    /// <summary>
    /// The fixed step every frame uses; wait and hold turn seconds into frames by dividing by it,
    /// so 0.5 seconds is 30 frames.
    /// </summary>
    const float Frame = 1 / 60f;

    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            // A seed that is not an integer makes int.Parse throw here, outside the loop's catch,
            // which ends the program.
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }
        Scene.Build();
        Engine.Load();
        // Steps 0.1 / (1/60) = 6 frames before the first prompt, so the scene has already run when
        // commands begin.
        Run("wait 0.1");
        Console.WriteLine("Commands: click NAME, tap, swipe up|down|left|right, key NAME, hold NAME SECONDS, axis NAME VALUE, call Component.Method [args], wait SECONDS, show, inspect NAME");
        string line;
        // Ends at the end of input, when ReadLine gives null, or once a frame has set
        // Application.quitRequested.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // Any exception from a command, such as a missing word or a bad number or key
                // name, is reported here and the loop reads on.
                Console.WriteLine("Can't do '" + line.Trim() + "': " + e.Message);
            }
        }
    }

    public static void Run(string line)
    {
        // RemoveEmptyEntries keeps repeated spaces from making empty words; only spaces separate
        // words, not tabs.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // The whole text after the command word, inner spaces kept, so "click Remove Ads" passes
        // "Remove Ads" to Click.
        var rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "click":
                Click(rest);
                break;
            case "tap":
                Gesture(Vector3.zero);
                break;
            case "swipe":
                var directions = new[] { "up", "down", "left", "right" };
                var vectors = new[] { Vector3.up, Vector3.down, Vector3.left, Vector3.right };
                // An unknown direction gives IndexOf -1 and an index exception. The 300 units of
                // movement are spread by Gesture over three frames of 100 each.
                Gesture(vectors[Array.IndexOf(directions, words[1])] * 300);
                break;
            case "key":
                // Case is ignored, so "key space" gives KeyCode.Space; it is held for a single
                // frame.
                Hold(Enum.Parse<KeyCode>(rest, true), Frame);
                break;
            case "hold":
                // Math.Max in Hold keeps this at least one frame, even for "hold X 0".
                Hold(Enum.Parse<KeyCode>(words[1], true), Number(words[2]));
                break;
            case "axis":
                // The value stays in Input.axes until set again; no frame is stepped.
                Input.axes[words[1]] = Number(words[2]);
                break;
            case "call":
                Call(words[1], words.Skip(2).ToArray());
                break;
            case "wait":
                // Rounded to whole frames: "wait 0.01" is 0.6 frames and runs 1; a negative time
                // runs none.
                Frames((int)Math.Round(Number(words[1]) / Frame));
                break;
            case "show":
                Show();
                break;
            case "inspect":
                Inspect(rest);
                break;
            default:
                Console.WriteLine("Unknown command: " + line.Trim());
                break;
        }
    }

    static float Number(string text)
    {
        // Invariant culture, so "0.5" parses with a dot whatever the machine's locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static void Frames(int count)
    {
        for (var i = 0; i < count && !Application.quitRequested; i++)
        {
            Engine.Step(Frame);
        }
    }

    // Presses a button as a touch would: only an active, interactable one.
    static void Click(string name)
    {
        // Takes the first active object of that name that has a Button; same-named objects without
        // one are skipped.
        var button = Engine.objects.Where(o => o.name == name && o.activeInHierarchy).Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (button == null || !button.interactable)
        {
            Console.WriteLine("No button '" + name + "' to click");
            return;
        }
        // Runs the actions in the order Scene wired them, so Select runs OnSelectButtonClicked
        // before CloseShop, then one frame passes.
        button.onClick.ForEach(call => call());
        Frames(1);
    }

    // A press where the mouse is, a move over three frames, then the release.
    static void Gesture(Vector3 movement)
    {
        // Five frames in all: the press, three moves, the release. With a zero movement (tap)
        // press and release are at one point, and GameManager moves the player on the mouse-up.
        Input.mouseDown = Input.mouseHeld = true;
        Frames(1);
        for (var i = 0; i < 3; i++)
        {
            Input.mousePosition += movement / 3;
            Frames(1);
        }
        Input.mouseUp = true;
        Input.mouseHeld = false;
        Frames(1);
    }

    static void Hold(KeyCode key, float seconds)
    {
        Input.keysDown.Add(key);
        Input.keysHeld.Add(key);
        Frames(Math.Max(1, (int)Math.Round(seconds / Frame)));
        // Only keysHeld is taken away here; the key counts as held for every frame stepped above.
        Input.keysHeld.Remove(key);
    }

    // Calls a public method of the scene's component, as another script would.
    static void Call(string target, string[] args)
    {
        var names = target.Split('.');
        // Matches the component by its type's simple name only, on the first active object that
        // has one; a target without a dot throws on names[1].
        var component = Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Component>()).FirstOrDefault(c => c.GetType().Name == names[0]);
        // Overloads are told apart by argument count alone; the first method with that count wins.
        var method = component == null ? null : component.GetType().GetMethods().FirstOrDefault(m => m.Name == names[1] && m.GetParameters().Length == args.Length);
        if (method == null)
        {
            Console.WriteLine("No method " + target + " with " + args.Length + " arguments");
            return;
        }
        // Each string is converted to its parameter's type, so int, float, bool and string
        // parameters work; a type the string can't convert to throws.
        var values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        // DoNotWrapExceptions lets the method's own exception reach Main's catch with its message,
        // not wrapped in a TargetInvocationException.
        var result = method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, values, null);
        if (method.ReturnType != typeof(void))
        {
            Console.WriteLine(Describe(result));
        }
        Frames(1);
    }

    // The screen as text: the active panels, then the player and the path ahead.
    static void Show()
    {
        // Only the Canvas's direct children are panels, so the Score and Coins labels print as
        // panels of their own.
        foreach (Transform panel in Enumerable.Range(0, Scene.Canvas.transform.childCount).Select(Scene.Canvas.transform.GetChild))
        {
            if (!panel.gameObject.activeInHierarchy)
            {
                continue;
            }
            var texts = panel.GetComponentsInChildren<Text>().Select(t => "\"" + t.text + "\"");
            var buttons = panel.GetComponentsInChildren<Button>().Where(b => b.interactable).Select(b => "[" + b.name + "]");
            // A panel with no text and no interactable button is left out; texts come before
            // buttons.
            if (texts.Any() || buttons.Any())
            {
                Console.WriteLine(panel.name + ": " + string.Join(" ", texts.Concat(buttons)));
            }
        }
        var player = UnityEngine.Object.FindObjectOfType<Player>();
        var position = player.transform.position;
        Console.WriteLine("Player at " + position + (player.locked ? " locked" : "") + (player.dead ? " dead" : "") + (player.jumping ? " jumping" : "")
            + "; score " + Stats.Instance.Score + ", coins " + Stats.Instance.Coins);
        // Tiles are ranked by z - x: with the player at (0,1,3), key 3, a tile at (1,0,4) has key
        // 3 and is kept, one at (2,0,3) has key 1 and is dropped; the nearest eight are listed.
        var ahead = UnityEngine.Object.FindObjectOfType<TileManager>().GetComponentsInChildren<Tile>()
            .Where(t => t.transform.position.z - t.transform.position.x > position.z - position.x - 1 && t.transform.localScale.x > 0 && Math.Abs(t.transform.position.y) < 6)
            .OrderBy(t => t.transform.position.z - t.transform.position.x).Take(8);
        foreach (var tile in ahead)
        {
            // Lists the active coins and hurdles within 1.5 units of the tile.
            var on = Engine.objects.Where(o => o.activeInHierarchy && (o.GetComponent<Coin>() || o.GetComponent<Hurdle>()))
                .Where(o => (o.transform.position - tile.transform.position).magnitude < 1.5f);
            Console.WriteLine("  tile at " + tile.transform.position + string.Concat(on.Select(o => " + " + o.name)));
        }
    }

    // One object's state and its components' public values.
    static void Inspect(string name)
    {
        // Unlike Click, takes the first object of that name whether it is active or not.
        var found = Engine.objects.FirstOrDefault(o => o.name == name);
        if (found == null)
        {
            Console.WriteLine("No object '" + name + "'");
            return;
        }
        Console.WriteLine(name + (found.activeInHierarchy ? " active" : " inactive") + " at " + found.transform.position + ", rotation " + found.transform.rotation);
        foreach (var component in found.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            // Public fields, inherited ones too, except those Behaviour declares; properties only
            // where the component's own type declares them and they take no index. Reading a
            // property runs its getter.
            var values = component.GetType().GetFields().Where(f => f.DeclaringType != typeof(Behaviour))
                .Select(f => f.Name + "=" + Describe(f.GetValue(component)))
                .Concat(component.GetType().GetProperties().Where(p => p.DeclaringType == component.GetType() && p.GetIndexParameters().Length == 0)
                .Select(p => p.Name + "=" + Describe(p.GetValue(component))));
            Console.WriteLine("  " + component.GetType().Name + ": " + string.Join(", ", values));
        }
    }

    static string Describe(object value)
    {
        // A string is enumerable too, so it is kept out; any other collection prints its items
        // recursively, as "[1, 2]" for an int array.
        if (value is IEnumerable && !(value is string))
        {
            return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Describe)) + "]";
        }
        return value == null ? "null" : value.ToString();
    }
}
