/*
 * Moves the game to another scene when the player reaches this trigger, either on entry or on a
 * key press while inside, depending on the two activation flags. Start fills any unassigned player
 * references from the object tagged Player, and StartTransition then freezes the player and hands
 * the load to the scene fade controller, or loads directly after a warning when no controller
 * instance exists. The started flag lets the transition run only once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneExitTrigger : MonoBehaviour
{
    [Header("Next Scene")]
    public string nextSceneName = "SchoolCorridor";

    [Header("Activation")]
    public bool loadOnEnter = true;
    public bool requireInteractKey = false;
    public KeyCode interactKey = KeyCode.E;

    [Header("Player")]
    public PlayerMovement playerMovement;
    public PlayerFakeJump playerJump;
    public Rigidbody2D playerRb;
    public Animator playerAnimator;

    [Header("Fade")]
    public float fadeDuration = 1.0f;

    private bool playerInside;
    private bool started;

    private void Start()
    {
        FindPlayerIfNeeded();
    }

    private void Update()
    {
        if (started)
            return;

        if (!playerInside)
            return;

        // Entry without a required key is handled in OnTriggerEnter2D, so this polling only serves
        // the key path.
        if (!requireInteractKey)
            return;

        if (Input.GetKeyDown(interactKey))
        {
            StartTransition();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (started)
            return;

        if (!other.CompareTag("Player"))
            return;

        playerInside = true;

        // When a key is required, entry only marks the player as inside and Update waits for the
        // key; with loadOnEnter off and no key required, entering starts nothing.
        if (loadOnEnter && !requireInteractKey)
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
        // Set first so neither Update nor a repeated trigger entry can start a second load.
        started = true;
        DisablePlayerControl();

        if (SceneFadeController.Instance != null)
        {
            SceneFadeController.Instance.LoadSceneWithFade(nextSceneName, fadeDuration);
        }
        else
        {
            Debug.LogWarning("SceneExitTrigger: SceneFadeController не найден. Загружаю сцену без затемнения.");
            SceneManager.LoadScene(nextSceneName);
        }
    }

    private void FindPlayerIfNeeded()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        if (player == null)
            return;

        if (playerMovement == null)
            playerMovement = player.GetComponent<PlayerMovement>();

        if (playerJump == null)
            playerJump = player.GetComponentInChildren<PlayerFakeJump>();

        if (playerRb == null)
            playerRb = player.GetComponent<Rigidbody2D>();

        if (playerAnimator == null)
            playerAnimator = player.GetComponentInChildren<Animator>();
    }

    private void DisablePlayerControl()
    {
        // Each part is skipped when unassigned; zeroing velocity and the Speed parameter stops the
        // player mid-stride while the scene changes.
        if (playerMovement != null)
            playerMovement.enabled = false;

        if (playerJump != null)
            playerJump.enabled = false;

        if (playerRb != null)
            playerRb.linearVelocity = Vector2.zero;

        if (playerAnimator != null)
            playerAnimator.SetFloat("Speed", 0f);
    }
}
