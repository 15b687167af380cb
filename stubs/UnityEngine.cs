// Stand-in for the game engine (UnityEngine): what src/ calls, and Engine, the host's part: the
// frame loop, key presses and the window's controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode { None, F1 }

    public class Object
    {
        public string name;
        public static implicit operator bool(Object obj) => obj != null;
        // There are no scenes here for an object to outlive.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public bool activeSelf { get; private set; } = true;
        public GameObject(string name) { this.name = name; Engine.objects.Add(this); }
        public void SetActive(bool value) => activeSelf = value;
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new() { gameObject = this, name = name };
            components.Add(component);
            (component as MonoBehaviour)?.Send("Awake");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class WaitForSeconds(float seconds)
    {
        internal readonly float seconds = seconds;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        private readonly List<(IEnumerator routine, float resumeAt)> routines = new();
        // Runs to the first yield at once; the frame loop resumes it when the wait is over.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((routine, Engine.time + ((WaitForSeconds)routine.Current).seconds));
        }
        internal void ResumeDue()
        {
            foreach (var due in routines.Where(r => r.resumeAt <= Engine.time).ToList())
            {
                routines.Remove(due);
                StartCoroutine(due.routine);
            }
        }
        // Messages (Awake, Start, Update, OnGUI) are called by name, private or not.
        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => key == Engine.pressed;
    }

    public static class GUI
    {
        public static bool changed;
    }

    public static class GUILayout
    {
        public static void Label(string text) => Engine.drawn.AppendLine(Engine.label = text);
        public static bool Toggle(bool value, string text) => Engine.Control(text, value);
        public static float HorizontalSlider(float value, float leftValue, float rightValue) =>
            Math.Clamp(Engine.Control(null, value), leftValue, rightValue);
        public static string TextField(string text) => Engine.Control(null, text);
        public static int Toolbar(int selected, string[] texts) => Array.IndexOf(texts, Engine.Control(null, texts[selected]));
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly StringBuilder drawn = new();
        private static readonly Dictionary<string, object> acts = new();
        internal static float time;
        internal static KeyCode pressed;
        internal static string label;

        // What the windows drew in the last frame.
        public static string Drawn => drawn.ToString();
        // The key is down in the next frame.
        public static void Press(KeyCode key) => pressed = key;
        // Sets the control to the value when next drawn; one with no text goes by the label before it.
        public static void Act(string control, object value) => acts[control] = value;
        public static void Reset() => objects.Clear();

        // One-second frames: Start once, then Update, due coroutines and OnGUI on active objects.
        public static void Advance(float seconds)
        {
            for (float end = time + seconds; time < end; time++)
            {
                drawn.Clear();
                var live = objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
                foreach (var behaviour in live.Where(b => !b.started))
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
                live.ForEach(b => b.Send("Update"));
                live.ForEach(b => b.ResumeDue());
                live.ForEach(b => b.Send("OnGUI"));
                pressed = KeyCode.None;
            }
        }

        internal static T Control<T>(string text, T value)
        {
            if (acts.Remove(text ?? label, out object act))
            {
                value = (T)Convert.ChangeType(act, typeof(T));
                GUI.changed = true;
            }
            drawn.AppendLine($"  {text} [{value}]");
            return value;
        }
    }
}
