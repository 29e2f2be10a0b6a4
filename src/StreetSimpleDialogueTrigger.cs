/*
 * Plays a fixed set of dialogue lines when the player enters, once by default. With playOnlyOnce
 * off it replays on every entry; null or empty lines show nothing.
 */
using UnityEngine;

public class StreetSimpleDialogueTrigger : MonoBehaviour
{
    [Header("Speaker")]
    public Sprite speakerSprite;

    [Header("Dialogue")]
    [TextArea(2, 5)]
    public string[] lines;

    public bool playOnlyOnce = true;

    private bool played;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (played && playOnlyOnce)
            return;

        if (other.CompareTag("Player"))
        {
            played = true;

            StreetDialogueManager.Instance.ShowDialogue(
                lines,
                speakerSprite
            );
        }
    }
}
