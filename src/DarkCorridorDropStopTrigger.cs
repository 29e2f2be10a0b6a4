/*
 * Ends the corridor chase with a fixed death cutscene the first time the player enters this 2D
 * trigger. Control and the chase stop and a warning line is shown; after a short delay the
 * dialogue box is hidden by force, without waiting for the dialogue to finish. The monster's point
 * animation plays while it slides in beside the player. The kill sound then plays, the screen
 * snaps to black through a canvas group, and after a hold the configured scene loads. All steps
 * run in order inside one coroutine, and a missing optional reference skips only its own step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DarkCorridorDropStopTrigger : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Speaker")]
    public Sprite plushBearSprite;

    [Header("Dialogue")]
    [TextArea(2, 4)]
    public string[] stopLines =
    {
        "Plush Bear: Stop! There’s a drop ahead, we can’t—!"
    };

    [Header("Player")]
    public Transform playerRoot;
    public PlayerMovement playerMovement;
    public PlayerFakeJump playerJump;
    public Rigidbody2D playerRb;
    public Animator playerAnimator;

    [Header("Monster")]
    public Transform monster;
    public Animator monsterAnimator;
    public string pointTrigger = "Point";

    /// <summary>
    /// The offset is added to the player's x and y at the moment the slide begins. With the default
    /// (-0.85, 0) and the player at x = 3, the monster ends at x = 2.15 at the player's height.
    /// </summary>
    [Tooltip("Позиция монстра относительно игрока во время хватания. X отрицательный — монстр слева от игрока.")]
    public Vector2 grabOffsetFromPlayer = new Vector2(-0.85f, 0f);

    /// <summary>
    /// A value of zero or less skips the loop, and the monster snaps straight to the target.
    /// </summary>
    [Tooltip("За сколько секунд монстр плавно подползает к позиции хватания.")]
    public float grabMoveDuration = 0.35f;

    /// <summary>
    /// The stop line stays up for this long before ForceCloseDialogueBox hides it, whether or not
    /// it has been read.
    /// </summary>
    [Header("Timing")]
    public float textVisibleTimeBeforeAttack = 0.8f;
    public float holdBeforeInstantBlack = 0.15f;

    [Header("Chase")]
    public DarkCorridorFakeChase chaseScript;

    [Header("Black Screen And Scene Load")]
    public CanvasGroup fadeCanvasGroup;

    [Tooltip("Имя сцены спальни. У тебя по Build Settings это Bedroom.")]
    public string nextSceneName = "Bedroom";

    /// <summary>
    /// When false, the sequence ends on the black screen and no scene loads.
    /// </summary>
    public bool loadNextScene = true;

    [Tooltip("Сколько секунд держать чёрный экран перед загрузкой спальни.")]
    public float blackHoldBeforeLoad = 1f;

    [Header("Audio")]
    public AudioSource killAudio;

    /// <summary>
    /// Set on the first player entry and never cleared, so the death sequence runs only once.
    /// </summary>
    private bool played;

    private void Start()
    {
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }

        FindPlayerIfNeeded();

        // The overlay starts transparent and lets clicks through, and stays that way until
        // InstantBlack.
        if (fadeCanvasGroup != null)
        {
            fadeCanvasGroup.alpha = 0f;
            fadeCanvasGroup.blocksRaycasts = false;
            fadeCanvasGroup.interactable = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (played)
        {
            return;
        }

        if (!other.CompareTag("Player"))
        {
            return;
        }

        played = true;
        StartCoroutine(DeathSequence());
    }

    private IEnumerator DeathSequence()
    {
        DisablePlayerControl();

        if (chaseScript != null)
        {
            chaseScript.StopChase();
        }

        if (dialogueManager != null)
        {
            // The null callback means nothing waits on this dialogue; the coroutine times the line
            // itself and closes the box later.
            dialogueManager.ShowDialogue(
                stopLines,
                plushBearSprite,
                null,
                true
            );
        }

        yield return new WaitForSeconds(textVisibleTimeBeforeAttack);

        // Hides the box, clears the text and hides the portrait directly through the manager's
        // fields.
        ForceCloseDialogueBox();
        PlayPointAnimation();

        // Yielding on the nested coroutine holds back the kill sound until the monster has reached
        // the grab position.
        yield return StartCoroutine(MoveMonsterToGrabPosition());

        if (killAudio != null)
        {
            killAudio.Play();
        }

        yield return new WaitForSeconds(holdBeforeInstantBlack);

        InstantBlack();

        yield return new WaitForSeconds(blackHoldBeforeLoad);

        LoadBedroomScene();
    }

    private IEnumerator MoveMonsterToGrabPosition()
    {
        if (monster == null || playerRoot == null)
        {
            yield break;
        }

        // Start and target are captured once, so the monster heads for the player's position at
        // the moment the slide began, even if the player moves during it.
        Vector3 startPosition = monster.position;

        Vector3 targetPosition = new Vector3(
            playerRoot.position.x + grabOffsetFromPlayer.x,
            playerRoot.position.y + grabOffsetFromPlayer.y,
            monster.position.z
        );

        float timer = 0f;

        while (timer < grabMoveDuration)
        {
            timer += Time.deltaTime;

            // The clamp keeps the final frame at 1 when the timer passes the duration.
            float progress = Mathf.Clamp01(timer / grabMoveDuration);

            // Плавный, "тяжёлый" подход монстра
            progress = Mathf.SmoothStep(0f, 1f, progress);

            // Example: with duration 0.35 and timer 0.0875, the linear value 0.25 becomes about
            // 0.156 after SmoothStep, while 0.5 stays 0.5, so movement is slow at both ends.
            monster.position = Vector3.Lerp(
                startPosition,
                targetPosition,
                progress
            );

            yield return null;
        }

        // Guarantees the exact target even when the loop never ran because the duration was zero
        // or less.
        monster.position = targetPosition;
    }

    private void InstantBlack()
    {
        if (fadeCanvasGroup == null)
        {
            Debug.LogWarning("DropStopTrigger: Fade Canvas Group не назначен. Чёрный экран не появится.");
            return;
        }

        // Full alpha in a single frame with no fade; blocking raycasts keeps UI clicks from
        // reaching anything underneath.
        fadeCanvasGroup.alpha = 1f;
        fadeCanvasGroup.blocksRaycasts = true;
        fadeCanvasGroup.interactable = false;
    }

    private void LoadBedroomScene()
    {
        if (!loadNextScene)
        {
            Debug.LogWarning("DropStopTrigger: Load Next Scene выключен.");
            return;
        }

        if (string.IsNullOrEmpty(nextSceneName))
        {
            Debug.LogError("DropStopTrigger: Next Scene Name пустой.");
            return;
        }

        // A name that cannot be loaded is reported here, and the player is left on the black
        // screen.
        if (!Application.CanStreamedLevelBeLoaded(nextSceneName))
        {
            Debug.LogError("DropStopTrigger: сцена не найдена или не включена в Build Settings: " + nextSceneName);
            return;
        }

        Debug.Log("DropStopTrigger: Loading scene " + nextSceneName);
        SceneManager.LoadScene(nextSceneName);
    }

    /// <summary>
    /// Uses the same checks as the reveal's version, but each missing piece returns silently with
    /// no log.
    /// </summary>
    private void PlayPointAnimation()
    {
        if (monsterAnimator == null)
        {
            return;
        }

        if (monsterAnimator.runtimeAnimatorController == null)
        {
            return;
        }

        if (!HasTrigger(monsterAnimator, pointTrigger))
        {
            return;
        }

        monsterAnimator.ResetTrigger(pointTrigger);
        monsterAnimator.SetTrigger(pointTrigger);
    }

    /// <summary>
    /// True only for a parameter with this exact name whose type is Trigger; a null animator or an
    /// empty name gives false.
    /// </summary>
    private bool HasTrigger(Animator animator, string triggerName)
    {
        if (animator == null)
        {
            return false;
        }

        if (string.IsNullOrEmpty(triggerName))
        {
            return false;
        }

        foreach (AnimatorControllerParameter p in animator.parameters)
        {
            if (p.name == triggerName && p.type == AnimatorControllerParameterType.Trigger)
            {
                return true;
            }
        }

        return false;
    }

    private void ForceCloseDialogueBox()
    {
        if (dialogueManager == null)
        {
            return;
        }

        if (dialogueManager.dialogueBox != null)
        {
            dialogueManager.dialogueBox.SetActive(false);
        }

        if (dialogueManager.textDisplay != null)
        {
            dialogueManager.textDisplay.text = "";
        }

        if (dialogueManager.portraitImage != null)
        {
            dialogueManager.portraitImage.gameObject.SetActive(false);
        }
    }

    private void FindPlayerIfNeeded()
    {
        if (playerRoot == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");

            if (player != null)
            {
                playerRoot = player.transform;
            }
        }

        // Component lookups need a root. The animator is the first found by
        // GetComponentInChildren, which also checks the root itself.
        if (playerRoot == null)
        {
            return;
        }

        if (playerMovement == null)
        {
            playerMovement = playerRoot.GetComponent<PlayerMovement>();
        }

        if (playerJump == null)
        {
            playerJump = playerRoot.GetComponentInChildren<PlayerFakeJump>();
        }

        if (playerRb == null)
        {
            playerRb = playerRoot.GetComponent<Rigidbody2D>();
        }

        if (playerAnimator == null)
        {
            playerAnimator = playerRoot.GetComponentInChildren<Animator>();
        }
    }

    private void DisablePlayerControl()
    {
        if (playerMovement != null)
        {
            playerMovement.enabled = false;
        }

        if (playerJump != null)
        {
            playerJump.enabled = false;
        }

        if (playerRb != null)
        {
            playerRb.linearVelocity = Vector2.zero;
        }

        // Setting Speed to 0 keeps the animator from holding the last running speed while the body
        // is frozen.
        if (playerAnimator != null)
        {
            playerAnimator.SetFloat("Speed", 0f);
        }
    }
}
