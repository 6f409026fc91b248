// The start: does the Unity player's part for the scripts of src/, and no more. It builds the scene
// that their public fields expect, then runs its frames in real time, taking typed lines on
// standard input: a button's name clicks it, "scroll N" turns the mouse wheel by N for one frame,
// and the end of input quits as Exit does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    public static readonly string[] ButtonNames =
        { "Import", "Reload", "Start", "Free", "Full", "Speedup", "Slowdown", "Capture", "Record", "Color", "Exit" };

    /// <summary>Builds the scene on an empty frame loop and sends Awake; returns its UIScript.</summary>
    public static UIScript BuildScene()
    {
        PlayerLoop.Clear();
        GameObject cameraObj = new GameObject("Main Camera");
        Camera camera = cameraObj.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5;
        DrawGrid drawGrid = cameraObj.AddComponent<DrawGrid>();
        drawGrid.material = new Material();
        Record record = cameraObj.AddComponent<Record>();
        cameraObj.AddComponent<Scale>();
        Capture capture = new GameObject("Screenshot").AddComponent<Capture>();

        // Before UIScript, so that the windowed mode UIScript.Awake forces stands after Controller.Awake.
        Controller controller = new GameObject("Controller").AddComponent<Controller>();
        controller.head = Prefab("head");
        controller.tail = Prefab("tail");
        controller.orig = Prefab("orig");
        controller.camera_obj = cameraObj;
        controller.drawGrid = drawGrid;
        record.controller = controller;

        UIScript ui = new GameObject("Canvas").AddComponent<UIScript>();
        ui.controller = controller;
        ui.capture = capture;
        ui.record = record;
        foreach (string name in ButtonNames)
        {
            GameObject buttonObj = new GameObject(name);
            Button button = buttonObj.AddComponent<Button>();
            button.targetGraphic = buttonObj.AddComponent<Graphic>();
            GameObject label = new GameObject("Text");
            label.transform.SetParent(buttonObj.transform);
            label.AddComponent<Text>().text = name;
            typeof(UIScript).GetField("btn" + name).SetValue(ui, button);
        }
        PlayerLoop.Awake();
        return ui;
    }

    /// <summary>A blank placeholder for a prefab: a white Renderer and nothing else.</summary>
    private static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        prefab.AddComponent<Renderer>().material = new Material();
        return prefab;
    }

    private static int Main()
    {
        BuildScene();
        Stopwatch clock = Stopwatch.StartNew();
        while (true)
        {
            PlayerLoop.Frame((float)clock.Elapsed.TotalSeconds);
            if (PlayerLoop.ended)
            {
                return 0;
            }
            if (LineReady())
            {
                Handle(ReadLine());
            }
            Thread.Sleep(15);
        }
    }

    private static void Handle(string line)
    {
        if (line == null)
        {
            Application.Quit();
            return;
        }
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        Button button = PlayerLoop.objects.Where(o => o.name == line.Trim())
            .Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (words.Length == 2 && words[0] == "scroll"
            && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float amount))
        {
            Input.SetAxis("Mouse ScrollWheel", amount);
        }
        else if (button != null)
        {
            button.onClick.Invoke();
        }
        else if (words.Length > 0)
        {
            Console.WriteLine("Unknown input: " + line + " (buttons: " + string.Join(", ", ButtonNames) + "; scroll N)");
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct PollFd
    {
        public int fd;
        public short events;
        public short revents;
    }

    [DllImport("libc")]
    private static extern int poll(ref PollFd fds, uint count, int timeout);

    [DllImport("libc")]
    private static extern IntPtr read(int fd, byte[] buffer, UIntPtr count);

    /// <summary>Whether standard input has something to read (a line, or its end) now.</summary>
    private static bool LineReady()
    {
        PollFd input = new PollFd { fd = 0, events = 1 };
        return poll(ref input, 1, 0) > 0;
    }

    /// <summary>One line, read a byte at a time, so that nothing past it is taken from the input
    /// that the file dialogs read too; null at the end of input.</summary>
    private static string ReadLine()
    {
        List<byte> line = new List<byte>();
        byte[] next = new byte[1];
        while ((long)read(0, next, (UIntPtr)1) == 1 && next[0] != '\n')
        {
            line.Add(next[0]);
        }
        return line.Count == 0 && next[0] != '\n' ? null : Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
    }
}
