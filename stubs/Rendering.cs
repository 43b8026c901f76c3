// Stands in for the Unity engine (UnityEngine): renderers, animator, audio, camera, input, cursor and GUI.
// Nothing is drawn or heard: each component keeps the state it is given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public MaterialPropertyBlock propertyBlock { get; private set; }
        public void SetPropertyBlock(MaterialPropertyBlock properties) => propertyBlock = properties?.Copy();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public sealed class MaterialPropertyBlock
    {
        readonly SortedDictionary<string, float> values = new SortedDictionary<string, float>();
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = value;
        internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); foreach (var kv in values) b.values[kv.Key] = kv.Value; return b; }
        public override string ToString() => string.Join(" ", values.Select(kv => kv.Key + "=" + kv.Value));
    }

    /// Remembers the state last played and the parameters set.
    public class Animator : Behaviour
    {
        readonly SortedDictionary<string, float> floats = new SortedDictionary<string, float>();
        readonly SortedSet<string> triggers = new SortedSet<string>();
        public string state { get; private set; } = "";
        public string parameters => string.Join(" ", floats.Select(kv => kv.Key + "=" + Mathf.Format(kv.Value)).Concat(triggers.Select(t => t + "!")));
        /// <summary>
        /// The state changes at once here; Unity's Animator applies Play on its next update.
        /// </summary>
        public void Play(string stateName) => state = stateName;
        public void SetFloat(string name, float value) => floats[name] = value;
        /// <summary>
        /// A trigger stays set here until ResetTrigger; in Unity a transition that fires on it also
        /// clears it.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        bool paused;
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }
        public void Play() { isPlaying = true; paused = false; }
        public void Stop() { isPlaying = false; paused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
    }

    /// Orthographic, on a fixed 1920 x 1080 screen.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public static Camera main => EngineHost.cameras.FirstOrDefault(c => !c.destroyed && c.m_Enabled && c.go.tag == "MainCamera" && c.go.Running);
        float UnitsPerPixel => 2 * orthographicSize / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }

    /// <summary>
    /// Values count from 0 here; Unity gives keys their own codes (Space 32, Mouse0 323), though
    /// its mouse buttons are consecutive too, so Mouse0 + button works in both.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        Mouse0, Mouse1, Mouse2
    }

    /// Keyboard and mouse as EngineHost feeds them, frame by frame.
    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// Only Fire1 and Fire2 exist here, each on a mouse button alone; Unity's default settings
        /// also bind them to left Ctrl and left Alt and define more buttons.
        /// </summary>
        static KeyCode Button(string name) => name == "Fire1" ? KeyCode.Mouse0 : name == "Fire2" ? KeyCode.Mouse1 : throw new ArgumentException("Input Button " + name + " is not setup.");
        public static bool GetButton(string buttonName) => GetKey(Button(buttonName));
        public static bool GetButtonDown(string buttonName) => GetKeyDown(Button(buttonName));
        public static bool GetButtonUp(string buttonName) => GetKeyUp(Button(buttonName));
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    /// The immediate-mode GUI: draws nothing.
    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public sealed class Event
    {
        public static Event current { get; internal set; } = new Event();
        /// In GUI coordinates: pixels from the top left of the screen.
        public Vector2 mousePosition;
    }
}
