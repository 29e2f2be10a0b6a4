/*
 * Fades the screen in from black, then shows the plush bear's opening lines. Start finds a
 * StreetDialogueManager if none is assigned and runs IntroSequence. IntroSequence fades
 * fadeCanvasGroup from opaque to clear, waits delayBeforeDialogue and calls ShowDialogue with no
 * callback.
 */
using System.Collections;
using UnityEngine;

public class DarkCorridorIntro : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Speaker")]
    public Sprite plushBearSprite;

    [Header("Fade")]
    public CanvasGroup fadeCanvasGroup;
    public float fadeFromBlackDuration = 1.5f;
    public float delayBeforeDialogue = 0.4f;

    [Header("Intro Dialogue")]
    [TextArea(2, 7)]
    public string[] introLines = new string[]
    {
        "Plush Bear: Nobody even woke us up... and it’s already dark outside. We need to go home, Grandmother will start worrying. Let’s go to the exit."
    };

    private void Start()
    {
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }

        StartCoroutine(IntroSequence());
    }

    private IEnumerator IntroSequence()
    {
        if (fadeCanvasGroup != null)
        {
            fadeCanvasGroup.alpha = 1f;
            // The overlay blocks UI clicks while it fades and is released once alpha reaches 0.
            fadeCanvasGroup.blocksRaycasts = true;
            fadeCanvasGroup.interactable = false;

            float timer = 0f;

            // Alpha falls linearly, so with the default 1.5 seconds it is 0.5 at 0.75 s. A
            // duration of zero skips the loop, and alpha is set straight to 0 below.
            while (timer < fadeFromBlackDuration)
            {
                timer += Time.deltaTime;

                fadeCanvasGroup.alpha = Mathf.Lerp(
                    1f,
                    0f,
                    timer / fadeFromBlackDuration
                );

                yield return null;
            }

            fadeCanvasGroup.alpha = 0f;
            fadeCanvasGroup.blocksRaycasts = false;
        }

        yield return new WaitForSeconds(delayBeforeDialogue);

        if (dialogueManager != null)
        {
            dialogueManager.ShowDialogue(
                introLines,
                plushBearSprite,
                null,
                true
            );
        }
    }
}
