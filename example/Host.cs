/*
 * Turns one typed line into an action: wait runs frames at 60 per second, call invokes a component
 * method by reflection, click and type touch only active objects, stick, boost and mouse set
 * input, pause and resume send the pause flag, and show prints the visible state. A line that
 * names no command, misses a word, has a bad number or names nothing that matches ends by printing
 * the usage line. Any other exception comes from the game itself and is printed in place of the
 * usage.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the host's part: turns typed lines into frames and the input a player gives (shared/START.md).
/// </summary>
public static class Host
{
    /// <summary>
    /// Printed after any line that reaches the end of Run.
    /// </summary>
    const string usage = "Lines: wait S | call TYPE[#N] METHOD [ARG] | click OBJECT | type OBJECT TEXT | stick X Y | boost down|up | mouse down|move X Y | mouse up | pause | resume | show";

    public static void Run(string line)
    {
        // The split is on single spaces, so two spaces in a row make an empty word. A missing word
        // raises IndexOutOfRangeException, which leads to the usage line.
        string[] words = line.Trim().Split(' ');
        // Everything after the second word, so typed text may contain spaces.
        string rest = string.Join(" ", words.Skip(2));
        try
        {
            switch (words[0])
            {
                case "wait":
                    // Seconds times 60, rounded: "wait 1.5" runs 90 frames and "wait 0.004" rounds
                    // to 0 and runs none.
                    for (int i = (int)Math.Round(number(words[1]) * 60f); i > 0; i--)
                    {
                        EngineHost.RunFrame();
                    }
                    return;
                case "call":
                    // Any words after the method name are joined back into one argument.
                    call(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                    return;
                // shown throws when no active object has that name. An object without a Button
                // fails the pattern, matches no case, and gets the usage line.
                case "click" when shown(words[1]).GetComponent<Button>() is Button button:
                    button.onClick.Invoke();
                    return;
                case "type" when shown(words[1]).GetComponent<InputField>() is InputField field:
                    field.text = rest;
                    return;
                case "stick":
                    // Sets the joystick's axis values directly, with no touch on the stick's
                    // image.
                    GameManager.Instance.joyStick.HorizintalAxis.Value = number(words[1]);
                    GameManager.Instance.joyStick.VerticalAxis.Value = number(words[2]);
                    return;
                case "boost" when words[1] == "down" || words[1] == "up":
                    // Any word other than down or up fails the guard and gets the usage line.
                    GameManager.Instance.boostButton._virtualButton.IsPressed = words[1] == "down";
                    return;
                case "mouse" when words[1] == "down" || words[1] == "move" || words[1] == "up":
                    // down and move set the position; down and up set the button, so move only
                    // moves and up only releases.
                    if (words[1] != "up")
                    {
                        Input.mousePosition = new Vector3(number(words[2]), number(words[3]), 0f);
                    }
                    if (words[1] != "move")
                    {
                        Input.SetMouseButton(words[1] == "down");
                    }
                    return;
                case "pause":
                case "resume":
                    // pause sends true and resume sends false.
                    EngineHost.SendApplicationPause(words[0] == "pause");
                    return;
                case "show":
                    show();
                    return;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException)
        {
        }
        catch (Exception e)
        {
            // The game's own exception, which Unity would log before playing on.
            Console.WriteLine("Exception: " + e);
            // Returning here keeps the usage line from following the game's exception.
            return;
        }
        Console.WriteLine(usage);
    }

    static float number(string word)
    {
        // Invariant culture, so "0.5" parses the same whatever the machine's locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>The active object of that name, as a player can only touch what is shown.</summary>
    static GameObject shown(string name)
    {
        // First throws InvalidOperationException when nothing matches, which Run turns into the
        // usage line.
        return EngineHost.objects.First(o => o.name == name && o.activeInHierarchy);
    }

    /// <summary>Calls a public method of the N-th component of that type, as a button's OnClick would.</summary>
    static void call(string target, string method, string argument)
    {
        // "Knight#2" picks the third Knight found; a name without # picks the first.
        string[] parts = target.Split('#');
        // Both the game's assembly and the host's are searched, and the first Component type with
        // that short name wins.
        Type type = new[] { typeof(GameManager).Assembly, typeof(EngineHost).Assembly }.SelectMany(a => a.GetTypes()).First(t => t.Name == parts[0] && typeof(Component).IsAssignableFrom(t));
        // Components are counted in the order of EngineHost.objects. An index past the end makes
        // ElementAt throw, which Run answers with usage.
        Component component = EngineHost.objects.SelectMany(o => o.GetComponents<Component>()).Where(type.IsInstanceOfType).ElementAt(parts.Length > 1 ? int.Parse(parts[1]) : 0);
        // Matches on name and on the parameter count the line implies, 0 or 1. With several such
        // overloads, the first returned is used.
        MethodInfo m = type.GetMethods().First(x => x.Name == method && x.GetParameters().Length == (argument == null ? 0 : 1));
        object[] args = argument == null ? null : new[] { Convert.ChangeType(argument, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        try
        {
            // A method that returns an IEnumerator is started as a coroutine on the component, so
            // its steps run during later frames.
            if (m.Invoke(component, args) is IEnumerator routine)
            {
                ((MonoBehaviour)component).StartCoroutine(routine);
            }
        }
        catch (TargetInvocationException e)
        {
            // Reflection wraps the method's exception; it is unwrapped so Run sees the game's own
            // exception.
            throw e.InnerException;
        }
    }

    /// <summary>
    /// The screens that are active, every shown text with its object's name, the shown buttons, then, while
    /// the player's knight is in play, that knight and the knights within the camera's view of it.
    /// </summary>
    static void show()
    {
        Transform canvas = EngineHost.objects.First(o => o.name == "canvas").transform;
        // A screen counts as shown if its own active flag is set, read directly under the canvas.
        Console.WriteLine("screens: " + string.Join(", ", Enumerable.Range(0, canvas.childCount).Select(canvas.GetChild).Where(s => s.gameObject.activeSelf).Select(s => s.name)));
        foreach (GameObject o in EngineHost.objects.Where(o => o.activeInHierarchy))
        {
            Text text = o.GetComponent<Text>();
            InputField field = o.GetComponent<InputField>();
            TextMesh mesh = o.GetComponent<TextMesh>();
            // Text wins over InputField, whose text is bracketed. The only TextMesh printed is
            // deadText, so knights' name meshes are left to the you and near lines.
            string shownText = text != null ? text.text : field != null ? "[" + field.text + "]" : mesh != null && o.name == "deadText" ? mesh.text : null;
            if (!string.IsNullOrEmpty(shownText))
            {
                Console.WriteLine(o.name + ": " + shownText);
            }
        }
        // A button parked past the screen's edge until it slides in (screenshot, cross-promotion) is not shown.
        Console.WriteLine("buttons: " + string.Join(", ", EngineHost.objects.Where(o => o.activeInHierarchy && o.GetComponent<Button>() != null
            && o.transform.localPosition.x + ((RectTransform)o.transform).sizeDelta.x >= 0f && o.transform.localPosition.x < Screen.width / 2).Select(o => o.name)));
        Knight player = GameManager.Instance.player;
        if (player.gameObject.activeInHierarchy)
        {
            PlayerController controller = player.pController;
            Vector2 heading = player.body.rotation * Vector2.left;
            // The body moves along its local left, so that is the heading. Adding 360 and taking %
            // 360 maps atan2's -180..180 to 0..360; a heading of (0, -1) gives -90, then 270.
            float size = controller.gameCamera.orthographicSize, degrees = ((float)Math.Atan2(heading.y, heading.x) * Mathf.Rad2Deg + 360f) % 360f;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "you: {0} heading {1:0} speed {2:0.00} spear {3:0.00} score {4} boost {5:0.00} bar {6:0.00} camera {7:0.00}{8}",
                describe(player), degrees, player.GetComponent<Rigidbody2D>().velocity.magnitude, player.spearSize, player.score, player.boostPoint, controller.boostBarCursorImage.fillAmount, size,
                controller.controllerArrow.gameObject.activeInHierarchy ? string.Format(CultureInfo.InvariantCulture, " arrow {0:0.00} long x{1:0.00}", -controller.controllerArrow.localPosition.x, controller.controllerArrow.localScale.x) : ""));
            Vector3 centre = player.transform.position;
            // The camera's orthographic size is half its view height, and times the aspect ratio
            // half its width. With size 10 on a 1920 by 1080 screen, a knight is near within 17.78
            // in x and 10 in y.
            Console.WriteLine("near: " + string.Join(", ", EngineHost.objects.Select(o => o.GetComponent<Knight>()).Where(k => k != null && k != player && k.gameObject.activeInHierarchy
                && Mathf.Abs(k.transform.position.x - centre.x) <= size * Screen.width / Screen.height && Mathf.Abs(k.transform.position.y - centre.y) <= size).Select(describe)));
        }
    }

    static string describe(Knight knight)
    {
        // The name, the position to one decimal, and " dead" when the knight is dead.
        return string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.0}, {2:0.0}){3}", knight.playerName.text, knight.transform.position.x, knight.transform.position.y, knight.isDead ? " dead" : "");
    }
}
