/*
 * Shows a set of dialogue lines with a speaker portrait when a Player-tagged collider enters this
 * trigger, by default only the first time. The manager is looked up in Start if it was not
 * assigned.
 */
using UnityEngine;

public class SchoolDialogueTrigger : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Speaker")]
    public Sprite speakerSprite;
    
    [Header("Settings")]
    public bool playOnlyOnce = true;

    [Header("Dialogue")]
    [TextArea(2, 6)]
    public string[] lines;

    private bool played = false;

    void Start()
    {
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // The played check runs before the tag test. Played is set only after the manager and
        // lines pass their checks, so a failed attempt can still play on a later entry.
        if (played && playOnlyOnce)
        {
            return;
        }

        if (!other.CompareTag("Player"))
        {
            return;
        }

        if (dialogueManager == null)
        {
            Debug.LogError("SchoolDialogueTrigger: Dialogue Manager не найден. Перетащи объект DialogueManager в поле Dialogue Manager.");
            return;
        }

        if (lines == null || lines.Length == 0)
        {
            Debug.LogWarning("SchoolDialogueTrigger: Lines пустые на объекте " + gameObject.name);
            return;
        }

        played = true;

        dialogueManager.ShowDialogue(lines, speakerSprite);
    }
}
