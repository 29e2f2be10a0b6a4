/*
 * Loads a named scene when the player reaches this 2D trigger, either on entry or, when
 * requireKeyPress is on, on a key press while inside. StartTransition runs once: it freezes the
 * player's movement, jump, velocity and animator Speed. A coroutine then fades a CanvasGroup to
 * black and loads the scene. With transitionOnEnter and requireKeyPress both off, neither path
 * starts it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class UniversalSceneTransitionTrigger : MonoBehaviour
{
    [Header("Next Scene")]
    public string nextSceneName = "SchoolCorridor";

    [Header("Activation")]
    public bool transitionOnEnter = true;
    public bool requireKeyPress = false;
    public KeyCode interactKey = KeyCode.E;

    [Header("Fade")]
    public CanvasGroup fadeCanvasGroup;
    public float fadeDuration = 1f;

    [Header("Player Control")]
    public PlayerMovement playerMovement;
    public PlayerFakeJump playerJump;
    public Rigidbody2D playerRb;
    public Animator playerAnimator;

    private bool playerInside = false;
    /// <summary>
    /// Set by StartTransition; it stops both the entry path and the key path from running the
    /// sequence twice.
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
        if (started)
            return;

        if (!playerInside)
            return;

        // Key presses only count in key mode; entry mode is handled in OnTriggerEnter2D.
        if (!requireKeyPress)
            return;

        if (Input.GetKeyDown(interactKey))
        {
            StartTransition();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Logs every contact, including non-player colliders, before any check.
        Debug.Log("Transition trigger touched by: " + other.name);

        if (started)
            return;

        if (!other.CompareTag("Player"))
        {
            Debug.Log("Object is not Player.");
            return;
        }

        playerInside = true;
        Debug.Log("Player entered transition trigger.");

        // requireKeyPress overrides transitionOnEnter, so in key mode entering only marks the
        // player as inside.
        if (transitionOnEnter && !requireKeyPress)
        {
            StartTransition();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        playerInside = false;
    }

    private void StartTransition()
    {
        if (started)
            return;

        started = true;
        Debug.Log("Starting scene transition to: " + nextSceneName);

        DisablePlayerControl();
        StartCoroutine(TransitionSequence());
    }

    private IEnumerator TransitionSequence()
    {
        if (fadeCanvasGroup != null)
        {
            // Blocking raycasts keeps clicks from reaching UI under the overlay during the fade.
            fadeCanvasGroup.blocksRaycasts = true;
            fadeCanvasGroup.interactable = false;

            float timer = 0f;
            float startAlpha = fadeCanvasGroup.alpha;

            while (timer < fadeDuration)
            {
                timer += Time.deltaTime;
                // Lerp clamps past 1, and the final assignment covers a duration of zero or less,
                // where the loop never runs. At 60 fps, a 1 s fade takes about 60 frames.
                fadeCanvasGroup.alpha = Mathf.Lerp(startAlpha, 1f, timer / fadeDuration);
                yield return null;
            }

            fadeCanvasGroup.alpha = 1f;
        }
        else
        {
            Debug.LogWarning("Fade Canvas Group is not assigned. Loading scene without fade.");
        }

        Debug.Log("Loading scene: " + nextSceneName);
        SceneManager.LoadScene(nextSceneName);
    }

    private void FindPlayerIfNeeded()
    {
        // Looks up the Player tag on every Start, even when all fields are set; only null fields
        // are filled.
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");

        if (playerObj == null)
        {
            Debug.LogWarning("UniversalSceneTransitionTrigger: Player with tag Player not found.");
            return;
        }

        if (playerMovement == null)
            playerMovement = playerObj.GetComponent<PlayerMovement>();

        if (playerJump == null)
            playerJump = playerObj.GetComponentInChildren<PlayerFakeJump>();

        if (playerRb == null)
            playerRb = playerObj.GetComponent<Rigidbody2D>();

        if (playerAnimator == null)
            playerAnimator = playerObj.GetComponentInChildren<Animator>();
    }

    private void DisablePlayerControl()
    {
        if (playerMovement != null)
            playerMovement.enabled = false;

        if (playerJump != null)
            playerJump.enabled = false;

        // Zeroing velocity stops the body from drifting once the movement script is off.
        if (playerRb != null)
            playerRb.linearVelocity = Vector2.zero;

        if (playerAnimator != null)
            playerAnimator.SetFloat("Speed", 0f);
    }
}
