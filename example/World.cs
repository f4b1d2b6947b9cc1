/*
 * Builds the example's two scenes in code and loads the first. Setup resets Host, names layers 8
 * and 9, creates the five input actions, lists Loading and Build as build entries 0 and 1, and
 * loads entry 0. Loading makes a canvas whose LoadNextScene script gets a fill bar and a text.
 * Build makes the player with its camera, the path, the entrances and the main UI. It then adds
 * the narration menu with two tour prefabs and a button prefab, the settings and quit dialogs,
 * interactable spheres and two route walkers. Build sets palette and profile before the MakeTour
 * calls that read them.
 */
using System;
using TMPro;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using WELDAVIK.AI;

/// <summary>
/// The build list, as the project's scene files and settings hold it: 0 Loading, 1 World. Art is blank
/// placeholders.
/// </summary>
public static class World
{
    /// <summary>
    /// Created in Build and read by MakeTour, so every hotspot shares one palette and every
    /// teleporter one profile; the tours must be made after both are set.
    /// </summary>
    static ColourPalette palette;
    static VolumeProfile profile;

    /// <summary>Starts afresh with the project's layers, input actions and build list, and loads scene 0.</summary>
    public static void Setup()
    {
        // Clears all objects and pending frame work first, so calling Setup again starts from
        // nothing.
        Host.Reset();
        // Sphere below puts Skip and Pad on layer 8 and Tower and Hall on layer 9 by number; these
        // entries give those numbers names.
        LayerMask.Layers["Interact"] = 8;
        LayerMask.Layers["Buildings"] = 9;
        // Scripts look actions up by these names; any other name gives null from FindAction and
        // throws from the indexer.
        InputSystem.actions = new InputActionAsset("Move", "Look", "Attack", "ShowNarrations", "ShowMap");
        Resources.folder = AppContext.BaseDirectory;
        // Cleared before adding, so the indices stay 0 and 1 on a second Setup.
        SceneManager.buildList.Clear();
        SceneManager.buildList.Add(("Loading", Loading));
        SceneManager.buildList.Add(("World", Build));
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// The parent is set before the position, with worldPositionStays false, so position is local
    /// to the parent; with no parent it is a world position.
    /// </summary>
    static GameObject Go(string name, Transform parent, Vector3 position, params Type[] types)
    {
        var g = new GameObject(name, types);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        return g;
    }

    /// <summary>
    /// RectTransform is listed first so the GameObject gets it instead of a plain Transform;
    /// sizeDelta then holds the width and height.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float width, float height, params Type[] types)
    {
        var g = Go(name, parent, Vector3.zero, [typeof(RectTransform), .. types]);
        ((RectTransform)g.transform).sizeDelta = new Vector2(width, height);
        return g;
    }

    /// <summary>
    /// 4 by 3 pixels, so the sprite's aspect is 4:3. FitCanvasToImage therefore sizes a canvas 1.6
    /// wide to 1.6 × 3 / 4 = 1.2 high.
    /// </summary>
    static Sprite Blank(string name)
    {
        var sprite = Sprite.Create(new Texture2D(4, 3), new Rect(0, 0, 4, 3), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static void Loading()
    {
        var loader = Ui("Loader", null, 800, 600, typeof(Canvas));
        var bar = Ui("Bar", loader.transform, 410, 20, typeof(Image));
        var script = loader.AddComponent<LoadNextScene>();
        script.m_LoadingBar = (RectTransform)Ui("Fill", bar.transform, 0, 20, typeof(Image)).transform;
        script.m_Text = Ui("Text", loader.transform, 400, 40, typeof(TMP_Text)).GetComponent<TMP_Text>();
    }

    static void Build()
    {
        new GameObject("EventSystem", typeof(EventSystem));

        // A SphereCollider together with a Rigidbody lets the player set off trigger enter and
        // exit messages with the hotspots' trigger spheres.
        var player = Go("Player", null, Vector3.zero, typeof(NavMeshAgent), typeof(SphereCollider), typeof(Rigidbody),
            typeof(CameraGroundMovement), typeof(ChangeCameraMode), typeof(Interactor), typeof(RuntimeSettings));
        player.tag = "Player";
        // A child at eye height 1.6. CameraGroundMovement finds it through
        // GetComponentInChildren<Camera> and pitches it while yawing the player.
        var camera = Go("Camera", player.transform, new Vector3(0, 1.6f, 0), typeof(Camera), typeof(ShowUIText));
        camera.tag = "MainCamera";
        player.GetComponent<Interactor>().m_Camera = camera.GetComponent<Camera>();
        var settings = player.GetComponent<RuntimeSettings>();
        settings.m_ChangeCameraMode = player.GetComponent<ChangeCameraMode>();
        settings.m_CameraGroundMovement = player.GetComponent<CameraGroundMovement>();

        var path = Go("Path", null, Vector3.zero, typeof(NavMeshSurface), typeof(LineRenderer), typeof(HotspotTrail));
        path.tag = "path";
        path.GetComponent<LineRenderer>().sharedMaterial = new Material { name = "Trail" };
        Go("Entrance1", null, new Vector3(0, 0, 20)).tag = "entrance1";
        var entrance2 = Go("Entrance2", null, new Vector3(40, 0, 20));
        entrance2.tag = "entrance2";
        // Turned -90 degrees about Y, so its forward (0, 0, 1) becomes (-1, 0, 0), facing back
        // toward the origin from x = 40.
        entrance2.transform.rotation = Quaternion.Euler(0, -90, 0);

        var mainUI = Ui("MainUI", null, 1920, 1080, typeof(Canvas));
        Ui("Title", mainUI.transform, 800, 80, typeof(TMP_Text)).tag = "main_title";
        var map = Ui("Map", mainUI.transform, 400, 400, typeof(Image));
        // Map and EndText start inactive; the narration menu is given both below.
        map.SetActive(false);
        var endText = Ui("EndText", mainUI.transform, 600, 200, typeof(TMP_Text), typeof(EndText));
        endText.GetComponent<TMP_Text>().text = "Thank you for walking with us.";
        endText.SetActive(false);
        var gaze = Ui("Gaze", mainUI.transform, 800, 100, typeof(Text));
        camera.GetComponent<ShowUIText>().m_uiText = gaze.GetComponent<Text>();

        palette = ScriptableObject.CreateInstance<ColourPalette>();
        // Five colours, and hotspot i takes colour i, so Tour A uses indices 0 to 2 and Tour B
        // uses 0 to 1.
        palette.m_Colours = [Color.red, new Color(1, 0.5f, 0), new Color(1, 1, 0), new Color(0, 1, 0), new Color(0, 0, 1)];
        profile = ScriptableObject.CreateInstance<VolumeProfile>();
        profile.components.Add(ScriptableObject.CreateInstance<Vignette>());
        // Tour A starts at entrance 1 with a map and three hotspots along z; Tour B starts at
        // entrance 2 with no map and two hotspots.
        var tourA = MakeTour("Tour A", Tour.StartEntrance.One, Blank("Tour A map"), new(0, 0, 30), new(0, 0, 40), new(0, 0, 50));
        var tourB = MakeTour("Tour B", Tour.StartEntrance.Two, null, new(30, 0, 20), new(20, 0, 20));

        var button = Ui("Button", null, 300, 60, typeof(Button), typeof(NarrationButton));
        Ui("Label", button.transform, 300, 60, typeof(TMP_Text));
        // Built in the scene and then taken out as a template, so Host neither wakes nor updates
        // it.
        Host.Prefab(button);

        var menu = Ui("Menu", null, 1920, 1080, typeof(NarrationSelection));
        var content = Ui("Content", menu.transform, 400, 800);
        var preview = Ui("Canvas", menu.transform, 800, 800, typeof(Canvas));
        Ui("Image", preview.transform, 600, 300, typeof(Image));
        Ui("Text", preview.transform, 600, 300, typeof(TMP_Text));
        var selection = menu.GetComponent<NarrationSelection>();
        selection.m_Player = player;
        selection.m_MainUI = mainUI;
        selection.m_TourPrefabs = [tourA, tourB];
        selection.m_TourButtonPrefab = button.GetComponent<NarrationButton>();
        selection.m_Content = content.transform;
        selection.m_EndText = endText.GetComponent<EndText>();
        selection.m_MapImage = map.GetComponent<Image>();

        var dialog = Ui("Settings", null, 600, 400, typeof(SettingsDialog), typeof(Toggleable));
        Ui("Invert", dialog.transform, 400, 40, typeof(Toggle));
        Ui("MouseX", dialog.transform, 400, 40, typeof(Slider));
        Ui("MouseY", dialog.transform, 400, 40, typeof(Slider));
        dialog.GetComponent<SettingsDialog>().m_Settings = settings;
        // Both dialogs start inactive; QuitDialog is linked to the settings dialog.
        dialog.SetActive(false);
        var quit = Ui("Quit", null, 400, 200, typeof(QuitDialog));
        Ui("Yes", quit.transform, 150, 50, typeof(Button));
        Ui("No", quit.transform, 150, 50, typeof(Button));
        quit.GetComponent<QuitDialog>().m_SettingsDialog = dialog.GetComponent<SettingsDialog>();
        quit.SetActive(false);

        // Skip and Pad are radius-1 spheres on layer 8. Tower and Hall are radius 3 on layer 9 and
        // sit at y 1.6, the camera's starting height, so a level gaze from the player meets their
        // centres.
        Sphere("Skip", new Vector3(5, 1, 20), 1, 8, typeof(SkipHotspotInteractable));
        // Pad's Teleporter aims at Entrance2 and uses the shared profile.
        var pad = Sphere("Pad", new Vector3(0, 1, -8), 1, 8, typeof(Teleporter)).GetComponent<Teleporter>();
        pad.m_Target = entrance2.transform;
        pad.m_VolumeProfile = profile;
        Sphere("Tower", new Vector3(-15, 1.6f, 0), 3, 9);
        Sphere("Hall", new Vector3(15, 1.6f, 0), 3, 9);
        Go("LightWall", null, new Vector3(0, 2, -20), typeof(Renderer), typeof(LightWall))
            .GetComponent<Renderer>().sharedMaterial = new Material { name = "Wall" };
        Go("Sky", null, Vector3.zero, typeof(Skyrotate_Script));
        // Walker starts at z = -36 and follows a looping route of four nodes; Walker2 follows a
        // non-looping route of three.
        Walker("Walker", "Route", true, new Vector3(-30, 0, -36), new(-30, 0, -30), new(-30, 0, -20), new(-20, 0, -20));
        Walker("Walker2", "Route2", false, new Vector3(30, 0, -36), new(30, 0, -30), new(30, 0, -20));
    }

    static GameObject Sphere(string name, Vector3 position, float radius, int layer, params Type[] types)
    {
        // Not a trigger, so Physics.Raycast can hit it on its layer even when asked to ignore
        // triggers.
        var g = Go(name, null, position, [typeof(SphereCollider), .. types]);
        g.GetComponent<SphereCollider>().radius = radius;
        g.layer = layer;
        return g;
    }

    /// <summary>A tour prefab: a hotspot child for each spot, in order.</summary>
    static Tour MakeTour(string name, Tour.StartEntrance entrance, Sprite map, params Vector3[] spots)
    {
        // Each tour root carries a Teleporter with the shared profile and is tagged "tour".
        var g = Go(name, null, Vector3.zero, typeof(Tour), typeof(Teleporter));
        g.tag = "tour";
        var tour = g.GetComponent<Tour>();
        tour.m_Title = name;
        tour.m_Description = $"A walk past {spots.Length} hotspots.";
        tour.m_Image = Blank(name + " image");
        tour.m_Map = map;
        tour.m_StartEntrance = entrance;
        tour.m_HotspotRadius = 2;
        g.GetComponent<Teleporter>().m_VolumeProfile = profile;
        for (var i = 0; i < spots.Length; i++)
        {
            // Names count from 1 while palette indices count from 0, so Hotspot 1 takes colour 0.
            var h = Go($"Hotspot {i + 1}", g.transform, spots[i], typeof(AudioSource), typeof(SphereCollider), typeof(Hotspot), typeof(HotspotAudio));
            // A trigger, so overlapping the player's Rigidbody sphere sends enter and exit
            // messages.
            h.GetComponent<SphereCollider>().isTrigger = true;
            var hotspot = h.GetComponent<Hotspot>();
            hotspot.m_Palette = palette;
            hotspot.m_PaletteIndex = i;
            h.GetComponent<HotspotAudio>().m_AudioSource = h.GetComponent<AudioSource>();
            // After the loop, canvas holds the last one made, HotspotCanvasVideo at x = 2, which
            // the Video child below goes under.
            Transform canvas = null;
            // The text panel sits in the middle, the image at x = -2 and the video at x = 2, all
            // 1.5 above the hotspot.
            foreach (var (n, x) in new[] { ("HotspotCanvasText", 0), ("HotspotCanvasImg", -2), ("HotspotCanvasVideo", 2) })
            {
                canvas = Ui(n, h.transform, 1.6f, 0.9f, typeof(Canvas)).transform;
                canvas.localPosition = new Vector3(x, 1.5f, 0);
                Ui("Panel", canvas, 1.6f, 0.9f, typeof(Image)).GetComponent<Image>().sprite = Blank("Panel");
            }
            // Only the image canvas resizes itself to its panel sprite's aspect.
            h.transform.Find("HotspotCanvasImg").gameObject.AddComponent<FitCanvasToImage>();
            var video = Ui("Video", canvas, 1.6f, 0.9f, typeof(VideoPlayer), typeof(RawImage), typeof(HotspotVideo), typeof(VideoControls));
            video.GetComponent<VideoControls>().m_video = video.GetComponent<HotspotVideo>();
        }
        // Prefab sets only the root's scene handle, but liveness is judged from the root, so the
        // whole tour tree stays out of the scene.
        Host.Prefab(g);
        return tour;
    }

    static void Walker(string name, string route, bool loop, Vector3 start, params Vector3[] nodes)
    {
        // The route object holds the AIPath, and its nodes are children in the order given, named
        // Node 0 upward.
        var path = Go(route, null, Vector3.zero, typeof(AIPath)).GetComponent<AIPath>();
        path.loop = loop;
        for (var i = 0; i < nodes.Length; i++) Go($"Node {i}", path.transform, nodes[i], typeof(AIPathNode));
        var walker = Go(name, null, start, typeof(NavMeshAgent), typeof(Animator), typeof(AIAgent));
        // The walk controller: while IsMoving, a blend that moves by X (sideways) and Z (forward).
        walker.GetComponent<Animator>().controller = a => a.GetBool(Animator.StringToHash("IsMoving"))
            ? new Vector3(a.GetFloat(Animator.StringToHash("X")), 0, a.GetFloat(Animator.StringToHash("Z"))) : Vector3.zero;
        var agent = walker.GetComponent<AIAgent>();
        agent.path = path;
        agent.autoStart = true;
    }
}
