using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each job played through the example's scenes and commands, as the walkthrough does.</summary>
public class Jobs
{
    const string ToWorld = "key Space\nframes 13\n", Start = "call Menu/Content/#{0} NarrationButton OnSelect\nframes 30\n";
    const string Spot = "Tour A(Clone)/Hotspot 1", Video = Spot + "/HotspotCanvasVideo/Video";

    public Jobs()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        World.Setup();
    }

    static string Play(string commands, params object[] args)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { Program.Run(new StringReader(string.Format(commands, args))); }
        finally { Console.SetOut(console); }
        Assert.DoesNotContain("error:", output.ToString());
        Assert.DoesNotContain("Exception", output.ToString());
        return output.ToString();
    }

    static T Get<T>(string path) => Program.Find(path).GetComponent<T>();
    static GameObject Find(string path) => Program.Find(path);
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{expected} != {actual}");

    [Fact]
    public void J1_AKeyLoadsTheNextScene()
    {
        Play("frames 2");
        Assert.Equal(0, Get<RectTransform>("Loader/Bar/Fill").rect.width);
        Play("key Space\nframes 1");
        Assert.Equal(("Loading...", 40f), (Get<TMP_Text>("Loader/Text").text, Get<RectTransform>("Loader/Bar/Fill").rect.width));
        Assert.Contains("load start: 0\nloading: 0.1", Play("frames 11"));
        Assert.Equal(("Initialising...", 360f), (Get<TMP_Text>("Loader/Text").text, Get<RectTransform>("Loader/Bar/Fill").rect.width));
        Play("frames 1");
        Assert.Null(Find("Loader"));
        Assert.True(Host.IsLive(Find("Menu")));
    }

    [Fact]
    public void J1_AKeptLoaderTakesTheNewSceneAndLoadsOnce_PastTheLastSceneThereIsNone()
    {
        Play("set Loader LoadNextScene m_DestroyOnLoad false\n" + ToWorld + "key Space\nframes 20");
        Assert.Contains("m_sceneNumber = 1", Play("show Loader LoadNextScene m_sceneNumber"));
        Assert.True(Host.IsLive(Find("Menu")));

        World.Setup();
        SceneManager.buildList.RemoveAt(1);
        Assert.Contains("no async...", Play("key Space\nframes 3"));
    }

    [Fact]
    public void J1_J2_AGamepadLoadsAndSelectsTheFirstTour()
    {
        Gamepad.current = new Gamepad { pressed = true };
        Play("frames 14");
        Assert.Equal(Find("Menu/Content/#0"), EventSystem.current.currentSelectedGameObject);
        Assert.StartsWith("<b>Tour A</b>", Get<TMP_Text>("Menu/Canvas/Text").text);
    }

    [Fact]
    public void J2_TheMenuPreviewsAndStartsTours()
    {
        Play(ToWorld + "call Menu/Content/#1 NarrationButton OnPointerEnter\naction ShowNarrations\nframes 1");
        Assert.Equal(new[] { "Tour A", "Tour B" }, Find("Menu/Content").GetComponentsInChildren<TMP_Text>().Select(t => t.text));
        Assert.Equal("<b>Tour B</b>\n\nA walk past 2 hotspots.", Get<TMP_Text>("Menu/Canvas/Text").text);
        Assert.Equal("Tour B image", Get<Image>("Menu/Canvas/Image").sprite.name);
        Assert.True(Find("Menu").activeSelf);
        Assert.False(Get<ChangeCameraMode>("Player").enabled);

        Play(Start, 1);
        Assert.Same(Get<EndText>("MainUI/EndText"), Get<Tour>("Tour B(Clone)").m_EndText);
        Assert.Equal((false, "Tour B", true), (Find("Menu").activeSelf, Get<TMP_Text>("MainUI/Title").text, Get<ChangeCameraMode>("Player").enabled));

        Play("call Menu NarrationSelection ShowTours\n" + Start, 0);
        Assert.Null(Find("Tour B(Clone)"));
        Assert.Equal("Tour A", Get<TMP_Text>("MainUI/Title").text);
        Play("call Menu NarrationSelection ShowTours\naction ShowNarrations\nframes 1");
        Assert.False(Find("Menu").activeSelf);
    }
}
