/*
 * Lets the player read a multi-page note once, by pressing a key while standing in this object's
 * trigger. Update watches for the key only while the player is inside and the note is unread. The
 * press starts a coroutine that shows each non-blank page through the dialogue manager, one at a
 * time, waiting for that page's completion callback before moving on. After the last page, two
 * flags decide whether the note's renderers and colliders are disabled and whether the whole
 * object is deactivated.
 */
using UnityEngine;
using System.Collections;

public class LivingRoomNotePickup : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Note")]
    public Sprite noteSprite;

    /// <summary>
    /// Each element becomes its own dialogue call; null, empty or whitespace-only entries are
    /// skipped when reading.
    /// </summary>
    [TextArea(3, 10)]
    public string[] notePages = new string[]
    {
        "12.08.1990",

        "I woke up early this morning because the front door slammed really loudly.",

        "It was Mum leaving for work, and I felt sad because I didn't get to say goodbye again.",

        "Dad is angry today. He smells funny. He and Mum had another argument. I heard them shouting.",

        "I love Mum, and I'm scared for her. She works so much. Sometimes I feel like I've almost forgotten what she looks like.",

        "Sometimes I think that if I wasn't here, Mum wouldn't have to work so hard and she would be happier."
    };

    [Header("Input")]
    public KeyCode pickupKey = KeyCode.E;

    [Header("After Reading")]
    public bool hideAfterReading = true;
    /// <summary>
    /// Applied after the hide step, so with both flags set the object ends up inactive with its
    /// parts already disabled.
    /// </summary>
    public bool deactivateObjectAfterReading = false;

    private bool playerInside;
    /// <summary>
    /// Set before the coroutine starts, so presses in later frames cannot start a second reading.
    /// It is never reset in the shown code, so the key press is accepted once.
    /// </summary>
    private bool alreadyRead;

    private SpriteRenderer[] spriteRenderers;
    private Collider2D[] colliders;

    void Start()
    {
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }

        // Passing true includes inactive children, so parts that are switched off now are still
        // disabled by the hide step later.
        spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        colliders = GetComponentsInChildren<Collider2D>(true);

        if (dialogueManager == null)
        {
            Debug.LogError("LivingRoomNotePickup: DialogueManager не найден на " + gameObject.name);
        }

        if (notePages == null || notePages.Length == 0)
        {
            Debug.LogError("LivingRoomNotePickup: Note Pages пустые на " + gameObject.name);
        }
    }

    void Update()
    {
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
            alreadyRead = true;
            StartCoroutine(ReadNoteSequence());
        }
    }

    IEnumerator ReadNoteSequence()
    {
        // Looked up again here, so a manager that appeared after Start can still be used.
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }

        if (dialogueManager == null)
        {
            Debug.LogError("LivingRoomNotePickup: не могу открыть записку, DialogueManager = NULL.");
            yield break;
        }

        if (notePages == null || notePages.Length == 0)
        {
            Debug.LogError("LivingRoomNotePickup: Note Pages пустые.");
            yield break;
        }

        for (int i = 0; i < notePages.Length; i++)
        {
            string pageText = notePages[i];

            if (string.IsNullOrWhiteSpace(pageText))
            {
                continue;
            }

            // A fresh flag per page, captured by the callback lambda; the loop cannot advance
            // until the manager invokes that callback.
            bool pageFinished = false;

            // Each page is wrapped in a one-element array, so the manager receives exactly one
            // page per call, with the note sprite as its image.
            dialogueManager.ShowDialogue(new string[]
            {
                pageText
            }, noteSprite, () =>
            {
                pageFinished = true;
            }, true);

            // If the manager never invokes the callback, the coroutine stays here and the hide and
            // deactivate steps never run.
            yield return new WaitUntil(() => pageFinished);
        }

        if (hideAfterReading)
        {
            HideNoteVisualsAndColliders();
        }

        if (deactivateObjectAfterReading)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Null entries are skipped, since a cached child may have been destroyed between Start and the
    /// end of reading.
    /// </summary>
    void HideNoteVisualsAndColliders()
    {
        if (spriteRenderers != null)
        {
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                if (spriteRenderer != null)
                {
                    spriteRenderer.enabled = false;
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

    /// <summary>
    /// The trigger only records presence; reading itself is started from Update.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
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
