/*
 * Plays a strange noise and a reassuring line from the bear the first time the player walks in
 * after the corridor reaches stage 1. OnTriggerEnter2D checks the tag, the one-shot flag and the
 * stage. NoiseSequence plays the sound, waits delayAfterNoise and shows the dialogue. It sets
 * stage 3 when the dialogue closes, or at once if there is no dialogue manager.
 */
using System.Collections;
using UnityEngine;

public class DarkCorridorNoiseTrigger : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Speaker")]
    public Sprite plushBearSprite;

    [Header("Timing")]
    public float delayAfterNoise = 0.5f;

    [Header("Dialogue")]
    [TextArea(2, 5)]
    public string[] noiseLines = new string[]
    {
        "Plush Bear: ...Don’t be scared, it’s all right. Keep going."
    };

    [Header("Audio")]
    public AudioSource strangeNoiseAudio;

    /// <summary>
    /// Set only after the stage check passes, so entering too early does not use up the trigger,
    /// and the player can come back later.
    /// </summary>
    private bool played;

    private void Start()
    {
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        Debug.Log("Player entered StrangeNoiseTrigger.");

        if (played)
        {
            Debug.Log("Noise already played.");
            return;
        }

        if (DarkCorridorSequenceController.Instance == null)
        {
            Debug.LogError("NoiseTrigger: no DarkCorridorSequenceController in scene.");
            return;
        }

        Debug.Log("NoiseTrigger current stage: " + DarkCorridorSequenceController.Instance.GetStage());

        // CanPlayNoise is true from stage 1, which the locked exit sets.
        if (!DarkCorridorSequenceController.Instance.CanPlayNoise())
        {
            Debug.Log("Noise trigger ignored. Stage is too early.");
            return;
        }

        played = true;
        StartCoroutine(NoiseSequence());
    }

    private IEnumerator NoiseSequence()
    {
        Debug.Log("Noise sequence started.");

        if (strangeNoiseAudio != null)
        {
            strangeNoiseAudio.Play();
        }

        yield return new WaitForSeconds(delayAfterNoise);

        if (dialogueManager != null)
        {
            dialogueManager.ShowDialogue(
                noiseLines,
                plushBearSprite,
                () =>
                {
                    Debug.Log("Noise dialogue finished. Setting stage to 3.");
                    // Stage 3 is what CanRevealCaretaker waits for, and stage 2 is never set here.
                    DarkCorridorSequenceController.Instance.SetStage(3);
                },
                true
            );
        }
        else
        {
            Debug.LogWarning("NoiseTrigger: dialogueManager is null. Setting stage to 3 without dialogue.");
            DarkCorridorSequenceController.Instance.SetStage(3);
        }
    }
}
