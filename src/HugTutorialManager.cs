/*
 * Runs a scripted hug tutorial followed by a scene exit. StartHugTutorial launches a coroutine
 * that flags the stats UI as a tutorial and drops sanity to 30. It then shows the bear's dialogue
 * and lets the player hold X to refill sanity to its maximum. A closing dialogue follows, after
 * which tutorialFinished is set. Update watches for F only once that flag is set; F starts a fade
 * to black and then loads the configured scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using LivingRoom;

public class HugTutorialManager : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this reference, so the last instance to wake is the one others reach.
    /// </summary>
    public static HugTutorialManager Instance;

    [Header("Hug Settings")]
    public float recoverSpeed = 25f;
    
    public CanvasGroup finalFadeScreen;
    public GameObject doorPrompt;

    // Имя следующей сцены задается в инспекторе
    [Header("Next Scene")]
    public string nextSceneName = "Street"; 
    public bool loadNextScene = true;
    public float blackHoldBeforeLoad = 0.5f;

    private bool canHug = false;
    private bool tutorialFinished = false;
    private PlayerMovement playerMove;
    private Animator playerAnim;

    void Awake()
    {
        Instance = this;
        // The first PlayerMovement in the scene supplies both the movement component to lock and
        // the animator for the hug pose.
        playerMove = UnityEngine.Object.FindFirstObjectByType<PlayerMovement>();
        if (playerMove != null) playerAnim = playerMove.animator;
    }

    void Start()
    {
        // The fade overlay starts transparent and lets clicks through until the final fade.
        if (finalFadeScreen != null) 
        {
            finalFadeScreen.alpha = 0f;
            finalFadeScreen.blocksRaycasts = false;
            finalFadeScreen.interactable = false;
        }
    }

    public void StartHugTutorial()
    {
        StartCoroutine(HugSequenceRoutine());
    }

    IEnumerator HugSequenceRoutine()
    {
        if (LivingRoom.PlayerStatsUI.Instance != null)
        {
            LivingRoom.PlayerStatsUI.Instance.isTutorial = true;
        }
        if (LivingRoom.PlayerStatsUI.Instance != null) 
        {
            LivingRoom.PlayerStatsUI.Instance.SetSanityForTutorial(30f);
        }

        string[] msgs = new string[] 
        {
            "You did great! But I see that you're very upset and nervous.",
            "Look, your sanity has dropped. Let me help you raise it!",
            "Just hug me by holding 'X', and you'll feel much better."
        };
        
        // Each dialogue is awaited by polling, one frame at a time, until its box is hidden.
        DialogueManager.Instance.StartDialogue(msgs, LivingRoomIntro.Instance.bearPortrait);
        while (DialogueManager.Instance.dialogueBox.activeSelf) yield return null;

        canHug = true;

        // This loop runs once per frame while sanity is below its maximum, and ends at once if the
        // stats UI is gone. At 25 per second, holding X refills (max - 30) sanity in (max - 30) /
        // 25 seconds.
        while (LivingRoom.PlayerStatsUI.Instance != null && LivingRoom.PlayerStatsUI.Instance.currentSanity < LivingRoom.PlayerStatsUI.Instance.maxSanity)
        {
            if (Input.GetKey(KeyCode.X))
            {
                SetHuggingAnimation(true);
                LivingRoom.PlayerStatsUI.Instance.RecoverSanity(recoverSpeed * Time.deltaTime);
                // Movement is switched off for every frame that X is held, so the player cannot
                // walk while hugging.
                if (playerMove != null) playerMove.enabled = false;
            }
            else
            {
                 SetHuggingAnimation(false);
                 // On release, movement returns only if no dialogue is open. This keeps walking
                 // locked while text is on screen.
                 if (playerMove != null && !DialogueManager.Instance.dialogueBox.activeSelf) 
                 playerMove.enabled = true;
            }
            yield return null;
        }

        while (Input.GetKey(KeyCode.X)) yield return null;

        // Reached only after sanity is full and X has been let go, so the pose and movement are
        // restored together.
        SetHuggingAnimation(false);
        if (playerMove != null) playerMove.enabled = true;
        canHug = false;

        string[] msgs2 = new string[]
        {
            "I feel much better now! Thank you for the hug.",
            "Let's hurry to school, otherwise we'll be late! Go to the door and press 'F' to open it."
        };
        
        DialogueManager.Instance.StartDialogue(msgs2, LivingRoomIntro.Instance.bearPortrait);
        while (DialogueManager.Instance.dialogueBox.activeSelf) yield return null;
        
        // This flag is what allows Update to react to F.
        tutorialFinished = true;
        if (doorPrompt != null) doorPrompt.SetActive(true);
    }

    void SetHuggingAnimation(bool state)
    {
        if (playerAnim != null) playerAnim.SetBool("isHugging", state);
    }

    void Update()
    {
        // GetKeyDown is true only on the frame the key goes down, so holding F starts a single
        // fade.
        if (tutorialFinished && Input.GetKeyDown(KeyCode.F))
        {
            StartCoroutine(FinalFadeOut());
        }
    }

    IEnumerator FinalFadeOut()
    {
        // Clearing the flag first stops later F presses from starting a second fade.
        tutorialFinished = false; 
        if (playerMove != null) playerMove.enabled = false; 

        if (finalFadeScreen != null)
        {
            // While black, the overlay swallows clicks aimed at UI beneath it.
            finalFadeScreen.blocksRaycasts = true;
            finalFadeScreen.interactable = false;
            
            float timer = 0f;
            float fadeDuration = 1.5f;

            while (timer < fadeDuration)
            {
                timer += Time.deltaTime;
                // Over 1.5 seconds alpha rises linearly, for example 0.5 at 0.75 s. The line after
                // the loop pins it to exactly 1.
                finalFadeScreen.alpha = Mathf.Lerp(0f, 1f, timer / fadeDuration);
                yield return null;
            }
            finalFadeScreen.alpha = 1f;
        }

        yield return new WaitForSeconds(blackHoldBeforeLoad);

        if (loadNextScene)
        {
            // If either check fails, the error is logged and the routine stops with the screen
            // black and movement disabled.
            if (string.IsNullOrEmpty(nextSceneName))
            {
                Debug.LogError("HugTutorialManager: Next Scene Name пустой.");
                yield break;
            }

            if (!Application.CanStreamedLevelBeLoaded(nextSceneName))
            {
                Debug.LogError("HugTutorialManager: сцена не найдена или не включена в Build Settings: " + nextSceneName);
                yield break;
            }

            Debug.Log("HugTutorialManager: loading scene " + nextSceneName);
            UnityEngine.SceneManagement.SceneManager.LoadScene(nextSceneName);
        }
        else
        {
            // With scene loading turned off, the sequence ends on the black screen with only this
            // log.
            Debug.Log("DEMO ENDED");
        }
    }
}
