/*
 * Drives a full-screen CanvasGroup to fade to or from black, and loads scenes behind it. Awake
 * publishes the component as the static Instance and finds a child CanvasGroup if none is
 * assigned. Start either leaves the overlay clear or begins fully black and fades in. The load
 * methods run a coroutine that sets busy, fades or snaps to black, then calls
 * SceneManager.LoadScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class SceneFadeController : MonoBehaviour
{
    /// <summary>
    /// Overwritten by each Awake, so with several controllers it refers to the last one awakened.
    /// </summary>
    public static SceneFadeController Instance;

    [Header("Fade")]
    public CanvasGroup fadeCanvasGroup;

    [Header("Default Durations")]
    public float defaultFadeToBlackDuration = 1.0f;
    public float defaultFadeFromBlackDuration = 1.0f;

    [Header("Start Fade")]
    public bool fadeFromBlackOnStart = false;
    public float startFadeDuration = 1.0f;

    /// <summary>
    /// Set by either load coroutine and not cleared afterwards, so later load requests on the same
    /// instance return immediately.
    /// </summary>
    private bool busy;

    void Awake()
    {
        Instance = this;

        if (fadeCanvasGroup == null)
        {
            fadeCanvasGroup = GetComponentInChildren<CanvasGroup>(true);
        }
    }

    void Start()
    {
        if (fadeCanvasGroup == null)
        {
            return;
        }

        if (fadeFromBlackOnStart)
        {
            fadeCanvasGroup.alpha = 1f;
            // Blocking raycasts while black keeps clicks from reaching UI beneath; FadeFromBlack
            // releases this only when it finishes.
            fadeCanvasGroup.blocksRaycasts = true;
            StartCoroutine(FadeFromBlack(startFadeDuration));
        }
        else
        {
            fadeCanvasGroup.alpha = 0f;
            fadeCanvasGroup.blocksRaycasts = false;
        }
    }

    public void LoadSceneWithFade(string sceneName)
    {
        LoadSceneWithFade(sceneName, defaultFadeToBlackDuration);
    }

    public void LoadSceneWithFade(string sceneName, float fadeDuration)
    {
        if (busy)
        {
            return;
        }

        StartCoroutine(LoadSceneWithFadeCoroutine(sceneName, fadeDuration));
    }

    public void InstantBlackThenLoadScene(string sceneName, float holdBlackTime)
    {
        if (busy)
        {
            return;
        }

        StartCoroutine(InstantBlackThenLoadSceneCoroutine(sceneName, holdBlackTime));
    }

    /// <summary>
    /// Does not check or set busy, so it can be called directly without locking out later loads.
    /// </summary>
    public void InstantBlackOnly()
    {
        if (fadeCanvasGroup == null)
        {
            return;
        }

        fadeCanvasGroup.alpha = 1f;
        fadeCanvasGroup.blocksRaycasts = true;
        fadeCanvasGroup.interactable = false;
    }

    public IEnumerator FadeToBlack(float duration)
    {
        if (fadeCanvasGroup == null)
        {
            yield break;
        }

        fadeCanvasGroup.blocksRaycasts = true;
        fadeCanvasGroup.interactable = false;

        // The alpha lerps from its current value, so a fade started partway continues from there.
        // For example, with a start of 0.4 and a duration of 1, alpha is 0.7 after 0.5 s.
        float timer = 0f;
        float startAlpha = fadeCanvasGroup.alpha;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            fadeCanvasGroup.alpha = Mathf.Lerp(startAlpha, 1f, timer / duration);
            yield return null;
        }

        // A duration of zero or less skips the loop entirely; this assignment then sets full black
        // in one step.
        fadeCanvasGroup.alpha = 1f;
    }

    public IEnumerator FadeFromBlack(float duration)
    {
        if (fadeCanvasGroup == null)
        {
            yield break;
        }

        fadeCanvasGroup.blocksRaycasts = true;
        fadeCanvasGroup.interactable = false;

        float timer = 0f;
        float startAlpha = fadeCanvasGroup.alpha;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            fadeCanvasGroup.alpha = Mathf.Lerp(startAlpha, 0f, timer / duration);
            yield return null;
        }

        fadeCanvasGroup.alpha = 0f;
        // Raycasts are released only here, so input stays blocked until a fade-in runs to
        // completion.
        fadeCanvasGroup.blocksRaycasts = false;
    }

    IEnumerator LoadSceneWithFadeCoroutine(string sceneName, float fadeDuration)
    {
        busy = true;

        // Yielding on the nested coroutine makes the load wait until the fade has reached full
        // black.
        yield return StartCoroutine(FadeToBlack(fadeDuration));

        SceneManager.LoadScene(sceneName);
    }

    IEnumerator InstantBlackThenLoadSceneCoroutine(string sceneName, float holdBlackTime)
    {
        busy = true;

        InstantBlackOnly();

        // WaitForSeconds uses scaled time, so with Time.timeScale at 0 this hold would not end.
        yield return new WaitForSeconds(holdBlackTime);

        SceneManager.LoadScene(sceneName);
    }
}
