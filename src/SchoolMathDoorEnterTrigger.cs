/*
 * Runs the hand-off from the school door into the next scene. The player's first entry into the
 * trigger plays the door dialogue, whose completion callback, or a missing manager, unlocks the
 * interact key. Update then starts the entry sequence once, on that key, while the player is
 * inside. The sequence freezes the player, fades its own CanvasGroup to black, and optionally
 * plays a lesson noise and a wake-up dialogue capped by a timeout. It then waits a short delay and
 * loads the named scene after checking that it is in the build.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using TMPro;

public class SchoolMathDoorEnterTrigger : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Speaker")]
    public Sprite plushBearSprite;

    [Header("Input")]
    public KeyCode interactKey = KeyCode.F;

    [Header("Player")]
    public PlayerMovement playerMovement;
    public PlayerFakeJump playerJump;
    public Rigidbody2D playerRb;
    public Animator playerAnimator;

    [Header("Black Screen")]
    public CanvasGroup fadeCanvasGroup;
    public float fadeToBlackDuration = 1f;

    [Header("Lesson Audio Optional")]
    public AudioSource lessonNoiseAudio;
    public bool useLessonNoise = false;
    /// <summary>
    /// Seconds the noise plays at volume 1 before its fade-out begins; with the defaults the audio
    /// step lasts about 3 s in total.
    /// </summary>
    public float lessonNoiseFullVolumeTime = 1.5f;
    public float lessonNoiseFadeOutDuration = 1.5f;

    [Header("Wake Up Dialogue Optional")]
    public bool showWakeUpDialogue = false;
    /// <summary>
    /// Upper limit in seconds for the wake-up dialogue; past it, the box is hidden directly and the
    /// sequence moves on.
    /// </summary>
    public float maxWakeUpDialogueWaitTime = 6f;

    [Header("Next Scene")]
    public string nextSceneName = "DarkCorridor";
    public bool loadNextScene = true;
    /// <summary>
    /// Waited after the fade, noise and dialogue steps, just before LoadNextScene.
    /// </summary>
    public float delayBeforeSceneLoad = 0.5f;

    [Header("Door Dialogue")]
    [TextArea(2, 5)]
    public string[] doorLines = new string[]
    {
        "Plush Bear: We’re not late, don’t be scared. Go on, inside."
    };

    [Header("Wake Up Dialogue")]
    [TextArea(2, 8)]
    public string[] wakeUpLines = new string[]
    {
        "Plush Bear: Anna. Psst, Annelin. Wake up! I think we fell asleep...",
        "Plush Bear: Oh, I’m sorry I wasn’t watching. I shouldn’t have dozed off."
    };

    private bool playerInside;
    /// <summary>
    /// The door lines play only on the first entry; canEnter stays false until they report
    /// completion, and started stops a second sequence from beginning.
    /// </summary>
    private bool doorDialoguePlayed;
    private bool canEnter;
    private bool started;

    void Start()
    {
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }

        // Player components are fetched only here, so a player spawned after Start would not be
        // frozen by DisablePlayerControl.
        FindPlayerIfNeeded();

        if (fadeCanvasGroup != null)
        {
            // The overlay starts clear, so the door area stays visible until the sequence fades it
            // in.
            fadeCanvasGroup.alpha = 0f;
            fadeCanvasGroup.blocksRaycasts = false;
            fadeCanvasGroup.interactable = false;
        }

        Debug.Log("SchoolMathDoorEnterTrigger ready. Next scene = " + nextSceneName);
    }

    void Update()
    {
        if (!playerInside)
        {
            return;
        }

        if (!canEnter)
        {
            return;
        }

        if (started)
        {
            return;
        }

        if (Input.GetKeyDown(interactKey))
        {
            started = true;
            StartCoroutine(EnterMathClassSequence());
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log("SchoolMathDoorEnterTrigger touched by: " + other.name);

        if (!other.CompareTag("Player"))
        {
            Debug.LogWarning("Touched object is not Player. Object: " + other.name + ", tag: " + other.tag);
            return;
        }

        // Presence is recorded before the dialogue check, so re-entering after the first dialogue
        // still allows the key press.
        playerInside = true;

        if (doorDialoguePlayed)
        {
            return;
        }

        doorDialoguePlayed = true;

        if (dialogueManager != null)
        {
            // canEnter is set from the callback, so the interact key is ignored while the door
            // lines are still showing.
            dialogueManager.ShowDialogue(doorLines, plushBearSprite, () =>
            {
                canEnter = true;
                Debug.Log("Door dialogue finished. Press " + interactKey + " to enter.");
            });
        }
        else
        {
            canEnter = true;
            Debug.LogWarning("DialogueManager is NULL. Press " + interactKey + " to enter.");
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        playerInside = false;
    }

    IEnumerator EnterMathClassSequence()
    {
        Debug.Log("Entering math class sequence started.");

        // Control is cut before the fade, so the player stands still while the screen darkens.
        DisablePlayerControl();

        yield return StartCoroutine(FadeToBlack());

        Debug.Log("Fade finished.");

        if (useLessonNoise && lessonNoiseAudio != null)
        {
            yield return StartCoroutine(PlayLessonNoise());
            Debug.Log("Lesson noise finished.");
        }
        else
        {
            Debug.Log("Lesson noise skipped. No audio needed.");
        }

        if (showWakeUpDialogue)
        {
            yield return StartCoroutine(ShowDialogueAndWaitWithTimeout(
                wakeUpLines,
                plushBearSprite,
                maxWakeUpDialogueWaitTime
            ));
        }
        else
        {
            Debug.Log("Wake up dialogue skipped.");
        }

        // WaitForSeconds uses scaled time, like the fade and timeout loops above.
        yield return new WaitForSeconds(delayBeforeSceneLoad);

        LoadNextScene();
    }

    void LoadNextScene()
    {
        if (!loadNextScene)
        {
            Debug.LogWarning("Load Next Scene is disabled.");
            return;
        }

        // Each failed check logs and returns, leaving the screen black with player control still
        // disabled.
        if (string.IsNullOrEmpty(nextSceneName))
        {
            Debug.LogError("Next Scene Name is empty.");
            return;
        }

        // CanStreamedLevelBeLoaded reports whether the scene is in the build, so a missing scene
        // is logged here by name.
        if (!Application.CanStreamedLevelBeLoaded(nextSceneName))
        {
            Debug.LogError("Scene not found or not enabled in Build Settings: " + nextSceneName);
            return;
        }

        Debug.Log("Loading scene: " + nextSceneName);
        SceneManager.LoadScene(nextSceneName);
    }

    IEnumerator FadeToBlack()
    {
        if (fadeCanvasGroup == null)
        {
            Debug.LogWarning("Fade Canvas Group is NULL. Skipping fade.");
            yield break;
        }

        fadeCanvasGroup.blocksRaycasts = true;
        fadeCanvasGroup.interactable = false;

        float timer = 0f;
        float startAlpha = fadeCanvasGroup.alpha;

        while (timer < fadeToBlackDuration)
        {
            timer += Time.deltaTime;

            // With the default duration of 1 and a start of 0, alpha is 0.25 after 0.25 s. A
            // duration of zero or less skips the loop, and the final assignment sets full black.
            fadeCanvasGroup.alpha = Mathf.Lerp(
                startAlpha,
                1f,
                timer / fadeToBlackDuration
            );

            yield return null;
        }

        fadeCanvasGroup.alpha = 1f;
    }

    IEnumerator PlayLessonNoise()
    {
        // Volume is forced to 1 before playing, so the fade below normally runs from full volume
        // down to silence.
        lessonNoiseAudio.volume = 1f;
        lessonNoiseAudio.Play();

        yield return new WaitForSeconds(lessonNoiseFullVolumeTime);

        float fadeTimer = 0f;
        float startVolume = lessonNoiseAudio.volume;

        while (fadeTimer < lessonNoiseFadeOutDuration)
        {
            fadeTimer += Time.deltaTime;

            lessonNoiseAudio.volume = Mathf.Lerp(
                startVolume,
                0f,
                fadeTimer / lessonNoiseFadeOutDuration
            );

            yield return null;
        }

        lessonNoiseAudio.volume = 0f;
        lessonNoiseAudio.Stop();
    }

    IEnumerator ShowDialogueAndWaitWithTimeout(
        string[] lines,
        Sprite sprite,
        float maxWaitTime
    )
    {
        if (dialogueManager == null)
        {
            Debug.LogWarning("DialogueManager is NULL. Skipping wake up dialogue.");
            yield break;
        }

        bool finished = false;

        dialogueManager.ShowDialogue(lines, sprite, () =>
        {
            finished = true;
            Debug.Log("Wake up dialogue finished.");
        });

        float timer = 0f;

        // Ends when the callback fires or when maxWaitTime of frame time has passed; with the
        // default, an unanswered dialogue is abandoned after about 6 s.
        while (!finished && timer < maxWaitTime)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        if (!finished)
        {
            Debug.LogWarning("Wake up dialogue timeout. Loading next scene anyway.");
            // Only the manager's box, text and portrait are touched here; nothing else on the
            // manager is changed.
            ForceCloseDialogueBox();
        }
    }

    void ForceCloseDialogueBox()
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

    void FindPlayerIfNeeded()
    {
        // Movement and body are read from the tagged object itself, while jump and animator may
        // come from it or its children.
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        if (player == null)
        {
            Debug.LogError("Player with tag Player not found.");
            return;
        }

        if (playerMovement == null)
        {
            playerMovement = player.GetComponent<PlayerMovement>();
        }

        if (playerJump == null)
        {
            playerJump = player.GetComponentInChildren<PlayerFakeJump>();
        }

        if (playerRb == null)
        {
            playerRb = player.GetComponent<Rigidbody2D>();
        }

        if (playerAnimator == null)
        {
            playerAnimator = player.GetComponentInChildren<Animator>();
        }
    }

    void DisablePlayerControl()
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
            // Zeroing velocity stops the body from sliding on after its movement script is
            // disabled.
            playerRb.linearVelocity = Vector2.zero;
        }

        if (playerAnimator != null)
        {
            playerAnimator.SetFloat("Speed", 0f);
        }
    }
}
