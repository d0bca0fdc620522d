// Stand-in for Control Freak 2 (ControlFreak2.CF2Input): touch-control axes and buttons, set by the player program's commands.
using System.Collections.Generic;
using UnityEngine;

namespace ControlFreak2
{
    /// <summary>
    /// SetAxis/SetButton are the device side (the player program's `axis`, `press`, `release`).
    /// GetButtonDown is true during the first frame after a press, GetButtonUp during the first
    /// frame after a release. All input clears when a new scene starts.
    /// </summary>
    public static class CF2Input
    {
        sealed class Button { public bool pressed; public int downFrame = -1, upFrame = -1; }
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
        static GameObject scene; // hidden marker: gone when a new scene starts

        static void NewSceneCheck()
        {
            if (scene != null) return;
            axes.Clear();
            buttons.Clear();
            scene = new GameObject("[CF2Input]") { hideFlags = HideFlags.HideAndDontSave };
            Object.DontDestroyOnLoad(scene);
        }

        static Button Get(string name)
        {
            NewSceneCheck();
            if (!buttons.TryGetValue(name, out var b)) buttons[name] = b = new Button();
            return b;
        }

        public static void SetAxis(string name, float value) { NewSceneCheck(); axes[name] = Mathf.Clamp(value, -1f, 1f); }

        public static void SetButton(string name, bool pressed)
        {
            var b = Get(name);
            if (b.pressed == pressed) return;
            b.pressed = pressed;
            if (pressed) b.downFrame = Time.frameCount + 1; else b.upFrame = Time.frameCount + 1;
        }

        public static float GetAxis(string name) { NewSceneCheck(); return axes.TryGetValue(name, out var v) ? v : 0f; }
        public static bool GetButtonDown(string name) => Get(name).downFrame == Time.frameCount;
        public static bool GetButtonUp(string name) => Get(name).upFrame == Time.frameCount;
    }
}
