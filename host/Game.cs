// The host's part of Unity: starts the game (RuntimeInitializeOnLoadMethods, the loading scene, frames on
// simulated time) and delivers the player's commands: tap, wait, pause, resume, offline, online, drag, pinch,
// look, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    public static readonly Assembly gameAssembly = typeof(gameManager).Assembly;
    static bool paused;

    /// <summary>Starts the game on a save folder: runs the start-up methods and opens the loading scene.</summary>
    public static void start(string saveDir)
    {
        EngineHost.reset();
        paused = false;
        // a fresh process: the game's singletons start empty
        foreach (Type t in gameAssembly.GetTypes())
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if ((f.Name == "instance" || f.Name == "<instance>k__BackingField") && !f.IsInitOnly) f.SetValue(null, null);
        Application.persistentDataPath = saveDir;
        Scenes.register();
        runInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
        SceneManager.LoadScene("loadingFirstSean");
        runInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
    }

    static void runInitializers(RuntimeInitializeLoadType when)
    {
        foreach (Type t in gameAssembly.GetTypes())
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a && a.loadType == when)
                    m.Invoke(null, null);
    }

    /// <summary>Runs one command line; what it says goes to the log.</summary>
    public static bool command(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        float f(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "tap": tap(string.Join(" ", w.Skip(1))); break;
            // while the app is away no frames run: the seconds pass on the real clock, which the game reads
            case "wait": if (paused) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(f(1))); else EngineHost.runSeconds(f(1)); break;
            case "pause": paused = true; sendAll("OnApplicationPause", true); EngineHost.runFrame(); break;
            case "resume": paused = false; sendAll("OnApplicationPause", false); EngineHost.runFrame(); break;
            case "offline": EngineHost.online = false; EngineHost.log("offline"); break;
            case "online": EngineHost.online = true; EngineHost.log("online"); break;
            case "drag": touches(new[] { new Vector2(f(1), f(2)) }, new[] { new Vector2(f(3), f(4)) }, w.Length > 5 ? string.Join(" ", w.Skip(5)) : null); break;
            case "pinch": touches(new[] { new Vector2(f(1), f(2)), new Vector2(f(3), f(4)) }, new[] { new Vector2(f(5), f(6)), new Vector2(f(7), f(8)) }); break;
            case "look": look(); break;
            case "quit": sendAll("OnApplicationPause", true); sendAll("OnApplicationQuit", null); EngineHost.log("quit"); return false;
            default: EngineHost.log("unknown command: " + w[0]); break;
        }
        return true;
    }

    /// <summary>dataManager last, as its script execution order has it: it saves what the others record on pause.</summary>
    static void sendAll(string method, object arg)
    {
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Select(m => m.gameObject).Distinct().OrderBy(go => go.GetComponent<dataManager>() != null).ToList())
            if (go != null) go.SendMessage(method, arg);
    }

    static bool isUi(GameObject go) { return go.transform.GetComponentInParent<Canvas>() != null; }

    /// <summary>Taps an object by its path, as Unity's event system: a Button's onClick, else the click or
    /// down handlers of the first object up the hierarchy that has them; a world object only through an
    /// enabled collider.</summary>
    public static void tap(string path)
    {
        GameObject go = EngineHost.findPath(path);
        if (go == null) { EngineHost.log("tap: no object " + path); return; }
        if (!go.activeInHierarchy) { EngineHost.log("tap: " + path + " is inactive"); return; }
        if (!isUi(go))
        {
            Collider2D col = go.GetComponent<Collider2D>();
            if (col == null || !col.enabled) { EngineHost.log("tap: " + path + " has no enabled collider"); return; }
        }
        var data = new PointerEventData { pointerPress = go };
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            var handlers = t.GetComponents<IEventSystemHandler>().Where(h => h is IPointerClickHandler || h is IPointerDownHandler).ToArray();
            if (handlers.Length == 0) continue;
            if (t.GetComponent<Selectable>() is Selectable s && (!s.interactable || !s.isActiveAndEnabled))
            {
                EngineHost.log("tap: " + path + " is not interactable");
                return;
            }
            EngineHost.log("tap: " + path);
            foreach (IEventSystemHandler h in handlers)
            {
                try
                {
                    if (h is IPointerDownHandler d) d.OnPointerDown(data);
                    if (h is IPointerClickHandler c) c.OnPointerClick(data);
                }
                catch (Exception e) { Debug.LogException(e); }
            }
            EngineHost.runFrame();
            return;
        }
        EngineHost.log("tap: " + path + " does nothing");
    }

    /// <summary>A one- or two-finger gesture over a few frames: began, moved in steps, ended. Over a UI object
    /// (path), its drag handlers also get begin, drag and end, as Unity's event system sends them.</summary>
    static void touches(Vector2[] from, Vector2[] to, string over = null)
    {
        const int steps = 10;
        GameObject ui = over == null ? null : EngineHost.findPath(over);
        if (over != null && (ui == null || !ui.activeInHierarchy)) { EngineHost.log("drag: " + over + " is not there"); ui = null; }
        T handler<T>() where T : class { return ui == null ? null : ui.transform.GetComponentInParent<T>(); }
        for (int s = 0; s <= steps + 1; s++)
        {
            var list = new List<Touch>();
            for (int i = 0; i < from.Length; i++)
            {
                Vector2 p = Vector2.Lerp(from[i], to[i], Math.Min(s, steps) / (float)steps);
                Vector2 prev = Vector2.Lerp(from[i], to[i], Math.Max(0, Math.Min(s, steps) - 1) / (float)steps);
                list.Add(new Touch { fingerId = i, position = p, deltaPosition = p - prev, phase = s == 0 ? TouchPhase.Began : s > steps ? TouchPhase.Ended : TouchPhase.Moved });
            }
            var ev = new PointerEventData { pointerPress = ui, position = list[0].position, delta = list[0].deltaPosition };
            if (s == 0) handler<IBeginDragHandler>()?.OnBeginDrag(ev);
            else if (s <= steps) handler<IDragHandler>()?.OnDrag(ev);
            else handler<IEndDragHandler>()?.OnEndDrag(ev);
            EngineHost.touches = list.ToArray();
            EngineHost.runFrame();
        }
        EngineHost.touches = new Touch[0];
        EngineHost.runFrame();
        Camera cam = Camera.main;
        if (cam != null) EngineHost.log("camera: " + cam.transform.position + " size " + cam.orthographicSize.ToString("F2", CultureInfo.InvariantCulture));
    }

    /// <summary>Prints the active texts on screen (path: text) and the money.</summary>
    public static void look()
    {
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            if (!string.IsNullOrEmpty(t.text)) EngineHost.log("look: " + EngineHost.pathOf(t.gameObject) + ": " + t.text.Replace("\n", "\\n"));
        if (gameManager.instance != null) EngineHost.log("look: money " + gameManager.instance.money);
    }
}
