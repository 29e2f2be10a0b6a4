/*
 * Shows typed-out dialogue lines with an optional portrait and an optional yes/no choice, and
 * locks or frees player movement around them. Triggers reach it through the static Instance set in
 * Awake. ShowDialogue stores the lines and callback, opens the box and starts TypeLine; Update
 * lets a key or click either finish the current line at once or advance, and after the last line
 * EndDialogue hides the UI, returns control and then runs the callback. ShowChoice is one dialogue
 * line whose callback raises the yes/no buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System;

public class StreetDialogueManager : MonoBehaviour
{
    /// <summary>
    /// Set by whichever manager wakes last; the triggers here use it without a null check, so one
    /// must be in the scene before any of them fires.
    /// </summary>
    public static StreetDialogueManager Instance;

    [Header("UI")]
    public GameObject dialogueBox;
    public TextMeshProUGUI textDisplay;
    public Image portraitImage;

    [Header("Choice UI")]
    public GameObject choicePanel;
    public Button yesButton;
    public Button noButton;

    [Header("Settings")]
    public float typingSpeed = 0.04f;

    [Header("Player Control")]
    public PlayerMovement playerMovement;
    public PlayerFakeJump playerJump;
    public Rigidbody2D playerRb;
    public Animator playerAnimator;

    [Header("Animator Parameters")]
    public string speedParameter = "Speed";
    public string isWalkingParameter = "IsWalking";

    private string[] currentLines;
    private int index;
    private bool isTyping;
    private bool dialogueActive;
    private Coroutine typingCoroutine;
    private Action onDialogueFinished;

    private void Awake()
    {
        Instance = this;

        // References left empty in the inspector are found by type in the scene, and the body and
        // animator are looked up from the PlayerMovement object.
        if (playerMovement == null)
            playerMovement = FindFirstObjectByType<PlayerMovement>();

        if (playerJump == null)
            playerJump = FindFirstObjectByType<PlayerFakeJump>();

        if (playerMovement != null && playerRb == null)
            playerRb = playerMovement.GetComponent<Rigidbody2D>();

        if (playerAnimator == null && playerMovement != null)
            playerAnimator = playerMovement.GetComponentInChildren<Animator>();
    }

    private void Start()
    {
        if (dialogueBox != null)
            dialogueBox.SetActive(false);

        if (choicePanel != null)
            choicePanel.SetActive(false);

        if (textDisplay != null)
            textDisplay.text = "";

        if (portraitImage != null)
            portraitImage.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (!dialogueActive)
            return;

        // Space, E and the left mouse button all act as the same advance input.
        if (Input.GetKeyDown(KeyCode.Space) ||
            Input.GetKeyDown(KeyCode.E) ||
            Input.GetMouseButtonDown(0))
        {
            if (isTyping)
            {
                // While typing, a press ends the coroutine and shows the whole line, so a second
                // press is needed to move on.
                StopCoroutine(typingCoroutine);
                textDisplay.text = currentLines[index];
                isTyping = false;
            }
            else
            {
                NextLine();
            }
        }
    }

    public void ShowDialogue(string[] lines, Action onFinished = null, bool lockPlayer = true)
    {
        ShowDialogue(lines, null, onFinished, lockPlayer);
    }

    public void ShowDialogue(string[] lines, Sprite speakerSprite, Action onFinished = null, bool lockPlayer = true)
    {
        // A null or empty array is ignored entirely, so no box opens, the player is not locked and
        // onFinished is never called.
        if (lines == null || lines.Length == 0)
            return;

        currentLines = lines;
        index = 0;
        // Starting a new dialogue replaces any callback still waiting from an earlier one.
        onDialogueFinished = onFinished;
        dialogueActive = true;

        if (dialogueBox != null)
            dialogueBox.SetActive(true);

        if (choicePanel != null)
            choicePanel.SetActive(false);

        SetPortrait(speakerSprite);

        if (lockPlayer)
            SetPlayerControl(false);

        StartTyping();
    }

    private void SetPortrait(Sprite speakerSprite)
    {
        if (portraitImage == null)
            return;

        if (speakerSprite != null)
        {
            portraitImage.sprite = speakerSprite;
            portraitImage.gameObject.SetActive(true);
        }
        else
        {
            portraitImage.sprite = null;
            portraitImage.gameObject.SetActive(false);
        }
    }

    private void StartTyping()
    {
        if (typingCoroutine != null)
            StopCoroutine(typingCoroutine);

        typingCoroutine = StartCoroutine(TypeLine());
    }

    private IEnumerator TypeLine()
    {
        isTyping = true;
        textDisplay.text = "";

        // Each character waits typingSpeed seconds, so a 50-character line at 0.04 takes about 2
        // seconds.
        foreach (char letter in currentLines[index])
        {
            textDisplay.text += letter;
            yield return new WaitForSeconds(typingSpeed);
        }

        isTyping = false;
    }

    private void NextLine()
    {
        // On the last press index moves past the end, which sends control to EndDialogue.
        index++;

        if (index < currentLines.Length)
        {
            StartTyping();
        }
        else
        {
            EndDialogue();
        }
    }

    private void EndDialogue()
    {
        dialogueActive = false;

        if (dialogueBox != null)
            dialogueBox.SetActive(false);

        if (textDisplay != null)
            textDisplay.text = "";

        if (portraitImage != null)
            portraitImage.gameObject.SetActive(false);

        SetPlayerControl(true);

        // The callback is taken and cleared before it runs, so a callback that opens another
        // dialogue keeps the new callback it sets.
        Action finished = onDialogueFinished;
        onDialogueFinished = null;

        if (finished != null)
            finished();
    }

    public void ShowChoice(string question, Action onYes, Action onNo)
    {
        ShowChoice(question, null, onYes, onNo);
    }

    public void ShowChoice(string question, Sprite speakerSprite, Action onYes, Action onNo)
    {
        ShowDialogue(
            new string[] { question },
            speakerSprite,
            () =>
            {
                // EndDialogue has just handed control back, so it is taken away again while the
                // buttons are up; a click gives it back before its callback, as EndDialogue does.
                SetPlayerControl(false);

                if (choicePanel != null)
                    choicePanel.SetActive(true);

                // Old listeners are dropped first, otherwise each earlier choice would add another
                // handler and one click would run several answers.
                yesButton.onClick.RemoveAllListeners();
                noButton.onClick.RemoveAllListeners();

                yesButton.onClick.AddListener(() =>
                {
                    choicePanel.SetActive(false);
                    SetPlayerControl(true);
                    onYes?.Invoke();
                });

                noButton.onClick.AddListener(() =>
                {
                    choicePanel.SetActive(false);
                    SetPlayerControl(true);
                    onNo?.Invoke();
                });
            },
            true
        );
    }

    public void SetPlayerControl(bool enabled)
    {
        if (playerMovement != null)
            playerMovement.enabled = enabled;

        if (playerJump != null)
            playerJump.enabled = enabled;

        // Only locking zeroes velocity and forces idle; unlocking just re-enables the scripts.
        if (!enabled)
        {
            if (playerRb != null)
                playerRb.linearVelocity = Vector2.zero;

            ForceIdleAnimation();
        }
    }

    private void ForceIdleAnimation()
    {
        if (playerAnimator == null)
            return;

        TrySetFloat(speedParameter, 0f);
        TrySetBool(isWalkingParameter, false);
    }

    private void TrySetFloat(string parameterName, float value)
    {
        if (string.IsNullOrEmpty(parameterName))
            return;

        // The parameter is set only when the controller has it with the matching type, so
        // controllers lacking Speed or IsWalking are left alone.
        foreach (AnimatorControllerParameter param in playerAnimator.parameters)
        {
            if (param.name == parameterName && param.type == AnimatorControllerParameterType.Float)
            {
                playerAnimator.SetFloat(parameterName, value);
                return;
            }
        }
    }

    private void TrySetBool(string parameterName, bool value)
    {
        if (string.IsNullOrEmpty(parameterName))
            return;

        foreach (AnimatorControllerParameter param in playerAnimator.parameters)
        {
            if (param.name == parameterName && param.type == AnimatorControllerParameterType.Bool)
            {
                playerAnimator.SetBool(parameterName, value);
                return;
            }
        }
    }
}
