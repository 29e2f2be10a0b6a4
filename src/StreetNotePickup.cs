/*
 * Lets the player read a multi-page note by pressing pickupKey while standing in its trigger.
 * Trigger enter and exit track presence, Update waits for the key, and ReadNote hands the pages to
 * the street dialogue manager, which pages through them like dialogue; when it ends the note hides
 * itself if hideAfterReading is set.
 */
using UnityEngine;

public class StreetNotePickup : MonoBehaviour
{
    [Header("Note Pages")]
    [TextArea(4, 10)]
    [Tooltip("Каждый Element — отдельная страница текста. Листается как обычный диалог.")]
    public string[] notePages = new string[]
    {
        "Note №3:\n\nI waited by the road again today.",
        "The buses kept passing, but none of them stopped for me.",
        "I thought I heard someone calling from the other side."
    };

    [Header("UI / Portrait")]
    [Tooltip("Картинка слева в диалоговом окне. Можно оставить пустым.")]
    public Sprite noteSprite;

    [Header("Pickup Settings")]
    [Tooltip("Кнопка, на которую читается записка.")]
    public KeyCode pickupKey = KeyCode.E;

    [Tooltip("Удалить/спрятать записку после прочтения.")]
    public bool hideAfterReading = true;

    [Header("Debug")]
    [SerializeField] private bool playerInside;
    [SerializeField] private bool alreadyRead;

    private void Update()
    {
        if (!playerInside)
            return;

        if (alreadyRead)
            return;

        if (Input.GetKeyDown(pickupKey))
        {
            ReadNote();
        }
    }

    private void ReadNote()
    {
        // Marked before the dialogue opens, so the note can be read only once even if it stays
        // visible.
        alreadyRead = true;

        StreetDialogueManager.Instance.ShowDialogue(
            notePages,
            noteSprite,
            OnNoteFinished,
            true
        );
    }

    private void OnNoteFinished()
    {
        if (hideAfterReading)
        {
            gameObject.SetActive(false);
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
