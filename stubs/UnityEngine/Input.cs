// Stand-in for UnityEngine (Unity engine): Input (keys, buttons and axes fed by the player) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The player sets what is held (SetKey / SetButton / SetAxis); each frame starts with
    /// Advance, so GetKeyDown is true on the first frame a key is held.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<string> held = new HashSet<string>();
        private static HashSet<string> now = new HashSet<string>();
        private static HashSet<string> before = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        //----------------------------------------------------------------------
        //  Engine-internal setters
        //----------------------------------------------------------------------

        public static void SetKey(KeyCode key, bool isHeld)
        {
            SetButton(KeyName(key), isHeld);
        }

        /// <summary>A button by name, e.g. "joystick button 0".</summary>
        public static void SetButton(string name, bool isHeld)
        {
            if (isHeld)
            {
                held.Add(name);
            }
            else
            {
                held.Remove(name);
            }
        }

        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }

        internal static void Advance()
        {
            HashSet<string> swap = before;
            before = now;
            now = swap;
            now.Clear();
            now.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear();
            now.Clear();
            before.Clear();
            axes.Clear();
        }

        /// <summary>A KeyCode's state is kept under its enum name; "joystick button N" keys under that name.</summary>
        private static string KeyName(KeyCode key)
        {
            if (key >= KeyCode.JoystickButton0 && key <= KeyCode.JoystickButton19)
            {
                return "joystick button " + (key - KeyCode.JoystickButton0);
            }
            return key.ToString();
        }

        //----------------------------------------------------------------------
        //  Unity API
        //----------------------------------------------------------------------

        public static bool GetKey(KeyCode key)
        {
            return GetButton(KeyName(key));
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return GetButtonDown(KeyName(key));
        }

        public static bool GetButton(string buttonName)
        {
            // Any name held through SetButton counts here, and a name never set gives false.
            // Unity's GetButton looks the name up in the input settings and throws for one that is
            // not set up.
            return now.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return now.Contains(buttonName) && !before.Contains(buttonName);
        }

        public static float GetAxisRaw(string axisName)
        {
            // An axis never passed to SetAxis reads 0 here, unlike Unity, which throws an
            // ArgumentException for an axis that is not set up in the input settings.
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }
    }

    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335,
        JoystickButton6 = 336,
        JoystickButton7 = 337,
        JoystickButton8 = 338,
        JoystickButton9 = 339,
        JoystickButton10 = 340,
        JoystickButton11 = 341,
        JoystickButton12 = 342,
        JoystickButton13 = 343,
        JoystickButton14 = 344,
        JoystickButton15 = 345,
        JoystickButton16 = 346,
        JoystickButton17 = 347,
        JoystickButton18 = 348,
        JoystickButton19 = 349
    }
}
