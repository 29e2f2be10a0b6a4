/*
 * Ends the bedroom scene. Once the intro flag is set and the player stands in this trigger, the
 * interact key starts a one-time sequence: it freezes the player, fades a CanvasGroup overlay to
 * black, holds it, then loads the credits scene. Start fills in missing player references by the
 * Player tag and hides the overlay. When requireNote8Read is on, the press is refused until
 * BedroomSceneState reports note 8 read.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BedroomEndDoorTrigger : MonoBehaviour
{
    [Header("Input")]
    public KeyCode interactKey = KeyCode.E;

    [Header("Fade")]
    public CanvasGroup fadeCanvasGroup;
    /// <summary>
    /// Seconds to go from the overlay's current alpha to 1. Zero or less skips the loop and snaps
    /// straight to black.
    /// </summary>
    public float fadeToBlackDuration = 1.5f;

    [Tooltip("Сколько держать чёрный экран перед загрузкой титров.")]
    public float blackHoldBeforeCredits = 0.6f;

    [Header("Scene Loading")]
    public string creditsSceneName = "Credits";
    public bool loadCreditsScene = true;

    [Header("Player")]
    public Transform playerRoot;
    public PlayerMovement playerMovement;
    public PlayerFakeJump playerJump;
    public Rigidbody2D playerRb;
    public Animator playerAnimator;

    [Header("Settings")]
    public bool requireNote8Read = true;

    private bool playerInside = false;
    /// <summary>
    /// Set once the end sequence begins, so later presses are ignored.
    /// </summary>
    private bool started = false;

    private void Start()
    {
        FindPlayerIfNeeded();

        if (fadeCanvasGroup != null)
        {
            fadeCanvasGroup.alpha = 0f;
            fadeCanvasGroup.blocksRaycasts = false;
            fadeCanvasGroup.interactable = false;
        }
    }

    private void Update()
    {
        if (!BedroomSceneState.IntroFinished)
            return;

        if (started)
            return;

        if (!playerInside)
            return;

        if (Input.GetKeyDown(interactKey))
        {
            // Returns before started is set, so the player can press again after reading the note.
            if (requireNote8Read && !BedroomSceneState.Note8Read)
            {
                Debug.Log("BedroomEndDoor: сначала нужно прочитать записку №8.");
                return;
            }

            started = true;
            StartCoroutine(EndSequence());
        }
    }

    private IEnumerator EndSequence()
    {
        Debug.Log("BedroomEndDoor: final fade started.");

        // Control is cut first, so the player stays still while the screen darkens.
        DisablePlayerControl();

        yield return StartCoroutine(FadeToBlack());

        yield return new WaitForSeconds(blackHoldBeforeCredits);

        LoadCredits();
    }

    private void LoadCredits()
    {
        if (!loadCreditsScene)
        {
            Debug.Log("BedroomEndDoor: Credits scene loading disabled.");
            return;
        }

        if (string.IsNullOrEmpty(creditsSceneName))
        {
            Debug.LogError("BedroomEndDoor: Credits Scene Name пустой.");
            return;
        }

        // Checks the name against the scenes in Build Settings. On any failed check this method
        // returns without loading.
        if (!Application.CanStreamedLevelBeLoaded(creditsSceneName))
        {
            Debug.LogError("BedroomEndDoor: сцена не найдена или не включена в Build Settings: " + creditsSceneName);
            return;
        }

        Debug.Log("BedroomEndDoor: loading credits scene " + creditsSceneName);
        SceneManager.LoadScene(creditsSceneName);
    }

    private IEnumerator FadeToBlack()
    {
        if (fadeCanvasGroup == null)
        {
            Debug.LogWarning("BedroomEndDoor: Fade Canvas Group не назначен. Загружаю без затемнения.");
            yield break;
        }

        // The overlay blocks raycasts while fading, so UI under it stops receiving clicks.
        fadeCanvasGroup.blocksRaycasts = true;
        fadeCanvasGroup.interactable = false;

        float timer = 0f;
        float startAlpha = fadeCanvasGroup.alpha;

        while (timer < fadeToBlackDuration)
        {
            timer += Time.deltaTime;
            // Lerp clamps t at 1, so the last frame's overshoot is harmless. For example, a
            // duration of 1.5 with 0.5 s frames gives alpha of about 0.33, then 0.67, then 1.
            fadeCanvasGroup.alpha = Mathf.Lerp(startAlpha, 1f, timer / fadeToBlackDuration);
            yield return null;
        }

        fadeCanvasGroup.alpha = 1f;
    }

    private void FindPlayerIfNeeded()
    {
        if (playerRoot == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");

            if (playerObj != null)
                playerRoot = playerObj.transform;
        }

        if (playerRoot == null)
            return;

        // Only empty fields are filled, so Inspector assignments are kept. Movement and
        // Rigidbody2D come from the root; jump and Animator come from the root or its children.
        if (playerMovement == null)
            playerMovement = playerRoot.GetComponent<PlayerMovement>();

        if (playerJump == null)
            playerJump = playerRoot.GetComponentInChildren<PlayerFakeJump>();

        if (playerRb == null)
            playerRb = playerRoot.GetComponent<Rigidbody2D>();

        if (playerAnimator == null)
            playerAnimator = playerRoot.GetComponentInChildren<Animator>();
    }

    private void DisablePlayerControl()
    {
        if (playerMovement != null)
            playerMovement.enabled = false;

        if (playerJump != null)
            playerJump.enabled = false;

        // Disabling the movement script does not stop the body, so velocity is zeroed here. Speed
        // is reset so the animator does not keep the last value the movement script wrote.
        if (playerRb != null)
            playerRb.linearVelocity = Vector2.zero;

        if (playerAnimator != null)
            playerAnimator.SetFloat("Speed", 0f);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        playerInside = true;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        playerInside = false;
    }
}
