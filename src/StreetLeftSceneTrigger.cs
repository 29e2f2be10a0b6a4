/*
 * Walks the player off to the right while the screen fades to black, then loads the next scene.
 * Start finds the player's parts and readies an invisible black overlay; the first Player entry
 * starts LeaveSceneSequence, which freezes control, runs the fade coroutine alongside a scripted
 * walk of walkDistance, waits for the fade and loads nextSceneName when loadNextScene is set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StreetLeftSceneTrigger : MonoBehaviour
{
    [Header("Next Scene")]
    public string nextSceneName = "SchoolCorridor";
    public bool loadNextScene = true;

    [Header("Player")]
    public Transform playerRoot;
    public Animator playerAnimator;
    public PlayerMovement playerMovement;
    public PlayerFakeJump playerJump;
    public Rigidbody2D playerRb;

    [Header("Auto Walk")]
    public float walkSpeed = 1.3f;
    public float walkDistance = 3.0f;

    [Header("Animation Parameters")]
    public string speedParameter = "Speed";
    public string lastXParameter = "LastX";

    [Header("Objects To Ignore / Disable")]
    public GameObject borderRight;

    [Header("Fade")]
    public Image fadeScreen;
    public CanvasGroup fadeCanvasGroup;
    public float fadeDuration = 1.5f;

    private bool started;

    private void Start()
    {
        FindPlayerIfNeeded();
        SetupFadeScreen();
    }

    private void FindPlayerIfNeeded()
    {
        if (playerRoot == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");

            if (player != null)
                playerRoot = player.transform;
        }

        if (playerRoot == null)
        {
            Debug.LogError("StreetLeftSceneTrigger: Player_Root не найден. Проверь Tag = Player.");
            return;
        }

        if (playerMovement == null)
            playerMovement = playerRoot.GetComponent<PlayerMovement>();

        if (playerJump == null)
            playerJump = playerRoot.GetComponentInChildren<PlayerFakeJump>();

        if (playerRb == null)
            playerRb = playerRoot.GetComponent<Rigidbody2D>();

        if (playerAnimator == null)
            playerAnimator = playerRoot.GetComponentInChildren<Animator>();
    }

    private void SetupFadeScreen()
    {
        // The overlay is switched on and painted black here, but the CanvasGroup alpha of 0 keeps
        // it invisible and lets clicks pass until the fade starts.
        if (fadeScreen != null)
        {
            fadeScreen.gameObject.SetActive(true);
            fadeScreen.color = Color.black;
        }

        if (fadeCanvasGroup == null && fadeScreen != null)
        {
            fadeCanvasGroup = fadeScreen.GetComponent<CanvasGroup>();
        }

        if (fadeCanvasGroup != null)
        {
            fadeCanvasGroup.alpha = 0f;
            fadeCanvasGroup.interactable = false;
            fadeCanvasGroup.blocksRaycasts = false;
        }
        else
        {
            Debug.LogWarning("StreetLeftSceneTrigger: Fade Canvas Group не назначен.");
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (started)
            return;

        if (!other.CompareTag("Player"))
            return;

        // Set before the coroutine starts so any later entry is ignored.
        started = true;

        StartCoroutine(LeaveSceneSequence());
    }

    private IEnumerator LeaveSceneSequence()
    {
        DisablePlayerControl();

        if (borderRight != null)
            borderRight.SetActive(false);

        if (playerRoot == null)
        {
            Debug.LogError("StreetLeftSceneTrigger: playerRoot is NULL.");
            yield break;
        }

        // The walk target is fixed once: starting at x 5 with walkDistance 3, the loop runs until
        // x reaches 8, about 2.3 seconds at walkSpeed 1.3.
        float startY = playerRoot.position.y;
        float targetX = playerRoot.position.x + walkDistance;

        if (playerAnimator != null)
        {
            SetAnimatorFloat(speedParameter, 1f);
            SetAnimatorFloat(lastXParameter, 1f);
        }

        // The fade runs in parallel with the walk instead of after it; with the defaults it
        // finishes in 1.5 seconds, before the walk ends.
        Coroutine fadeRoutine = StartCoroutine(FadeOut());

        while (playerRoot.position.x < targetX)
        {
            Vector3 pos = playerRoot.position;

            pos.x += walkSpeed * Time.deltaTime;
            // y is pinned to its starting value each frame so the walk stays level whatever else
            // moves the body.
            pos.y = startY;

            playerRoot.position = pos;

            yield return null;
        }

        if (playerAnimator != null)
        {
            SetAnimatorFloat(speedParameter, 0f);
        }

        // Waiting on the fade here makes the load come after a fully black screen even when the
        // walk is shorter than the fade.
        if (fadeRoutine != null)
            yield return fadeRoutine;

        if (loadNextScene)
        {
            LoadNextScene();
        }
    }

    private void LoadNextScene()
    {
        if (string.IsNullOrEmpty(nextSceneName))
        {
            Debug.LogError("StreetLeftSceneTrigger: Next Scene Name пустой.");
            return;
        }

        // A scene missing from the build list is reported and not loaded, leaving the player at
        // the end of the walk.
        if (!Application.CanStreamedLevelBeLoaded(nextSceneName))
        {
            Debug.LogError("StreetLeftSceneTrigger: сцена не найдена или не добавлена в Build Settings: " + nextSceneName);
            return;
        }

        Debug.Log("StreetLeftSceneTrigger: loading scene " + nextSceneName);
        SceneManager.LoadScene(nextSceneName);
    }

    private void DisablePlayerControl()
    {
        if (playerMovement != null)
            playerMovement.enabled = false;

        if (playerJump != null)
            playerJump.enabled = false;

        if (playerRb != null)
            playerRb.linearVelocity = Vector2.zero;

        if (playerAnimator != null)
            SetAnimatorFloat(speedParameter, 0f);
    }

    private IEnumerator FadeOut()
    {
        if (fadeCanvasGroup == null)
            yield break;

        float timer = 0f;

        fadeCanvasGroup.alpha = 0f;
        // Blocking raycasts during the fade keeps UI clicks from reaching anything under the
        // overlay.
        fadeCanvasGroup.blocksRaycasts = true;
        fadeCanvasGroup.interactable = false;

        // Alpha rises linearly: with fadeDuration 1.5 it is 0.5 after 0.75 seconds; a zero or
        // negative duration skips the loop and goes straight to 1.
        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            fadeCanvasGroup.alpha = Mathf.Clamp01(timer / fadeDuration);

            yield return null;
        }

        fadeCanvasGroup.alpha = 1f;
    }

    private void SetAnimatorFloat(string parameterName, float value)
    {
        if (playerAnimator == null)
            return;

        if (string.IsNullOrEmpty(parameterName))
            return;

        // Only a Float parameter of that exact name is set, so controllers without it are left
        // untouched.
        foreach (AnimatorControllerParameter param in playerAnimator.parameters)
        {
            if (param.name == parameterName && param.type == AnimatorControllerParameterType.Float)
            {
                playerAnimator.SetFloat(parameterName, value);
                return;
            }
        }
    }
}
