/*
 * Each test writes a script of commands, runs it through Program.Run with the console captured,
 * and then checks the scene found by path through Program.Find. Play applies string.Format to
 * every script and fails the test when the output holds "error:" or "Exception", so each run also
 * checks that it logged no error. The constructor gives each test its own prefs file and rebuilds
 * the world, and the tests run one at a time because they share static state: Console.Out,
 * EventSystem.current, Gamepad.current, Application.isPlaying and the scene build list.
 */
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
    /// <summary>
    /// ToWorld is Space plus 13 frames: one frame shows the bar, eleven more reach
    /// "Initialising...", and one more removes the loader, as AKeyLoadsTheNextScene traces. Start
    /// is a format string whose {0} picks the tour's menu button, for example 1 gives "#1" and
    /// starts Tour B.
    /// </summary>
    const string ToWorld = "key Space\nframes 13\n", Start = "call Menu/Content/#{0} NarrationButton OnSelect\nframes 30\n";
    /// <summary>
    /// Both paths point into the spawned clone of Tour A, not into the scene's own Tour A.
    /// </summary>
    const string Spot = "Tour A(Clone)/Hotspot 1", Video = Spot + "/HotspotCanvasVideo/Video";

    public Jobs()
    {
        // A fresh temp file per test keeps saved settings from one test out of the next, and the
        // settings test relies on it staying the same across its second World.Setup.
        PlayerPrefs.path = Path.GetTempFileName();
        World.Setup();
    }

    /// <summary>
    /// The captured text holds only this call's output, so Contains checks on the return value see
    /// only the commands passed here.
    /// </summary>
    static string Play(string commands, params object[] args)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        // Format runs even with no args, so a literal brace in a script would have to be doubled.
        // The finally block puts the console back even when Run throws.
        try { Program.Run(new StringReader(string.Format(commands, args))); }
        finally { Console.SetOut(console); }
        Assert.DoesNotContain("error:", output.ToString());
        Assert.DoesNotContain("Exception", output.ToString());
        return output.ToString();
    }

    static T Get<T>(string path) => Program.Find(path).GetComponent<T>();
    static GameObject Find(string path) => Program.Find(path);
    /// <summary>
    /// Passes when the two points are less than 0.01 apart, and the message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{expected} != {actual}");

    [Fact]
    public void AKeyLoadsTheNextScene()
    {
        Play("frames 2");
        // Two frames without a key leave the fill at zero width.
        Assert.Equal(0, Get<RectTransform>("Loader/Bar/Fill").rect.width);
        Play("key Space\nframes 1");
        // One frame after Space the fill is 40 wide, and after eleven more frames it is 360.
        Assert.Equal(("Loading...", 40f), (Get<TMP_Text>("Loader/Text").text, Get<RectTransform>("Loader/Bar/Fill").rect.width));
        Assert.Contains("load start: 0\nloading: 0.1", Play("frames 11"));
        Assert.Equal(("Initialising...", 360f), (Get<TMP_Text>("Loader/Text").text, Get<RectTransform>("Loader/Bar/Fill").rect.width));
        Play("frames 1");
        Assert.Null(Find("Loader"));
        Assert.True(Host.IsLive(Find("Menu")));
    }

    [Fact]
    public void AKeptLoaderTakesTheNewSceneAndLoadsAgain_PastTheLastSceneThereIsNone()
    {
        // With m_DestroyOnLoad false the loader survives into the menu scene, and a second Space
        // moves it on to scene number 1.
        Play("set Loader LoadNextScene m_DestroyOnLoad false\n" + ToWorld + "key Space\nframes 20");
        Assert.Contains("m_sceneNumber = 1", Play("show Loader LoadNextScene m_sceneNumber"));
        Assert.True(Host.IsLive(Find("Menu")));
        // Pressing again after the last scene logs "no async..." and loads nothing.
        Assert.Contains("no async...", Play("frames 30\nkey Space\nframes 3"));
    }

    [Fact]
    public void ALoaderInALaterSceneLoadsTheSceneAfterIt()
    {
        // An empty scene at index 0 shifts the loader's scene to index 1, so reaching the menu
        // shows the loader loads the scene after its own rather than a fixed index.
        SceneManager.buildList.Insert(0, ("Blank", () => { }));
        SceneManager.LoadScene(1);
        Play(ToWorld);
        Assert.True(Host.IsLive(Find("Menu")));
    }

    [Fact]
    public void AGamepadLoadsAndSelectsTheFirstTour()
    {
        // A pressed gamepad acts like Space, and 14 frames give the 13 load frames plus one more
        // for the first button to be selected.
        Gamepad.current = new Gamepad { pressed = true };
        Play("frames 14");
        Assert.Equal(Find("Menu/Content/#0"), EventSystem.current.currentSelectedGameObject);
        Assert.StartsWith("<b>Tour A</b>", Get<TMP_Text>("Menu/Canvas/Text").text);
    }

    [Fact]
    public void TheMenuPreviewsAndStartsTours()
    {
        // Hovering #1 previews Tour B, and the menu stays open with camera control off.
        Play(ToWorld + "call Menu/Content/#1 NarrationButton OnPointerEnter\naction ShowNarrations\nframes 1");
        Assert.Equal(new[] { "Tour A", "Tour B" }, Find("Menu/Content").GetComponentsInChildren<TMP_Text>().Select(t => t.text));
        Assert.Equal("<b>Tour B</b>\n\nA walk past 2 hotspots.", Get<TMP_Text>("Menu/Canvas/Text").text);
        Assert.Equal("Tour B image", Get<Image>("Menu/Canvas/Image").sprite.name);
        Assert.True(Find("Menu").activeSelf);
        Assert.False(Get<ChangeCameraMode>("Player").enabled);

        // Selecting #1 spawns the Tour B clone, wires it to MainUI/EndText, closes the menu and
        // turns camera control back on.
        Play(Start, 1);
        Assert.Same(Get<EndText>("MainUI/EndText"), Get<Tour>("Tour B(Clone)").m_EndText);
        Assert.Equal((false, "Tour B", true), (Find("Menu").activeSelf, Get<TMP_Text>("MainUI/Title").text, Get<ChangeCameraMode>("Player").enabled));

        // Starting Tour A from the reopened menu destroys the Tour B clone.
        Play("call Menu NarrationSelection ShowTours\n" + Start, 0);
        Assert.Null(Find("Tour B(Clone)"));
        Assert.Equal("Tour A", Get<TMP_Text>("MainUI/Title").text);
        // The ShowNarrations action after ShowTours leaves the menu hidden.
        Play("call Menu NarrationSelection ShowTours\naction ShowNarrations\nframes 1");
        Assert.False(Find("Menu").activeSelf);
    }

    [Fact]
    public void AGuidedTourRunsFromTheEntranceToTheEnd()
    {
        Play(ToWorld + "call Menu/Content/#0 NarrationButton OnSelect\nframes 6");
        var vignette = Get<Teleporter>("Tour A(Clone)").m_Vignette;
        // Six frames in, the teleport vignette is still active and above 0.3.
        Assert.True(vignette.active && vignette.intensity.value > 0.3f);
        var trail = Get<LineRenderer>("Path");
        // The noise map's pixels are saved so the later check can show they are rewritten over the
        // next 24 frames.
        var noise = (Texture2D)trail.sharedMaterial.GetTexture("_NoiseMap");
        var pixels = noise.GetPixels();
        Play("frames 24");
        Assert.False(vignette.active);
        Assert.NotEqual(pixels, noise.GetPixels());
        var player = Find("Player").transform;
        // The player ends at the entrance (0,0,20), and the trail's second point sits at the first
        // hotspot, 1.15 above the ground.
        Near(new Vector3(0, 0, 20), player.position);
        Near(new Vector3(0, 1.15f, 30), trail.GetPosition(1));
        Assert.Equal(new Color(1, 0.5f, 0), Get<Image>("Tour A(Clone)/Hotspot 2/HotspotCanvasVideo/Panel").color);
        Assert.Equal(-0.2f, Find(Spot + "/HotspotCanvasText").transform.localPosition.z, 3);

        var tour = Get<Tour>("Tour A(Clone)");
        // Walking forward for 70 frames reaches Hotspot 1, which sets the index to 1 and starts
        // its audio and video.
        Play("hold Move 0 1\nframes 70");
        Assert.Equal(1, tour.HotspotIndex);
        Assert.True(Get<AudioSource>(Spot).isPlaying && Get<VideoPlayer>(Video).isPlaying);
        // Warping away to z 49 and back stops the audio, and the index stays at 1, so a revisit
        // does not count again.
        Play("frames 50\nhold Move 0 0\ncall Player NavMeshAgent Warp 0,0,49\nframes 1\ncall Player NavMeshAgent Warp 0,0,20\nframes 1");
        Assert.False(Get<AudioSource>(Spot).isPlaying);
        Assert.Equal(1, tour.HotspotIndex);

        // Plus jumps the player to (0,0,35) facing forward.
        Play("key Plus\nframes 1");
        Near(new Vector3(0, 0, 35), player.position);
        Near(Vector3.forward, player.forward);
        // ShowMap toggles the map: the first call shows it and the second hides it.
        Play("action ShowMap\nframes 1");
        Assert.True(Find("MainUI/Map").activeSelf);
        Play("action ShowMap\nframes 1");
        Assert.False(Find("MainUI/Map").activeSelf);

        // Walking forward for 160 frames reaches the final hotspot, which completes the tour and
        // shows the end text.
        var output = Play("hold Move 0 1\nframes 160\nhold Move 0 0");
        Assert.Contains("Final Hotspot", output);
        Assert.Contains("TOUR COMPLETE", output);
        Assert.True(tour.IsComplete && Find("MainUI/EndText").activeSelf);
        Play("frames 120");
        // After 120 more frames the end text rests at (960,540).
        Near(new Vector3(960, 540, 0), Find("MainUI/EndText").transform.position);

        // Deactivating the clone clears the trail and the title and hides the end text.
        Play("call Tour A(Clone) GameObject SetActive false");
        Assert.Equal((0, "", false), (trail.positionCount, Get<TMP_Text>("MainUI/Title").text, Find("MainUI/EndText").activeSelf));
    }

    [Fact]
    public void TourBStartsAtEntranceTwoWithNoMapToShow_NoPaletteAndATransChildAreAllowed()
    {
        Play(ToWorld);
        // An extra child named End_trans and a hotspot with no palette must start without error,
        // since Play fails on any logged error.
        new GameObject("End_trans").transform.SetParent(Find("Tour B").transform);
        Get<Hotspot>("Tour B/Hotspot 1").m_Palette = null;
        Play(Start + "action ShowMap\nframes 1", 1);
        // Tour B places the player at its entrance, (40,0,20).
        Near(new Vector3(40, 0, 20), Find("Player").transform.position);
        Assert.False(Find("MainUI/Map").activeSelf);
        Assert.Equal(-0.2f, Find("Tour B(Clone)/Hotspot 1/HotspotCanvasText").transform.localPosition.z, 3);
    }

    [Fact]
    public void HotspotMediaFollowsItsButtons()
    {
        // Here {0} is 0 for Start and {1} is Spot, and Play then TogglePlay leaves the audio
        // paused.
        Play(ToWorld + Start + "call {1} HotspotAudio Play\ncall {1} HotspotAudio TogglePlay", 0, Spot);
        var audio = Get<AudioSource>(Spot);
        Assert.False(audio.isPlaying);
        // Resuming, stepping forward twice and back once leaves the audio playing at 10 seconds.
        Play("call {0} HotspotAudio TogglePlay\ncall {0} HotspotAudio Fwd\ncall {0} HotspotAudio Fwd\ncall {0} HotspotAudio Back", Spot);
        Assert.Equal((true, 10f), (audio.isPlaying, audio.time));
        Play("call {0} HotspotAudio Stop", Spot);
        Assert.False(audio.isPlaying);

        var player = Get<VideoPlayer>(Video);
        var image = Get<RawImage>(Video);
        // The video is not playing in the same call as Play; it only plays after the next frame.
        Play("call {0} VideoControls Play", Video);
        Assert.False(player.isPlaying);
        Play("frames 1");
        // Once playing, the image turns white and shows the player's texture.
        Assert.Equal((true, Color.white, player.texture), (player.isPlaying, image.color, image.texture));
        Play("call {0} VideoControls TogglePlay", Video);
        Assert.False(player.isPlaying);
        Play("call {0} VideoControls TogglePlay\ncall {0} VideoControls Fwd\ncall {0} VideoControls Fwd\ncall {0} VideoControls Back", Video);
        Assert.Equal((true, 10d), (player.isPlaying, player.time));
        Play("call {0} VideoControls Stop", Video);
        // Stop turns the image black and clears its texture.
        Assert.Equal((Color.black, (Texture)null), (image.color, image.texture));
        Play("call {0} VideoControls TogglePlay\nframes 1", Video);
        Assert.True(player.isPlaying);
    }

    [Fact]
    public void InteractingTeleportsFromThePadAndSkipsHotspots()
    {
        // Facing away from the pad at z 3, Attack does not teleport.
        Play(ToWorld + "call Player NavMeshAgent Warp 0,0,3\ncall Player Transform LookAt 0,0,-8\naction Attack\nframes 20");
        var player = Find("Player").transform;
        Near(new Vector3(0, 0, 3), player.position);
        // Facing -x from the same spot also does not teleport.
        Play("call Player Transform LookAt -15,0,3\naction Attack\nframes 20");
        Near(new Vector3(0, 0, 3), player.position);
        // With the pad's collider made a trigger, facing it does not teleport either.
        Play("call Player NavMeshAgent Warp 0,0,1\ncall Player Transform LookAt 0,0,-8\nset Pad SphereCollider isTrigger true\naction Attack\nframes 20");
        Near(new Vector3(0, 0, 1), player.position);
        // With a solid collider, Attack takes the player to (40,0,20) facing -x.
        Play("set Pad SphereCollider isTrigger false\naction Attack\nframes 20");
        Near(new Vector3(40, 0, 20), player.position);
        Near(new Vector3(-1, 0, 0), player.forward);

        // Looking at Tour B's first hotspot and pressing Attack skips it, so the index becomes 1,
        // and a second Attack completes the tour.
        Play(Start + "call Player NavMeshAgent Warp 0,0,20\ncall Player Transform LookAt 5,0,20\naction Attack\nframes 1", 1);
        var tour = Get<Tour>("Tour B(Clone)");
        Assert.Equal(1, tour.HotspotIndex);
        Assert.Contains("TOUR COMPLETE", Play("action Attack\nframes 1"));
        Assert.True(tour.IsComplete && Find("MainUI/EndText").activeSelf);
    }

    [Fact]
    public void SettingsApplyOrCancelAndAreKeptForTheNextRun()
    {
        // Before a tour starts, look and move input change neither position nor facing.
        Play(ToWorld + "hold Look 10 10\nhold Move 0 1\nframes 1\nhold Look 0 0\nhold Move 0 0");
        var player = Find("Player").transform;
        Near(Vector3.zero, player.position);
        Near(Vector3.forward, player.forward);
        Play(Start + "hold Look 10 10\nframes 1\nhold Look 0 0", 0);
        var camera = Find("Player/Camera").transform;
        // One frame of look (10,10) in a tour gives pitch -5 (355) and yaw 5 at the default
        // settings.
        Near(new Vector3(355, 5, 0), camera.eulerAngles);

        // Edit opens the settings, turns camera control off, and sets invert on with mouse X 0.9
        // and mouse Y 0.2.
        const string Edit = "call Settings Toggleable Toggle\nset Player ChangeCameraMode enabled false\n" +
            "call Player RuntimeSettings OnInvert true\ncall Player RuntimeSettings OnMouseX 0.9\ncall Player RuntimeSettings OnMouseY 0.2\n";
        Play(Edit + "hold Move 0 1\nframes 1\nhold Move 0 0");
        // Move input does not shift the player from the entrance while settings are open, and
        // focus goes to Invert.
        Near(new Vector3(0, 0, 20), player.position);
        Assert.Equal(Find("Settings/Invert"), EventSystem.current.currentSelectedGameObject);
        Play("call Settings SettingsDialog Cancel\nhold Look 10 10\nframes 1\nhold Look 0 0");
        // After Cancel the same look adds another -5 and 5, from (355,5) to (350,10), so the edits
        // were dropped.
        Near(new Vector3(350, 10, 0), camera.eulerAngles);
        Play(Edit + "call Settings SettingsDialog Apply\nhold Look 10 10\nframes 1\nhold Look 0 0");
        // After Apply the look adds +2 to pitch (inverted, 10 × 0.2) and +9 to yaw (10 × 0.9),
        // from (350,10) to (352,19).
        Near(new Vector3(352, 19, 0), camera.eulerAngles);
        Assert.True(Get<ChangeCameraMode>("Player").enabled);

        // Rebuilding the world with the same prefs file stands in for the next run, and the
        // applied values come back.
        World.Setup();
        Play(ToWorld + "call Settings Toggleable Toggle");
        var movement = Get<CameraGroundMovement>("Player");
        Assert.Equal((true, 0.9f, 0.2f), (movement.m_InvertY, movement.m_MouseX, movement.m_MouseY));
        Assert.Equal((true, 0.9f, 0.2f), (Get<Toggle>("Settings/Invert").isOn, Get<Slider>("Settings/MouseX").value, Get<Slider>("Settings/MouseY").value));
    }

    [Fact]
    public void TheQuitDialogGivesFocusBackOrQuits()
    {
        Play(ToWorld + "call Settings Toggleable Toggle\ncall Settings SettingsDialog Cancel\ncall Quit GameObject SetActive true");
        // Opening the quit dialog selects Yes.
        Assert.Equal(Find("Quit/Yes"), EventSystem.current.currentSelectedGameObject);
        Play("call Quit QuitDialog Cancel");
        // Cancel returns focus to the control selected before, Settings/Invert.
        Assert.Equal(Find("Settings/Invert"), EventSystem.current.currentSelectedGameObject);
        // After Apply and one frame, the output ends at "quit", so the show command prints
        // nothing.
        Assert.EndsWith("quit\n", Play("call Quit GameObject SetActive true\ncall Quit QuitDialog Apply\nframes 1\nshow Player GameObject name"));
    }

    [Fact]
    public void GazeTextLightWallAndSky()
    {
        Play(ToWorld + "call Player Transform LookAt -15,0,0\nframes 1");
        var gaze = Get<Text>("MainUI/Gaze");
        // Looking at the tower shows its text.
        Assert.Equal("The Tower: placeholder for its poem.", gaze.text);
        // Looking at the Hall logs that the building is missing and clears the text.
        Assert.Contains("Cannot find building: Hall", Play("call Player Transform LookAt 15,0,0\nframes 1"));
        Assert.Equal("", gaze.text);
        Play("call Player Transform LookAt -15,0,0\nframes 1\ncall Player Transform LookAt 0,0,-1\nframes 1");
        Assert.Equal("", gaze.text);

        var wall = Get<Renderer>("LightWall");
        // L sets the wall's emission to white times LinearToGammaSpace(4), on its material and in
        // DynamicGI alike.
        Play("key L\nframes 1");
        var emission = Color.white * Mathf.LinearToGammaSpace(4);
        Assert.Equal((emission, emission), (wall.material.GetColor("_EmissionColor"), DynamicGI.emissive[wall]));

        var sky = Find("Sky").transform;
        var yaw = sky.eulerAngles.y;
        Play("frames 60");
        // Sixty frames turn the sky one degree.
        Assert.Equal(yaw + 1, sky.eulerAngles.y, 3);
    }

    [Fact]
    public void WalkersFollowTheirPaths()
    {
        var output = Play(ToWorld + "frames 200");
        var walker = Find("Walker").transform;
        // After 200 frames the first walker has logged its nodes and is within 2.5 of node 2 at
        // (-20,0,-20), and Walker2 has logged that it stopped.
        Assert.Contains("Node: Node 0 (WELDAVIK.AI.AIPathNode)", output);
        Assert.True(Vector3.Distance(new Vector3(-20, 0, -20), walker.position) < 2.5f, "at node 2");
        Assert.Contains("Setting move to false...", output);
        var stopped = Find("Walker2").transform.position;
        Play("frames 40");
        // Forty more frames send the walker back past z -21, while Walker2 stays put with IsMoving
        // false.
        Assert.True(walker.position.z < -21, "back toward node 0");
        Near(stopped, Find("Walker2").transform.position);
        Assert.False(Get<Animator>("Walker2").GetBool(Animator.StringToHash("IsMoving")));
        // Giving Walker2 the Route path starts it moving toward -x again.
        Play("call Walker2 AIAgent setPath Route\nframes 30");
        Assert.True(Find("Walker2").transform.position.x < stopped.x);
    }

    [Fact]
    public void EditorCallsValidatePlaceAndDraw()
    {
        Play(ToWorld + "call Menu/Content/#0 NarrationButton OnSelect\nframes 1\ncall Tour A(Clone) Tour OnDrawGizmosSelected");
        // The gizmo strip starts 2 above the clone's first hotspot.
        Near(new Vector3(0, 2, 30), Gizmos.lineStrip[0]);
        // With isPlaying false, the drawing follows the hotspot after it moves to z 10. isPlaying
        // is static, so it is set back to true straight after.
        Play("set {0} Transform position 0,0,10\nset - Application isPlaying false\ncall Tour A(Clone) Tour OnDrawGizmosSelected", Spot);
        Application.isPlaying = true;
        Near(new Vector3(0, 2, 10), Gizmos.lineStrip[0]);

        // Prefab names the scene's own Tour A, not the clone.
        const string Prefab = "Tour A/Hotspot 1";
        // OnValidate copies the trigger radius 3 to the audio's max distance and to the collider,
        // and palette index 4 gives blue.
        Play("set {0} Hotspot m_TriggerRadius 3\nset {0} Hotspot m_PaletteIndex 4\ncall {0} Hotspot OnValidate", Prefab);
        Assert.Equal((3f, 3f), (Get<AudioSource>(Prefab).maxDistance, Get<SphereCollider>(Prefab).radius));
        Assert.Equal(new Color(0, 0, 1), Get<Image>(Prefab + "/HotspotCanvasImg/Panel").color);
        // Index 7 leaves the earlier blue in place.
        Play("set {0} Hotspot m_PaletteIndex 7\ncall {0} Hotspot OnValidate", Prefab);
        Assert.Equal(new Color(0, 0, 1), Get<Image>(Prefab + "/HotspotCanvasImg/Panel").color);

        // Hotspot 2 at height 30 cannot be placed, while Hotspot 3 drops to the ground at
        // (0,0,50).
        var output = Play("set Tour A/Hotspot 2 Transform position 0,30,40\nset Tour A/Hotspot 3 Transform position 0,3,50\n" +
            "call Tour A Tour PlaceHotspotsOnSurface\ncall Tour A Tour PlaceElementsAboveSurface\ncall {0} Hotspot OnDrawGizmosSelected", Prefab);
        Assert.Contains("Cannot place hotspot Hotspot 2 (1)", output);
        Near(new Vector3(0, 0, 50), Find("Tour A/Hotspot 3").transform.position);
        // The elements are already on the ground, so the distance is 0, and they are moved up 0.2.
        Assert.Contains("Dist to ground: 0\nActual dist to move: 0.2", output);
        Assert.Contains("Hotspot: Hotspot 3;", output);
        // The text canvas ends 1.7 above the ground, and the wire cube's centre is at 1.08.
        Near(new Vector3(0, 1.7f, 30), Find(Prefab + "/HotspotCanvasText").transform.position);
        Near(new Vector3(0, 1.08f, 30), Gizmos.wireCube.center);
    }
}
