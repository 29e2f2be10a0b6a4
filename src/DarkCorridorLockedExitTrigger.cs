/*
 * Lets the player try the locked exit once. Trigger enter and exit keep playerInside current.
 * Pressing interactKey while inside plays the locked sound and shows the bear's lines. When the
 * dialogue closes, it moves DarkCorridorSequenceController to stage 1, which allows the noise
 * trigger to fire.
 */
using UnityEngine;

public class DarkCorridorLockedExitTrigger : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Speaker")]
    public Sprite plushBearSprite;

    [Header("Input")]
    public KeyCode interactKey = KeyCode.E;

    [Header("Dialogue")]
    [TextArea(2, 7)]
    public string[] lockedDoorLines = new string[]
    {
        "Plush Bear: I think it’s locked. Let’s try to find the keys. I reckon they must be at the other end of the corridor, in the headteacher’s office."
    };

    [Header("Audio")]
    public AudioSource lockedDoorAudio;

    private bool playerInside;
    /// <summary>
    /// Set on the first attempt and never cleared, so later key presses at the door do nothing.
    /// </summary>
    private bool alreadyTried;

    private void Start()
    {
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }
    }

    private void Update()
    {
        if (!playerInside)
        {
            return;
        }

        if (alreadyTried)
        {
            return;
        }

        if (Input.GetKeyDown(interactKey))
        {
            TryOpenDoor();
        }
    }

    private void TryOpenDoor()
    {
        alreadyTried = true;

        if (lockedDoorAudio != null)
        {
            lockedDoorAudio.Play();
        }

        if (dialogueManager != null)
        {
            dialogueManager.ShowDialogue(
                lockedDoorLines,
                plushBearSprite,
                () =>
                {
                    if (DarkCorridorSequenceController.Instance != null)
                    {
                        // SetStage ignores this request if the stage is already 1 or higher.
                        DarkCorridorSequenceController.Instance.SetStage(1);
                    }
                },
                true
            );
        }
        else
        {
            // Without a dialogue manager the stage still advances at once, so the sequence is not
            // left at 0.
            if (DarkCorridorSequenceController.Instance != null)
            {
                DarkCorridorSequenceController.Instance.SetStage(1);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        playerInside = true;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        playerInside = false;
    }
}
