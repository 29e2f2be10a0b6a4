/*
 * Shows one warning line from the plush bear when the player enters this trigger. The flag blocks
 * repeats while the line is showing and is cleared when the dialogue ends, so entering again
 * replays it.
 */
using UnityEngine;

public class StreetRoadTrigger : MonoBehaviour
{
    [Header("Speaker")]
    public Sprite plushBearSprite;

    [Header("Dialogue")]
    [TextArea(2, 5)]
    public string dialogueText = "Plush Bear: Annelin, be careful! Mommy taught us we must never step onto the road! Stay on the pavement.";

    private bool dialogueStarted;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (dialogueStarted)
            return;

        if (!other.CompareTag("Player"))
            return;

        dialogueStarted = true;

        StreetDialogueManager.Instance.ShowDialogue(
            new string[]
            {
                dialogueText
            },
            plushBearSprite,
            () =>
            {
                dialogueStarted = false;
            },
            true
        );
    }
}
