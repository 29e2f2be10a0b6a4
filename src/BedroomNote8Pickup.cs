/*
 * Lets the player read note 8 once, after the bedroom intro has finished, by standing in the
 * trigger and pressing the pickup key. The trigger callbacks track whether a Player-tagged
 * collider is inside, and Update starts ReadNoteSequence. That sequence plays the note pages, can
 * hide the note, sets BedroomSceneState.Note8Read, then plays Annelin's lines with a timed pause
 * before the silence line. The object can switch itself off after the last line.
 */
using System.Collections;
using UnityEngine;

public class BedroomNote8Pickup : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Note 8 Text")]
    [TextArea(4, 10)]
    public string[] notePages =
    {
        "Note №8:\n\n..."
    };

    [Header("After Note Dialogue")]
    [TextArea(2, 5)]
    public string[] annelinHappyLine =
    {
        "Annelin: It's the last day of school today, Teddy! I'm so happy!"
    };

    [TextArea(1, 3)]
    public string[] silenceLine =
    {
        "..."
    };

    [TextArea(2, 5)]
    public string[] annelinSleepyLine =
    {
        "Annelin: You're probably sleepy... That's alright. We can talk later!"
    };

    [Header("Portraits")]
    public Sprite noteSprite;
    public Sprite annelinSprite;

    /// <summary>
    /// A null sprite is passed as is to ShowDialogue for the silence line.
    /// </summary>
    [Tooltip("Можно оставить пустым. Тогда у строки '...' будет пустой портрет.")]
    public Sprite silenceSprite;

    [Header("Timing")]
    public float pauseBeforeSilence = 0.8f;

    [Header("Pickup")]
    public KeyCode pickupKey = KeyCode.E;

    [Tooltip("Если включено, спрайт и коллайдер записки исчезнут после чтения записки.")]
    public bool hideAfterReading = true;

    [Tooltip("Если включено, объект записки полностью выключится только после всех финальных реплик.")]
    public bool deactivateObjectAfterAllDialogues = true;

    /// <summary>
    /// playerInside follows the trigger callbacks; alreadyRead latches on the first press and is
    /// never cleared, so each instance plays its sequence once.
    /// </summary>
    private bool playerInside;
    private bool alreadyRead;

    private SpriteRenderer[] spriteRenderers;
    private Collider2D[] colliders;

    void Start()
    {
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }

        // includeInactive is true, so currently disabled children are collected and hidden as
        // well.
        spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        colliders = GetComponentsInChildren<Collider2D>(true);
    }

    void Update()
    {
        if (!BedroomSceneState.IntroFinished)
        {
            return;
        }

        if (!playerInside)
        {
            return;
        }

        if (alreadyRead)
        {
            return;
        }

        if (Input.GetKeyDown(pickupKey))
        {
            // Latched before the coroutine starts, so presses during the dialogue cannot start a
            // second sequence.
            alreadyRead = true;
            StartCoroutine(ReadNoteSequence());
        }
    }

    IEnumerator ReadNoteSequence()
    {
        yield return StartCoroutine(ShowDialogueAndWait(notePages, noteSprite));

        if (hideAfterReading)
        {
            // Only renderers and colliders are disabled; the GameObject stays active because
            // deactivating it would stop this coroutine.
            HideNoteVisualsAndColliders();
        }

        // Set once the note pages are done, whether or not the visuals were hidden.
        BedroomSceneState.Note8Read = true;

        yield return StartCoroutine(ShowDialogueAndWait(annelinHappyLine, annelinSprite));

        yield return new WaitForSeconds(pauseBeforeSilence);

        yield return StartCoroutine(ShowDialogueAndWait(silenceLine, silenceSprite));

        yield return StartCoroutine(ShowDialogueAndWait(annelinSleepyLine, annelinSprite));

        if (deactivateObjectAfterAllDialogues)
        {
            // Done last, because deactivating the GameObject stops the coroutines running on it.
            gameObject.SetActive(false);
        }
    }

    void HideNoteVisualsAndColliders()
    {
        if (spriteRenderers != null)
        {
            foreach (SpriteRenderer sr in spriteRenderers)
            {
                if (sr != null)
                {
                    sr.enabled = false;
                }
            }
        }

        if (colliders != null)
        {
            foreach (Collider2D col in colliders)
            {
                if (col != null)
                {
                    col.enabled = false;
                }
            }
        }
    }

    IEnumerator ShowDialogueAndWait(string[] lines, Sprite sprite)
    {
        if (dialogueManager == null)
        {
            Debug.LogError("BedroomNote8Pickup: DialogueManager не назначен.");
            yield break;
        }

        bool finished = false;

        dialogueManager.ShowDialogue(lines, sprite, () =>
        {
            finished = true;
        }, true);

        yield return new WaitUntil(() => finished);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only colliders tagged "Player" change playerInside; other trigger contacts are ignored.
        if (!other.CompareTag("Player"))
        {
            return;
        }

        playerInside = true;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        playerInside = false;
    }
}
