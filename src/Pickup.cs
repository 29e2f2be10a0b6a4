/*
 * Lets the player read a multi-page note. Pressing the key inside this trigger shows each
 * non-blank page in turn through a StreetDialogueManager, and waits for that page's completion
 * callback before showing the next. The note is read once per object. Afterwards, the note's
 * sprites and colliders can be disabled, or the whole object deactivated.
 */
using System.Collections;
using UnityEngine;

public class Pickup : MonoBehaviour
{
    [TextArea(3, 10)]
    public string[] notePages = new string[]
    {
        "19.07.1989",
        "Dad shouted at me again today. He doesn't like it when I cry. He locked me in my room all day.",
        "Luckily I had my favourite teddy bear with me, so I didn't feel quite so lonely.",
        "While I was there, I drew a picture. I showed it to Grandma, but she didn't even look at it. She just told me to stop bothering her.",
        "I wanted to show it to Mum too, but she'll probably be very tired when she gets home from work. I don't want to bother her either."
    };

    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Note")]
    public Sprite noteSprite;

    [Header("Input")]
    public KeyCode pickupKey = KeyCode.E;

    [Header("After Reading")]
    public bool hideAfterReading = true;
    public bool deactivateObjectAfterReading = false;

    private bool playerInside = false;
    private bool alreadyRead = false;

    /// <summary>
    /// Cached in Start, including inactive children, so hiding also covers parts that are switched
    /// off.
    /// </summary>
    private SpriteRenderer[] spriteRenderers;
    private Collider2D[] colliders;

    private void Start()
    {
        if (dialogueManager == null)
        {
            // Falls back to the first StreetDialogueManager in the scene when none is assigned.
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }

        spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        colliders = GetComponentsInChildren<Collider2D>(true);

        if (dialogueManager == null)
        {
            Debug.LogError("StreetNotePickup: DialogueManager не найден на " + gameObject.name);
        }

        if (notePages == null || notePages.Length == 0)
        {
            Debug.LogError("StreetNotePickup: Note Pages пустые на " + gameObject.name);
        }
    }

    private void Update()
    {
        if (!playerInside)
            return;

        if (alreadyRead)
            return;

        if (Input.GetKeyDown(pickupKey))
        {
            // Marked read before the sequence runs, so repeated presses do nothing, and the note
            // cannot be read again even if the sequence stops early.
            alreadyRead = true;
            StartCoroutine(ReadNoteSequence());
        }
    }

    private IEnumerator ReadNoteSequence()
    {
        // Searched again in case no manager existed when Start ran.
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }

        if (dialogueManager == null)
        {
            Debug.LogError("StreetNotePickup: не могу открыть записку, DialogueManager = NULL.");
            yield break;
        }

        if (notePages == null || notePages.Length == 0)
        {
            Debug.LogError("StreetNotePickup: Note Pages пустые.");
            yield break;
        }

        for (int i = 0; i < notePages.Length; i++)
        {
            string page = notePages[i];

            // Blank pages are skipped; five pages with one blank open four dialogues.
            if (string.IsNullOrWhiteSpace(page))
                continue;

            bool pageFinished = false;

            dialogueManager.ShowDialogue(
                new string[] { page },
                noteSprite,
                () =>
                {
                    // This callback is the page's only exit. WaitUntil polls the flag each frame,
                    // so the next page opens only after the manager invokes it.
                    pageFinished = true;
                },
                true
            );

            yield return new WaitUntil(() => pageFinished);
        }

        if (hideAfterReading)
        {
            HideNoteVisualsAndColliders();
        }

        if (deactivateObjectAfterReading)
        {
            // Deactivating stops this object's coroutines, so it comes after the hiding step.
            gameObject.SetActive(false);
        }
    }

    private void HideNoteVisualsAndColliders()
    {
        if (spriteRenderers != null)
        {
            // Null checks skip renderers destroyed since Start.
            foreach (SpriteRenderer sr in spriteRenderers)
            {
                if (sr != null)
                    sr.enabled = false;
            }
        }

        if (colliders != null)
        {
            foreach (Collider2D col in colliders)
            {
                if (col != null)
                    col.enabled = false;
            }
        }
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
