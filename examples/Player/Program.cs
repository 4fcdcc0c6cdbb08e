// The Player: does the engine's part and no more. It points Resources at Resources/, lays the first
// scene's engine content (the Engine object with its transition manager prefab, the tagged cameras,
// the transition canvas that Engine.Start looks up and an event system, added when each scene loads),
// loads "SplashScreen" and runs frames, printing each scene that loads and each menu screen that opens.
// Usage: Player [--frames N] [--press NAME[@FRAME]]...   (a press taps the active game button of that ButtonID or name;
// "--press FIELD=TEXT" types TEXT into the active input field of that name; "--tap NAME[@FRAME]" touches the screen
// over the active object of that name or path, e.g. card_0/building, a town building; "--hold NAME[@FRAME[@SECONDS]]" touches it, or holds
// that game button, for SECONDS (one by default); "--key KEY[@FRAME]" presses a key, e.g. Escape, the back key). It prints each line the chat window shows, and
// stops when the game quits.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static int Main(string[] args)
    {
        int frames = 3000;
        var presses = new Queue<KeyValuePair<string, int>>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--frames" && i + 1 < args.Length) frames = int.Parse(args[++i]);
            else if ((args[i] == "--press" || args[i] == "--tap" || args[i] == "--hold" || args[i] == "--key") && i + 1 < args.Length)
            {
                string[] p = args[++i].Split('@');
                string kind = args[i - 1] == "--press" ? "" : args[i - 1].Substring(2) + ":";
                presses.Enqueue(new KeyValuePair<string, int>(kind + p[0] + (p.Length > 2 ? "@" + p[2] : ""), p.Length > 1 ? int.Parse(p[1]) : 0));
            }
        }
        string resources = Environment.GetEnvironmentVariable("RESOURCES_PATH");
        if (!string.IsNullOrEmpty(resources)) Resources.RootPath = resources;

        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Console.WriteLine("scene: " + scene.name);
            EngineContent.Lay();
        };
        SceneManager.LoadScene(AppScene.SplashScreen);

        string lastScreen = null;
        var chatLines = new HashSet<string>();
        for (int frame = 0; frame < frames && !Application.isQuitting; frame++)
        {
            PlayerLoop.Frame();
            foreach (var release in releases.Where(r => r.Key == Time.frameCount).ToList()) release.Value();
            string screen = CurrentScreen();
            if (screen != null && screen != lastScreen)
            {
                Console.WriteLine("screen: " + screen);
                lastScreen = screen;
            }
            foreach (UI.ChatConversationItemMessage row in UnityEngine.Object.FindObjectsOfType<UI.ChatConversationItemMessage>())
            {
                string line = "chat: " + string.Join(" ", row.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
                if (chatLines.Add(line)) Console.WriteLine(line);
            }
            if (presses.Count > 0 && frame >= presses.Peek().Value && Press(presses.Peek().Key))
            {
                Console.WriteLine("press: " + presses.Dequeue().Key);
            }
        }
        if (Application.isQuitting) Console.WriteLine("quit");
        else Application.Quit();
        return 0;
    }

    static int readySince = -1;
    static readonly List<KeyValuePair<int, Action>> releases = new List<KeyValuePair<int, Action>>();

    /// <summary>The top menu screen of the stacked menu system.</summary>
    static string CurrentScreen()
    {
        if (!UiSceneManager.IsInstanced) return null;
        UiSceneView view = UiSceneManager.Instance.TopSceneView;
        return view != null ? view.GetType().Name : null;
    }

    /// <summary>Taps the active, interactable game button whose ButtonID or object has that name as a finger
    /// does: pointer down (onPressed) and up (a select button selected, then onReleased, where the game counts
    /// a click). The last made is the instance the game registered (a placeholder's nested prefab copy comes before it).
    /// A press waits while the scene transition has the game's input off: the game drops each touch, key and click then.</summary>
    static bool Press(string name)
    {
        if (!InputManager.IsInstanced || !InputManager.IsEnabled) return false;
        if (name.StartsWith("key:"))
        {
            Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), name.Substring(4)));
            return true;
        }
        if (name.StartsWith("tap:") || name.StartsWith("hold:"))
        {
            string[] held = name.Split('@');
            int frames = (int)((held.Length > 1 ? float.Parse(held[1], System.Globalization.CultureInfo.InvariantCulture) : 1f) / PlayerLoop.FrameTime);
            string[] path = held[0].Substring(name.IndexOf(':') + 1).Split(new[] { '/' }, 2);
            UI.ButtonBase gameButton = name.StartsWith("hold:") && path.Length == 1 ? Button(path[0]) : null;
            if (gameButton != null)
            {
                var down = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                gameButton.OnPointerDown(down);
                releases.Add(new KeyValuePair<int, Action>(Time.frameCount + frames, () => gameButton.OnPointerUp(down)));
                return true;
            }
            GameObject found = GameObject.Find(path[0]);
            Transform target = found == null ? null : path.Length > 1 ? found.transform.Find(path[1]) : found.transform;
            if (target == null || Camera.main == null) return false;
            Vector2 point = Camera.main.WorldToScreenPoint(target.position);
            if (name.StartsWith("tap:")) { Input.Tap(point); return true; }
            Input.QueueTouch(1, 0, point, TouchPhase.Began);
            for (int f = 2; f <= frames; f++) Input.QueueTouch(f, 0, point, TouchPhase.Stationary);
            Input.QueueTouch(frames + 1, 0, point, TouchPhase.Ended);
            return true;
        }
        // "--press Tap" taps the screen (a talk window's next page).
        if (name == "Tap") { Input.Tap(Vector2.zero); return true; }
        int eq = name.IndexOf('=');
        if (eq > 0)
        {
            UnityEngine.UI.InputField field = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.InputField>()
                .FirstOrDefault(f => f.name == name.Substring(0, eq) && f.interactable);
            if (field != null) field.text = name.Substring(eq + 1);
            return field != null;
        }
        UI.ButtonBase button = Button(name);
        // A button is pressed once it has stood ready for ten frames: a pop-up swallows the presses of its first five.
        if (button == null) { readySince = -1; return false; }
        if (readySince < 0) readySince = Time.frameCount;
        if (Time.frameCount - readySince < 10) return false;
        readySince = -1;
        var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        button.OnPointerDown(pointer);
        button.OnPointerUp(pointer);
        return true;
    }

    /// <summary>The button a touch reaches: none while the top screen fades in or out (the game drops each click
    /// then), and one that is interactable as the engine's Selectable counts it, a CanvasGroup above it included.</summary>
    static UI.ButtonBase Button(string name)
    {
        UiSceneView top = UiSceneManager.IsInstanced ? UiSceneManager.Instance.TopSceneView : null;
        if (top != null && !top.IsStateTick) return null;
        return UnityEngine.Object.FindObjectsOfType<UI.ButtonBase>()
            .LastOrDefault(b => (b.ButtonID.ToString() == name || b.name == name) && b.IsInteractable());
    }
}
