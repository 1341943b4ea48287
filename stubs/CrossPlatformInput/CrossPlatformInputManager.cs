// Stand-in for Unity Standard Assets' CrossPlatformInputManager: UnityEngine.Input's buttons (set by the host per frame) plus virtual buttons set by code, down/up seen on the next frame.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>
    /// Virtual buttons are made on first use, and all of them are forgotten when Time.frameCount
    /// drops below the last frame seen. The Standard Assets manager has no such reset.
    /// </summary>
    public static class CrossPlatformInputManager
    {
        class VirtualButton { public bool pressed; public int pressedFrame = -5, releasedFrame = -5; }
        static readonly Dictionary<string, VirtualButton> buttons = new Dictionary<string, VirtualButton>();
        static int lastFrame;

        static VirtualButton Get(string name)
        {
            if (Time.frameCount < lastFrame) buttons.Clear();
            lastFrame = Time.frameCount;
            VirtualButton b;
            if (!buttons.TryGetValue(name, out b)) buttons[name] = b = new VirtualButton();
            return b;
        }

        public static void SetButtonDown(string name)
        {
            var b = Get(name);
            if (b.pressed) return;
            b.pressed = true;
            b.pressedFrame = Time.frameCount;
        }

        public static void SetButtonUp(string name)
        {
            var b = Get(name);
            b.pressed = false;
            b.releasedFrame = Time.frameCount;
        }

        public static bool GetButton(string name) { return Input.GetButton(name) || Get(name).pressed; }
        public static bool GetButtonDown(string name) { return Input.GetButtonDown(name) || Get(name).pressedFrame == Time.frameCount - 1; }
        public static bool GetButtonUp(string name) { return Input.GetButtonUp(name) || Get(name).releasedFrame == Time.frameCount - 1; }
    }
}
