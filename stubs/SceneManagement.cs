// Stand-in for UnityEngine.SceneManagement: the build list is a list of scene builders that the host
// fills; one scene is loaded at a time, beside the objects kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public int buildIndex;
    public string name;
    internal int handle;
}

public enum LoadSceneMode { Single, Additive }

public static class SceneManager
{
    /// <summary>Host: the build list, a builder for each scene.</summary>
    public static readonly List<(string name, Action build)> buildList = new();
    internal static Scene active;
    internal static int building;
    static int handles;
    static AsyncOperation loading;

    public static event Action<Scene, LoadSceneMode> sceneLoaded;
    public static int sceneCountInBuildSettings => buildList.Count;
    public static Scene GetActiveScene() => active;

    /// <summary>Builds the scene, drops the old one, wakes the new one, then tells sceneLoaded.</summary>
    public static void LoadScene(int sceneBuildIndex)
    {
        var scene = new Scene { buildIndex = sceneBuildIndex, name = buildList[sceneBuildIndex].name, handle = ++handles };
        building = scene.handle;
        try { buildList[sceneBuildIndex].build(); }
        finally { building = 0; }
        foreach (var g in Roots(active.handle)) Host.Kill(g);
        active = scene;
        loading = null;
        foreach (var g in Roots(scene.handle)) Host.Refresh(g);
        sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
    }

    static List<GameObject> Roots(int handle) =>
        Host.all.Where(g => g.transform.parent == null && g.sceneHandle == handle && handle != 0).ToList();

    public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) =>
        sceneBuildIndex < buildList.Count ? loading = new AsyncOperation { scene = sceneBuildIndex } : null;

    /// <summary>Each frame the load goes on to 0.9, and is activated once that is allowed.</summary>
    internal static void Progress()
    {
        var op = loading;
        if (op == null) return;
        if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.1f);
        else if (op.allowSceneActivation)
        {
            LoadScene(op.scene);
            op.progress = 1;
            op.isDone = true;
        }
    }
}
