/*
 * Drives the scripts of src/ from outside: each test builds the scene with Player.BuildScene,
 * moves the clock by calling PlayerLoop.Frame with chosen times, clicks buttons by invoking
 * onClick, and checks positions, colours, camera, grid and screen. A run reaches the scripts by
 * writing the Run text to a temporary file and calling UIScript's non-public ParseFile by
 * reflection. Because every frame time is given, step changes can be traced against dt: with dt
 * 0.5 set going at time 0, the frame at 0.6 is the first on step 1.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The jobs, run in this process through the scene that the Player builds. The engine
/// stand-in's state is static, so these run one at a time.</summary>
public class JobTests
{
    // Two heads, one tail, three steps at dt 0.5. Head speeds: head 0 is 4, 2, 2; head 1 is 2, 0, 0
    // (the maximum is 4); the tail's are 2, 4, 4. The widest spread of a step is 4 across and 5 high.
    public const string Run = "2, 0.5\n1, 0.3\n3, 0.5\n" +
        "step 0\n0, 0\n4, 0\n0, 3\n" +
        "step 1\n2, 0\n4, 1\n0, 4\n" +
        "step 2\n2, 1\n4, 1\n0, 6\n";

    private UIScript ui;
    private Controller controller;

    /// <summary>
    /// ParseFile takes a path, so the text goes to a new temporary file first.
    /// </summary>
    public static string RunFile(string text)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>A new scene with its first frame done and a run loaded through UIScript.ParseFile.</summary>
    private void Import()
    {
        // Frame(0) sends every Start and sets the clock to 0 before the run is loaded.
        ui = Player.BuildScene();
        controller = ui.controller;
        PlayerLoop.Frame(0);
        ParseFile(Run);
    }

    private void ParseFile(string text)
    {
        typeof(UIScript).GetMethod("ParseFile", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(ui, new object[] { RunFile(text) });
    }

    private static string Label(Button button)
    {
        return button.transform.GetChild(0).GetComponent<Text>().text;
    }

    /// <summary>Clicks a toggling button and checks the label and colour it shows next.</summary>
    private static void Toggle(Button button, string label, Color color)
    {
        button.onClick.Invoke();
        Assert.Equal(label, Label(button));
        Assert.Equal(color, button.targetGraphic.color);
    }

    private static Color ColorOf(GameObject obj)
    {
        return obj.GetComponent<Renderer>().material.color;
    }

    private float[] HeadXs()
    {
        return controller.heads.Select(h => h.transform.position.x).ToArray();
    }

    private Vector3 CameraPosition => controller.camera_obj.transform.position;

    [Fact]
    public void ImportPlacesStepZeroColouredBySpeedAndFitsCameraAndGrid()
    {
        Import();
        Assert.Equal(2, controller.heads.Count);
        Assert.Single(controller.tails);
        Assert.Equal(new[] { 0f, 4f }, HeadXs());
        Assert.Equal(3f, controller.tails[0].transform.position.y);
        Assert.Equal(0.5f, controller.heads[0].transform.localScale.x);
        // (1 - v/vmax)^10: red for heads, green for tails.
        Assert.Equal(0f, ColorOf(controller.heads[0]).r, 5);
        // At step 0, head 1 moves at 2 of a maximum 4, so (1 - 2/4)^10 = 0.5^10; head 0 is at the
        // maximum and gives 0.
        Assert.Equal(Math.Pow(0.5, 10), ColorOf(controller.heads[1]).r, 5);
        Assert.Equal(1f, ColorOf(controller.heads[1]).g);
        Assert.Equal(Math.Pow(0.5, 10), ColorOf(controller.tails[0]).g, 5);
        // The spread is 4 by 5, narrower than 16:9, so the height is fitted: 5 x 1.5, on the
        // whole screen. The orthographic size is half the height.
        Assert.Equal(3.75f, Camera.main.orthographicSize, 4);
        Assert.Equal(new Rect(0, 0, 1, 1), Camera.main.rect);
        // The camera sits on the last head's step-0 place, (4, 0), at z -10.
        Assert.Equal(new Vector3(4, 0, -10), CameraPosition);
        Assert.Equal(0.5f, controller.dt);
    }

    [Fact]
    public void ASecondImportReplacesTheFirstModelWhole()
    {
        Import();
        ParseFile(Run);
        Assert.Equal(2, PlayerLoop.objects.Count(o => o.name == "head(Clone)"));
        Assert.Equal(1, PlayerLoop.objects.Count(o => o.name == "tail(Clone)"));
        Assert.Equal(1, PlayerLoop.objects.Count(o => o.name == "orig(Clone)"));
    }

    [Fact]
    public void GridIsDrawnGreyAfterTheCameraRenders()
    {
        ui = Player.BuildScene();
        // GL keeps only what was drawn since the last Begin, so this shows that a frame with no
        // run loaded draws no grid.
        GL.vertices.Clear();
        PlayerLoop.Frame(0);
        Assert.Empty(GL.vertices);
        Import();
        PlayerLoop.Frame(0.1f);
        // gridD = cameraHeight x 1.5 / 8; rows come as pairs of end points.
        Assert.Equal(7.5f * 1.5f / 8, GL.vertices[2].y - GL.vertices[0].y, 4);
        Assert.Equal(GL.vertices[0].y, GL.vertices[1].y);
        Assert.All(GL.colors, c => Assert.Equal(0.5f, c.r));
    }

    [Fact]
    public void StartPlaysStepsEveryDtAndLoopsThenPausesAndRunsOn()
    {
        Import();
        // Clicked at time 0 with dt 0.5, so the frames at 0.1 and 0.2 still show step 0.
        Toggle(ui.btnStart, "Run", Color.green);
        PlayerLoop.Frame(0.1f);
        PlayerLoop.Frame(0.2f);
        Assert.Equal(new[] { 0f, 4f }, HeadXs());
        PlayerLoop.Frame(0.6f);
        Assert.Equal(new[] { 2f, 4f }, HeadXs());
        Assert.Equal(4f, controller.tails[0].transform.position.y);
        // With three steps, 1.1 shows step 2 and 1.6 wraps back to step 0.
        PlayerLoop.Frame(1.1f);
        PlayerLoop.Frame(1.6f);
        Assert.Equal(new[] { 0f, 4f }, HeadXs());

        Toggle(ui.btnStart, "Pause", Color.red);
        PlayerLoop.Frame(2.1f);
        PlayerLoop.Frame(2.6f);
        Assert.Equal(new[] { 0f, 4f }, HeadXs());

        Toggle(ui.btnStart, "Run", Color.green);
        // Resumed at 2.6, playback moves on to step 1 by the frame at 2.7.
        PlayerLoop.Frame(2.7f);
        Assert.Equal(new[] { 2f, 4f }, HeadXs());
    }

    [Fact]
    public void ReloadGoesBackToStepZeroAtTheRunsOwnDtPlaying()
    {
        Import();
        // Slowdown makes dt 0.51 and starts playback, so by 0.7 the run is on step 1 without
        // Start.
        ui.btnSlowdown.onClick.Invoke();
        PlayerLoop.Frame(0.1f);
        PlayerLoop.Frame(0.7f);
        Assert.Equal(new[] { 2f, 4f }, HeadXs());
        ui.btnReload.onClick.Invoke();
        Assert.Equal(0.5f, controller.dt);
        // Reload brings back dt 0.5 and step 0 by the next frame; step 1 follows by 1.3.
        PlayerLoop.Frame(0.8f);
        Assert.Equal(new[] { 0f, 4f }, HeadXs());
        PlayerLoop.Frame(1.3f);
        Assert.Equal(new[] { 2f, 4f }, HeadXs());
    }

    [Fact]
    public void FixedCameraFollowsTheLastHeadAndFreeStaysAtStepZero()
    {
        Import();
        Assert.Equal("Free", Label(ui.btnFree));
        ui.btnStart.onClick.Invoke();
        PlayerLoop.Frame(0.1f);
        PlayerLoop.Frame(0.6f);
        // At step 1 the last head is at (4, 1), but under the Free label the camera keeps its
        // step-0 place.
        Assert.Equal(new Vector3(4, 0, -10), CameraPosition);

        Toggle(ui.btnFree, "Fixed", Color.red);
        PlayerLoop.Frame(1.1f);
        // The run is now on step 2, and the camera has moved onto the last head at (4, 1).
        Assert.Equal(new Vector3(4, 1, -10), CameraPosition);

        Toggle(ui.btnFree, "Free", Color.green);
        PlayerLoop.Frame(1.6f);
        Assert.Equal(new Vector3(4, 0, -10), CameraPosition);
    }

    [Fact]
    public void FullTurnsFullScreenOnAndOff()
    {
        ui = Player.BuildScene();
        Assert.Equal(1920, Screen.width);
        Assert.False(Screen.fullScreen);
        PlayerLoop.Frame(0);
        Toggle(ui.btnFull, "Quit Full", Color.red);
        Assert.True(Screen.fullScreen);
        Toggle(ui.btnFull, "Full", Color.green);
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void SpeedupAndSlowdownStepDtWithinBoundsAndRestartPlayback()
    {
        Import();
        ui.btnSpeedup.onClick.Invoke();
        // One Speedup takes 0.01 off dt, so the frame at 0.495 is already on step 1.
        Assert.Equal(0.49f, controller.dt, 5);
        PlayerLoop.Frame(0.01f);
        PlayerLoop.Frame(0.495f);
        Assert.Equal(new[] { 2f, 4f }, HeadXs());

        // At the ends dt stays put: 0.02 on Speedup and 20 on Slowdown.
        controller.dt = 0.02f;
        ui.btnSpeedup.onClick.Invoke();
        Assert.Equal(0.02f, controller.dt);
        ui.btnSlowdown.onClick.Invoke();
        Assert.Equal(0.03f, controller.dt, 5);
        controller.dt = 20f;
        ui.btnSlowdown.onClick.Invoke();
        Assert.Equal(20f, controller.dt);
    }

    [Fact]
    public void ColorOffShowsPrefabColoursAndOnShowsSpeedAgain()
    {
        Import();
        Toggle(ui.btnColor, "No color", Color.red);
        ui.btnStart.onClick.Invoke();
        PlayerLoop.Frame(0.1f);
        Assert.Equal(new Color(1, 1, 1), ColorOf(controller.heads[0]));
        Assert.Equal(new Color(1, 1, 1), ColorOf(controller.tails[0]));

        Toggle(ui.btnColor, "Color", Color.green);
        PlayerLoop.Frame(0.6f);
        // At step 1, head 0 moves at 2 of 4, giving 0.5^10 red; the tail moves at 4, its maximum,
        // giving 0 green.
        Assert.Equal(Math.Pow(0.5, 10), ColorOf(controller.heads[0]).r, 5);
        Assert.Equal(0f, ColorOf(controller.tails[0]).g, 5);
    }

    [Fact]
    public void ScrollZoomsThenClampsTheSize()
    {
        Player.BuildScene();
        // A scroll of 0.2 takes the size from 5 to 3; Frame clears the axis at its end, so the
        // next frame leaves 3, and larger scrolls are held to 0.1 and 100.
        Input.SetAxis("Mouse ScrollWheel", 0.2f);
        PlayerLoop.Frame(0);
        Assert.Equal(3f, Camera.main.orthographicSize, 5);
        PlayerLoop.Frame(0.1f);
        Assert.Equal(3f, Camera.main.orthographicSize, 5);
        Input.SetAxis("Mouse ScrollWheel", 0.5f);
        PlayerLoop.Frame(0.2f);
        Assert.Equal(0.1f, Camera.main.orthographicSize, 5);
        Camera.main.orthographicSize = 95;
        Input.SetAxis("Mouse ScrollWheel", -1f);
        PlayerLoop.Frame(0.3f);
        Assert.Equal(100f, Camera.main.orthographicSize, 5);
    }

    [Fact]
    public void ExitEndsTheLoop()
    {
        ui = Player.BuildScene();
        PlayerLoop.Frame(0);
        Assert.False(PlayerLoop.ended);
        // ended turns true at the click itself, before any further frame.
        ui.btnExit.onClick.Invoke();
        Assert.True(PlayerLoop.ended);
    }
}
