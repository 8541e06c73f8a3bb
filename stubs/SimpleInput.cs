// Replacement for the SimpleInput plug-in: axes and buttons whose values the host sets. A button's
// Down or Up holds for the one frame after its change, the same for every script that reads it.
using System.Collections.Generic;
using UnityEngine;

public static class SimpleInput {
    static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    static readonly Dictionary<string, (bool held, int frame)> buttons = new Dictionary<string, (bool, int)>();

    public static void SetAxis(string name, float value) => axes[name] = value;

    public static void SetButton(string name, bool held) {
        if (GetButton(name) != held) buttons[name] = (held, Time.frameCount + 1);
    }

    public static float GetAxis(string name) => axes.GetValueOrDefault(name);
    public static float GetAxisRaw(string name) => GetAxis(name);
    public static bool GetButton(string name) => buttons.GetValueOrDefault(name).held;
    public static bool GetButtonDown(string name) => GetButton(name) && buttons[name].frame == Time.frameCount;
    public static bool GetButtonUp(string name) => buttons.TryGetValue(name, out var b) && !b.held && b.frame == Time.frameCount;

    internal static void Reset() {
        axes.Clear();
        buttons.Clear();
    }
}
