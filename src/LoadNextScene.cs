/*
 * Waits for any key or gamepad press, then loads the next scene in the build asynchronously while
 * a loading bar grows with its progress. The current index comes from the active scene in Start
 * and is refreshed by the sceneLoaded callback, which matters when the object survives loads
 * because m_DestroyOnLoad is off.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>Load the next scene. It can be set not to DestroyOnLoad.</summary>
public class LoadNextScene : MonoBehaviour
{
    public bool m_DestroyOnLoad = true;
    public RectTransform m_LoadingBar;

    public TMP_Text m_Text;

    private int m_sceneNumber;

    private float m_progressWidth;
    private Coroutine m_loadCoroutine;

    private void Start()
    {
        m_sceneNumber = SceneManager.GetActiveScene().buildIndex;
        // The bar's full width is the parent's width less 10; a parent 410 wide gives 400, so
        // progress 0.45 draws 180.
        m_progressWidth = m_LoadingBar.parent.GetComponent<RectTransform>().rect.width - 10;
        m_LoadingBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);

        if (!m_DestroyOnLoad) DontDestroyOnLoad(gameObject);
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLoadScene;
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnLoadScene;
    }

    public void OnLoadScene(Scene scene, LoadSceneMode loadSceneMode)
    {
        m_sceneNumber = scene.buildIndex;
    }


    private IEnumerator LoadNext()
    {
        yield return 0;
        var op = SceneManager.LoadSceneAsync(m_sceneNumber + 1);
        if (op == null)
        {
            print("no async...");
            yield break;
        }

        print("load start: " + op.progress);
        // While activation is held back, progress stops at 0.9, which is the value the first wait
        // loop watches for.
        op.allowSceneActivation = false;
        m_Text.text = "Loading...";
        m_LoadingBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, op.progress * m_progressWidth);
        yield return 0;
        print("loading: " + op.progress);
        while (op.progress < 0.9f)
        {
            m_LoadingBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, op.progress * m_progressWidth);
            yield return new WaitForSeconds(0.1f);
        }

        m_Text.text = "Initialising...";
        // Allowing activation lets the load finish; the bar is then updated once a second until it
        // is done.
        op.allowSceneActivation = true;

        while (!op.isDone)
        {
            m_LoadingBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, op.progress * m_progressWidth);
            yield return new WaitForSeconds(1f);
        }

        m_loadCoroutine = null;
    }

    private void Update()
    {
        // m_loadCoroutine is cleared when a load finishes, so an instance runs one load at a time.
        if (m_loadCoroutine != null) return;

        if (!Input.anyKeyDown && (Gamepad.current == null || !Gamepad.current.enabled || !Gamepad.current.IsPressed()))
            return;

        // No load starts once the index reaches the build's scene count.
        if (SceneManager.sceneCountInBuildSettings <= m_sceneNumber) return;

        m_Text.text = "Loading...";
        // The bar jumps to 10% at once, before the coroutine's first frame runs.
        m_LoadingBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0.1f * m_progressWidth);
        m_loadCoroutine = StartCoroutine(LoadNext());
    }
}
