// Stand-in for Unity's engine, not the engine itself (see Object.cs): the application, input and log.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string productName = "Player";

        /// <summary>As in a player build: the data folder beside the running executable.</summary>
        public static string dataPath =>
            Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "/" + productName + "_Data";

        /// <summary>Ends the frame loop after the current frame.</summary>
        public static void Quit()
        {
            PlayerLoop.ended = true;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        A = 97
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0;
        }

        /// <summary>For the host: the axis holds the value for the next frame only.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        /// <summary>There is no keyboard: no key is ever held.</summary>
        public static bool GetKey(KeyCode key)
        {
            return false;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class WaitForEndOfFrame
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenuAttribute : Attribute
    {
        public ContextMenuAttribute(string itemName)
        {
        }
    }
}
