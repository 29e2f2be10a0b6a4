/*
 * Plays the plush bear's door line when the player enters the trigger, once unless playOnlyOnce is
 * cleared. Unlike the other triggers, lines are passed to the manager without a null or empty
 * check.
 */
using UnityEngine;

public class SchoolMathDoorDialogueTrigger : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Speaker")]
    public Sprite plushBearSprite;

    [Header("Dialogue")]
    [TextArea(2, 5)]
    public string[] lines = new string[]
    {
        "Plush Bear: We’re not late, don’t be scared. Go on, inside."
    };

    [Header("Settings")]
    public bool playOnlyOnce = true;

    private bool played;

    void Start()
    {
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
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
            Debug.LogError("SchoolMathDoorDialogueTrigger: DialogueManager не найден.");
            return;
        }

        // Marked played only after the manager is found, so a missing manager lets a later entry
        // try again.
        played = true;

        dialogueManager.ShowDialogue(lines, plushBearSprite);
    }
}
