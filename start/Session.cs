/*
 * Runs the game headless from typed command lines. The constructor clears the static network and
 * engine state, registers the scenes, loads the menu and steps one frame. Execute finds UI
 * components by object name among those that Visible reports as on screen, or drives the engine's
 * mouse, focus and output, turning board coordinates into screen points through the carrom camera.
 * Screen writes one line for each visible component of a kind it knows. A wait only sets WaitLeft,
 * which Step counts down; pacing the next command is left to whoever calls Execute.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Carrom;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part of a running game: it loads the menu, runs frames and carries out the
/// person's typed commands. The start program runs it in real time; tests step it directly.
/// </summary>
public class Session
{
    public const float FrameTime = 1f / 60f;

    /// <summary>Game time left before the next command is taken, after a wait.</summary>
    public float WaitLeft { get; private set; }

    public Session()
    {
        // The network and engine state is static and would otherwise carry connections, callback
        // targets and views over from an earlier Session into this one.
        PhotonNetwork.Reset();
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene(Scenes.Menu);
        Step();
    }

    public void Step()
    {
        Engine.Step(FrameTime);
        // Clamped at zero, so a wait that ends partway through a frame reads 0 rather than going
        // negative.
        WaitLeft = Math.Max(0f, WaitLeft - FrameTime);
    }

    /// <summary>Runs frames for that much game time, without waiting in real time.</summary>
    public void Run(float seconds)
    {
        // The frame count is rounded up, so 0.51 s is 30.6 frames and runs 31 Steps; zero or
        // negative seconds run none.
        for (int frames = (int)Math.Ceiling(seconds / FrameTime); frames > 0; frames--)
            Step();
    }

    /// <summary>Carries out one command line; false for quit. Unknown commands are reported.</summary>
    public bool Execute(string line)
    {
        // The split stops at three words, so the last word keeps its inner spaces: "type Name
        // hello world" gives "type", "Name" and "hello world". A blank line gives no words and is
        // ignored.
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        // A missing word throws IndexOutOfRangeException, a bad number FormatException, and Find
        // or BoardToScreen ArgumentException; these become a "cannot" line and the session goes
        // on. Any other exception propagates to the caller.
        try
        {
            switch (words[0])
            {
                case "quit":
                    return false;
                case "click":
                    Find<Button>(words[1]).onClick.Invoke();
                    break;
                case "type":
                    // "type Name" with no text clears the field.
                    Find<TMP_InputField>(words[1]).text = words.Length > 2 ? words[2] : "";
                    break;
                case "set":
                    Find<Slider>(words[1]).value = Number(words[2]);
                    break;
                case "drag":
                    // One horizontal drag of that many pixels goes straight to every IDragHandler
                    // on the object; no begin or end drag events are sent.
                    PointerEventData drag = new PointerEventData(EventSystem.current) { delta = new Vector2(Number(words[2]), 0f) };
                    foreach (IDragHandler handler in Find<Transform>(words[1]).GetComponents<IDragHandler>())
                        handler.OnDrag(drag);
                    break;
                case "press":
                    // Press and move take board (world) x and y, which BoardToScreen turns into
                    // screen pixels.
                    Engine.PressMouse(BoardToScreen(words));
                    break;
                case "move":
                    Engine.MoveMouse(BoardToScreen(words));
                    break;
                case "release":
                    Engine.ReleaseMouse();
                    break;
                case "focus":
                    // Any word other than "on" turns focus off.
                    Engine.SetFocus(words[1] == "on");
                    break;
                case "wait":
                    // A second wait replaces the time left rather than adding to it.
                    WaitLeft = Number(words[1]);
                    break;
                case "screen":
                    Engine.Output.Write(Screen());
                    break;
                default:
                    Engine.Output.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Engine.Output.WriteLine("cannot " + line.Trim() + ": " + e.Message);
        }
        return true;
    }

    private static float Number(string word)
    {
        // Invariant culture keeps the decimal point as "." whatever the machine's locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static Vector3 BoardToScreen(string[] words)
    {
        Vector3 board = new Vector3(Number(words[1]), Number(words[2]), 0f);
        // Unity's object truth test also treats a destroyed manager as absent, so a board that has
        // been unloaded gives the "no board" error.
        Camera camera = CarromManager.Instance ? CarromManager.Instance.CarromCamera : null;
        if (!camera)
            throw new ArgumentException("no board on screen");
        Vector3 screen = camera.WorldToScreenPoint(board);
        // Depth is dropped, leaving a flat screen point.
        return new Vector3(screen.x, screen.y, 0f);
    }

    /// <summary>The active, visible component of that type on the object of that name.</summary>
    private static T Find<T>(string name) where T : Component
    {
        // Where several visible objects share the name, the first one FindObjectsOfType returns
        // wins.
        T found = Visible<T>().FirstOrDefault(component => component.name == name);
        if (!found)
            throw new ArgumentException("nothing named " + name + " on screen");
        return found;
    }

    /// <summary>
    /// What the screen shows: active objects under an enabled canvas whose groups are not faded
    /// out, and no menu canvas while the match scene covers it.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<T> Visible<T>() where T : Component
    {
        // A second loaded scene is taken to be the match scene laid over the menu.
        bool matchLoaded = SceneManager.sceneCount > 1;
        foreach (T component in UnityEngine.Object.FindObjectsOfType<T>())
        {
            if (!component.gameObject.activeInHierarchy)
                continue;
            bool shown = true;
            // The walk goes from the component up to the root; a disabled Canvas, a CanvasGroup
            // with zero alpha or a menu canvas at any level hides it.
            for (Transform node = component.transform; node != null && shown; node = node.parent)
            {
                Canvas canvas = node.GetComponent<Canvas>();
                CanvasGroup group = node.GetComponent<CanvasGroup>();
                shown = (canvas == null || canvas.enabled) && (group == null || group.alpha > 0f)
                    && !(matchLoaded && Scenes.MenuCanvases.Contains(node.gameObject));
            }
            if (shown)
                yield return component;
        }
    }

    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        // The second online player looks at the board from the other side.
        if (CarromManager.Instance && CarromManager.Instance.CarromCamera.transform.eulerAngles.z != 0f)
            screen.AppendLine("board turned " + Format(CarromManager.Instance.CarromCamera.transform.eulerAngles.z));
        foreach (Component component in Visible<Component>())
        {
            string name = component.name;
            // Only the first matching case applies, but an object with several known components
            // gives one line for each. Components of other kinds, and texts that are empty, write
            // nothing.
            switch (component)
            {
                case TextMeshProUGUI text when text.text != "":
                    screen.AppendLine("text " + name + ": " + text.text.Replace("\n", " "));
                    break;
                case TMP_InputField field:
                    screen.AppendLine("field " + name + ": " + field.text);
                    break;
                case Button _:
                    screen.AppendLine("button " + name);
                    break;
                case Slider slider:
                    screen.AppendLine("slider " + name + " " + Format(slider.value));
                    break;
                case Image image when image.type == Image.Type.Filled:
                    screen.AppendLine("fill " + name + " " + Format(image.fillAmount));
                    break;
                // The power line appears only while the indicator is shown, and reports the
                // indicator's x scale.
                case Striker striker when striker.PowerIndicator.gameObject.activeInHierarchy:
                    screen.AppendLine("power " + name + " " + Format(striker.PowerIndicator.localScale.x));
                    break;
                case StrikerPositionHandler handler:
                    screen.AppendLine("drag " + name + " " + Format(handler.GetComponent<RectTransform>().anchoredPosition.x));
                    break;
                case Pucks piece:
                    Vector3 position = piece.transform.position;
                    screen.AppendLine("piece " + name + " " + Format(position.x) + " " + Format(position.y));
                    break;
            }
        }
        return screen.ToString();
    }

    private static string Format(float value)
    {
        // At most two decimals, with trailing zeros dropped: 1.5f gives "1.5", 2f gives "2" and
        // 0.456f gives "0.46".
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
