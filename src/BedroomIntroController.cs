/*
 * Runs the opening bedroom cutscene. The scene starts black, with Mrs Rose and a non-playable
 * in-bed Annelin visible and the real player object switched off. It fades in and plays six
 * dialogue blocks that alternate the two portraits. It then fades to black, swaps the bed sprite
 * for the playable player placed beside the bed, and fades back. Each dialogue step waits on the
 * dialogue manager's completion callback, so the lines play strictly in order. BedroomSceneState
 * is reset in Start, and IntroFinished is set only after the final fade, which is the flag other
 * bedroom scripts check before allowing interaction.
 */
using System.Collections;
using UnityEngine;

public class BedroomIntroController : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Portrait Sprites")]
    public Sprite mrsRoseSprite;
    public Sprite annelinSprite;

    [Header("Start Scene Objects")]
    public GameObject mrsRoseObject;

    [Tooltip("Отдельный спрайт Аннелин в кровати")]
    public GameObject annelinInBedObject;

    [Tooltip("Настоящий играбельный Player_Root")]
    public GameObject playerObject;

    [Header("Cat From Street Choice")]
    [Tooltip("Отдельный спрайт кота в спальне. Например CatBedroom_Sleeping.")]
    public GameObject catBedroomObject;

    [Tooltip("Точка, где должен появиться кот, если на улице выбрали Yes.")]
    public Transform catBedroomSpawnPoint;

    [Header("Player Links")]
    public Transform playerRoot;
    public PlayerMovement playerMovement;
    public PlayerFakeJump playerJump;
    public Rigidbody2D playerRb;
    public Animator playerAnimator;

    [Header("Player Spawn After Intro")]
    public Transform standingNearBedPosition;

    [Header("Fade")]
    public CanvasGroup fadeCanvasGroup;
    /// <summary>
    /// fadeFromBlackDuration runs once at scene start; the other three make up the black-out, hold
    /// and reveal around the sprite swap, so with the defaults that transition takes about 0.25 +
    /// 0.8 + 0.25 = 1.3 seconds.
    /// </summary>
    public float fadeFromBlackDuration = 1.2f;
    public float fadeToBlackDuration = 0.25f;
    public float blackHoldDuration = 0.8f;
    public float fadeBackDuration = 0.25f;

    [Header("Intro Dialogue")]
    [TextArea(2, 6)]
    public string[] roseLine1 =
    {
        "Mrs Rose: Anna, are you all right? I heard you scream and came running straight away."
    };

    [TextArea(2, 6)]
    public string[] annelinLine1 =
    {
        "Annelin: I’m okay, Mrs Rose... sorry I screamed. I had a bad dream."
    };

    [TextArea(2, 6)]
    public string[] roseLine2 =
    {
        "Mrs Rose: Oh, I’m so sorry, Anna. But don’t worry, it was only a nightmare. You’re home, you’re safe, and I’m right here."
    };

    [TextArea(2, 6)]
    public string[] annelinLine2 =
    {
        "Annelin: Yes... just a dream. Thank you very much."
    };

    [TextArea(2, 8)]
    public string[] roseLine3 =
    {
        "Mrs Rose: There we go, that’s better. Come on, wake up properly and hurry to the kitchen. I’ve made breakfast. Today is the last day before the summer holidays, so you need to collect your school report."
    };

    [TextArea(2, 5)]
    public string[] annelinLine3 =
    {
        "Annelin: I’m getting up now!"
    };

    void Start()
    {
        // Static values survive scene loads, so both flags are cleared first; otherwise a value
        // left over from an earlier load could let the note be read before this intro ends.
        BedroomSceneState.Reset();

        if (dialogueManager == null)
        {
            // Fallback when the field is unassigned; if no manager is found, every dialogue step
            // logs an error and is skipped, and the intro runs straight through to the fades.
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }

        // The start state must be in place before the coroutine begins, because FadeFromBlack
        // already lowers the alpha in this same frame.
        SetupStartState();
        StartCoroutine(IntroSequence());
    }

    void SetupStartState()
    {
        if (mrsRoseObject != null)
        {
            mrsRoseObject.SetActive(true);
        }

        if (annelinInBedObject != null)
        {
            annelinInBedObject.SetActive(true);
        }

        if (playerObject != null)
        {
            // The playable player stays off until SwapBedSpriteToPlayablePlayer, so it cannot be
            // moved during the dialogue.
            playerObject.SetActive(false);
        }

        SetupBedroomCat();

        if (fadeCanvasGroup != null)
        {
            // Opaque and blocking raycasts, so the scene starts black and clicks do not reach UI
            // behind the overlay.
            fadeCanvasGroup.alpha = 1f;
            fadeCanvasGroup.blocksRaycasts = true;
            fadeCanvasGroup.interactable = false;
        }
    }

    void SetupBedroomCat()
    {
        if (catBedroomObject == null)
        {
            return;
        }

        if (!GameFlags.WasCatPetted())
        {
            catBedroomObject.SetActive(false);
            return;
        }

        if (catBedroomSpawnPoint != null)
        {
            // Keeps the cat's own z and takes only the spawn point's x and y.
            catBedroomObject.transform.position = new Vector3(
                catBedroomSpawnPoint.position.x,
                catBedroomSpawnPoint.position.y,
                catBedroomObject.transform.position.z
            );
        }

        catBedroomObject.SetActive(true);
    }

    IEnumerator IntroSequence()
    {
        // Each yield return StartCoroutine waits for the nested coroutine to finish, which keeps
        // the fades and lines in sequence.
        yield return StartCoroutine(FadeFromBlack());

        yield return StartCoroutine(ShowDialogueAndWait(roseLine1, mrsRoseSprite));
        yield return StartCoroutine(ShowDialogueAndWait(annelinLine1, annelinSprite));
        yield return StartCoroutine(ShowDialogueAndWait(roseLine2, mrsRoseSprite));
        yield return StartCoroutine(ShowDialogueAndWait(annelinLine2, annelinSprite));
        yield return StartCoroutine(ShowDialogueAndWait(roseLine3, mrsRoseSprite));
        yield return StartCoroutine(ShowDialogueAndWait(annelinLine3, annelinSprite));

        yield return StartCoroutine(FadeToBlack());

        // The swap happens while the screen is fully black, so the change from bed sprite to
        // player is not seen.
        SwapBedSpriteToPlayablePlayer();

        yield return new WaitForSeconds(blackHoldDuration);

        yield return StartCoroutine(FadeBackFromBlack());

        // Set last; BedroomNote8Pickup ignores the pickup key until this is true.
        BedroomSceneState.IntroFinished = true;
    }

    /// <summary>
    /// Hides both cutscene objects and activates the player. It then moves the player next to the
    /// bed and clears its velocity and walk animation before enabling movement and jump, so the
    /// player appears standing still instead of carrying leftover motion.
    /// </summary>
    void SwapBedSpriteToPlayablePlayer()
    {
        if (mrsRoseObject != null)
        {
            mrsRoseObject.SetActive(false);
        }

        if (annelinInBedObject != null)
        {
            annelinInBedObject.SetActive(false);
        }

        if (playerObject != null)
        {
            playerObject.SetActive(true);
        }

        // Runs after activation because GetComponentInChildren without includeInactive skips
        // inactive objects, so the jump and Animator lookups need the player active.
        RefreshPlayerLinks();

        if (playerRoot != null && standingNearBedPosition != null)
        {
            playerRoot.position = new Vector3(
                standingNearBedPosition.position.x,
                standingNearBedPosition.position.y,
                playerRoot.position.z
            );
        }

        if (playerRb != null)
        {
            playerRb.linearVelocity = Vector2.zero;
        }

        if (playerAnimator != null)
        {
            // The guarded setters leave the Animator untouched when its controller lacks these
            // parameters, instead of calling SetFloat or SetBool on a missing name.
            TrySetFloat(playerAnimator, "Speed", 0f);
            TrySetBool(playerAnimator, "IsWalking", false);
        }

        if (playerMovement != null)
        {
            playerMovement.enabled = true;
        }

        if (playerJump != null)
        {
            playerJump.enabled = true;
        }
    }

    /// <summary>
    /// playerRoot is overwritten from playerObject whenever that is set, but each component field
    /// is filled only when empty, so Inspector assignments take precedence.
    /// </summary>
    void RefreshPlayerLinks()
    {
        if (playerObject != null)
        {
            playerRoot = playerObject.transform;
        }

        if (playerRoot == null)
        {
            return;
        }

        if (playerMovement == null)
        {
            // Movement and Rigidbody2D are searched on the root only; jump and Animator are also
            // searched in children.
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

    /// <summary>
    /// The callback sets a local flag that WaitUntil polls every frame, so this coroutine ends only
    /// once the manager invokes the callback; with no manager it returns at once.
    /// </summary>
    IEnumerator ShowDialogueAndWait(string[] lines, Sprite sprite)
    {
        if (dialogueManager == null)
        {
            Debug.LogError("BedroomIntroController: DialogueManager не назначен.");
            yield break;
        }

        bool finished = false;

        dialogueManager.ShowDialogue(lines, sprite, () =>
        {
            finished = true;
        }, true);

        yield return new WaitUntil(() => finished);
    }

    IEnumerator FadeFromBlack()
    {
        if (fadeCanvasGroup == null)
        {
            yield break;
        }

        // Forces a fully black start even if the alpha was changed before this runs.
        fadeCanvasGroup.alpha = 1f;
        fadeCanvasGroup.blocksRaycasts = true;

        float timer = 0f;

        while (timer < fadeFromBlackDuration)
        {
            timer += Time.deltaTime;
            // Example: with the 1.2 s default, after 0.6 s the alpha is Lerp(1, 0, 0.5) = 0.5;
            // Lerp clamps the ratio, so the last frame reaches 0.
            fadeCanvasGroup.alpha = Mathf.Lerp(1f, 0f, timer / fadeFromBlackDuration);
            yield return null;
        }

        // Also covers a zero or negative duration, where the loop body never runs.
        fadeCanvasGroup.alpha = 0f;
        // Clicks are let through again only once the overlay is fully clear.
        fadeCanvasGroup.blocksRaycasts = false;
    }

    IEnumerator FadeToBlack()
    {
        if (fadeCanvasGroup == null)
        {
            yield break;
        }

        fadeCanvasGroup.blocksRaycasts = true;
        float timer = 0f;
        // Starts from the current alpha, so a partly faded overlay darkens from where it is
        // instead of jumping.
        float startAlpha = fadeCanvasGroup.alpha;

        while (timer < fadeToBlackDuration)
        {
            timer += Time.deltaTime;
            fadeCanvasGroup.alpha = Mathf.Lerp(startAlpha, 1f, timer / fadeToBlackDuration);
            yield return null;
        }

        // blocksRaycasts stays true here; FadeBackFromBlack releases it after the reveal.
        fadeCanvasGroup.alpha = 1f;
    }

    IEnumerator FadeBackFromBlack()
    {
        if (fadeCanvasGroup == null)
        {
            yield break;
        }

        fadeCanvasGroup.blocksRaycasts = true;
        float timer = 0f;
        float startAlpha = fadeCanvasGroup.alpha;

        while (timer < fadeBackDuration)
        {
            timer += Time.deltaTime;
            fadeCanvasGroup.alpha = Mathf.Lerp(startAlpha, 0f, timer / fadeBackDuration);
            yield return null;
        }

        fadeCanvasGroup.alpha = 0f;
        fadeCanvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// Scans the controller's parameters and sets the value only on a name and type match; for
    /// example, a Bool named "Speed" is left alone.
    /// </summary>
    void TrySetFloat(Animator animator, string parameterName, float value)
    {
        if (animator == null)
        {
            return;
        }

        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == parameterName && param.type == AnimatorControllerParameterType.Float)
            {
                animator.SetFloat(parameterName, value);
                return;
            }
        }
    }

    void TrySetBool(Animator animator, string parameterName, bool value)
    {
        if (animator == null)
        {
            return;
        }

        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == parameterName && param.type == AnimatorControllerParameterType.Bool)
            {
                animator.SetBool(parameterName, value);
                return;
            }
        }
    }
}
