/*
 * Lets the player enter a classroom through a door trigger. On the first entry a door line plays,
 * and its completion callback unlocks entry; pressing the interact key while still inside then
 * starts a one-way sequence. That sequence disables control and fades a canvas group to black.
 * Classroom noise then plays at full volume and fades out, and the wake-up lines are shown and
 * waited on. The next scene loads after a short delay. Four flags gate this: presence in the
 * trigger, the door dialogue having played, entry being unlocked, and the sequence having started.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SchoolMathDoorTrigger : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Speaker")]
    public Sprite plushBearSprite;

    [Header("Input")]
    public KeyCode interactKey = KeyCode.E;

    [Header("Player")]
    public PlayerMovement playerMovement;
    public PlayerFakeJump playerJump;
    public Rigidbody2D playerRb;
    public Animator playerAnimator;

    [Header("Lesson Black Screen")]
    public CanvasGroup lessonFadeCanvasGroup;
    public float fadeToBlackDuration = 1f;
    public float lessonNoiseFullVolumeTime = 1.5f;
    public float lessonNoiseFadeOutDuration = 1.5f;

    [Header("Lesson Audio")]
    public AudioSource lessonNoiseAudio;

    [Header("Next Scene")]
    public string nextSceneName = "DarkCorridor";
    public float delayBeforeSceneLoad = 0.5f;

    [Header("Door Dialogue")]
    [TextArea(2, 5)]
    public string[] doorLines =
    {
        "Plush Bear: We’re not late, don’t be scared. Go on, inside."
    };

    [Header("Wake Up Dialogue")]
    [TextArea(2, 8)]
    public string[] wakeUpLines =
    {
        "Plush Bear: Anna. Psst, Annelin. Wake up! I think we fell asleep...",
        "Plush Bear: Oh, I’m sorry I wasn’t watching. I shouldn’t have dozed off."
    };

    private bool playerInside;
    private bool doorDialoguePlayed;
    /// <summary>
    /// Becomes true only when the door dialogue's callback runs, or at once when there is no
    /// manager, so pressing the key during the dialogue does nothing.
    /// </summary>
    private bool canEnter;
    /// <summary>
    /// Set when the key press is accepted and never reset, so the sequence cannot start twice.
    /// </summary>
    private bool started;

    private void Start()
    {
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }

        FindPlayerIfNeeded();

        if (lessonFadeCanvasGroup != null)
        {
            lessonFadeCanvasGroup.alpha = 0f;
            lessonFadeCanvasGroup.blocksRaycasts = false;
        }
    }

    private void Update()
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

        // GetKeyDown is true only on the frame the key goes down, so a held key counts once.
        if (Input.GetKeyDown(interactKey))
        {
            started = true;
            StartCoroutine(EnterMathClassSequence());
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        // Presence is recorded on every entry, but the dialogue plays only on the first; leaving
        // and coming back keeps canEnter.
        playerInside = true;

        if (doorDialoguePlayed)
        {
            return;
        }

        doorDialoguePlayed = true;

        if (dialogueManager != null)
        {
            dialogueManager.ShowDialogue(
                doorLines,
                plushBearSprite,
                () => canEnter = true,
                true
            );
        }
        else
        {
            canEnter = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        playerInside = false;
    }

    private IEnumerator EnterMathClassSequence()
    {
        DisablePlayerControl();

        // Each stage is awaited in turn. The noise starts only once the screen is fully black, and
        // the wake-up lines only after the noise time has passed.
        yield return StartCoroutine(FadeLessonToBlack());
        yield return StartCoroutine(PlayLessonNoise());
        yield return StartCoroutine(ShowDialogueAndWait(wakeUpLines, plushBearSprite));

        yield return new WaitForSeconds(delayBeforeSceneLoad);

        SceneManager.LoadScene(nextSceneName);
    }

    private IEnumerator FadeLessonToBlack()
    {
        if (lessonFadeCanvasGroup == null)
        {
            yield break;
        }

        lessonFadeCanvasGroup.blocksRaycasts = true;
        lessonFadeCanvasGroup.interactable = false;

        float timer = 0f;
        // Fades from the current alpha rather than from 0. With a duration of 1 and a start of 0,
        // a frame at timer 0.25 gives alpha 0.25; Mathf.Lerp clamps any overshoot on the last
        // frame.
        float startAlpha = lessonFadeCanvasGroup.alpha;

        while (timer < fadeToBlackDuration)
        {
            timer += Time.deltaTime;
            lessonFadeCanvasGroup.alpha = Mathf.Lerp(
                startAlpha,
                1f,
                timer / fadeToBlackDuration
            );

            yield return null;
        }

        // A duration of zero or less skips the loop, and the screen goes black at once.
        lessonFadeCanvasGroup.alpha = 1f;
    }

    private IEnumerator PlayLessonNoise()
    {
        if (lessonNoiseAudio == null)
        {
            // With no audio source, the same total time still passes on the black screen; the
            // defaults give 1.5 + 1.5 = 3 seconds.
            yield return new WaitForSeconds(lessonNoiseFullVolumeTime + lessonNoiseFadeOutDuration);
            yield break;
        }

        lessonNoiseAudio.volume = 1f;
        lessonNoiseAudio.Play();

        yield return new WaitForSeconds(lessonNoiseFullVolumeTime);

        float timer = 0f;
        // The start volume is 1 because it was just set above; halfway through the default 1.5
        // second fade, the volume is 0.5.
        float startVolume = lessonNoiseAudio.volume;

        while (timer < lessonNoiseFadeOutDuration)
        {
            timer += Time.deltaTime;
            lessonNoiseAudio.volume = Mathf.Lerp(
                startVolume,
                0f,
                timer / lessonNoiseFadeOutDuration
            );

            yield return null;
        }

        lessonNoiseAudio.volume = 0f;
        lessonNoiseAudio.Stop();
    }

    private IEnumerator ShowDialogueAndWait(string[] lines, Sprite sprite)
    {
        if (dialogueManager == null)
        {
            yield break;
        }

        // A local flag captured by the lambda; WaitUntil checks it every frame and resumes once
        // the manager invokes the callback. With no manager, the wait is skipped and the lines are
        // never shown.
        bool finished = false;

        dialogueManager.ShowDialogue(
            lines,
            sprite,
            () => finished = true,
            true
        );

        yield return new WaitUntil(() => finished);
    }

    private void FindPlayerIfNeeded()
    {
        // Searches by tag on every call and reads components from that object, but only fills
        // fields the Inspector left empty.
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        if (player == null)
        {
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

        if (playerAnimator != null)
        {
            playerAnimator.SetFloat("Speed", 0f);
        }
    }
}
