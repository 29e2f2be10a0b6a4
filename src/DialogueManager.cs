/*
 * Shows a sequence of lines in a UI box with an optional portrait, revealing each line one
 * character at a time while movement and jump are disabled. Space or a left click first completes
 * the current line, and the next press advances. After the last line the box closes, control
 * returns and the tutorial controller is notified. Instance holds the most recently awakened
 * manager.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;

public class DialogueManager : MonoBehaviour
{
    public static DialogueManager Instance;

    [Header("UI Ссылки")]
    public GameObject dialogueBox;      // Ссылка на DialogueBox
    public TextMeshProUGUI textDisplay; // Ссылка на текст в бабочке
    public Image portraitImage;         // Ссылка на DialogueImage

    [Header("Настройки")]
    public float typingSpeed = 0.04f;

    private string[] currentSentences;
    private int index;
    private bool isTyping;
    private Coroutine typingCoroutine;
    private PlayerMovement playerMove;
    private PlayerFakeJump playerJump;

    void Awake() {
        Instance = this;
        // Looked up once in Awake; a player created later is not found, and SetPlayerControl then
        // has nothing to toggle.
        playerMove = FindFirstObjectByType<PlayerMovement>();
        playerJump = FindFirstObjectByType<PlayerFakeJump>();
    }

    void Start() {
        if (dialogueBox != null) {
            dialogueBox.SetActive(false);
            textDisplay.text = ""; // Скрываем текст при старте
        }
    }

    public void StartDialogue(string[] lines, Sprite portrait = null) {
        // A call while the box is open with a fully typed line is ignored; while a line is still
        // typing, the new lines replace the current ones.
        if (dialogueBox.activeSelf && !isTyping) return;

        SetPlayerControl(false);
        currentSentences = lines;
        index = 0;
        dialogueBox.SetActive(true);

        if (portrait != null) {
            portraitImage.gameObject.SetActive(true);
            portraitImage.sprite = portrait;
        } else {
            portraitImage.gameObject.SetActive(false);
        }

        if (typingCoroutine != null) StopCoroutine(typingCoroutine);
        typingCoroutine = StartCoroutine(TypeSentence());
    }

    IEnumerator TypeSentence() {
        isTyping = true;
        textDisplay.text = currentSentences[index];
        textDisplay.maxVisibleCharacters = 0; // Невидимый текст
        textDisplay.ForceMeshUpdate();
        int totalChars = textDisplay.textInfo.characterCount;

        // Steps run from 0 through totalChars inclusive; for example, 50 characters at 0.04 s take
        // 51 waits, about 2.04 s.
        for (int i = 0; i <= totalChars; i++) {
            textDisplay.maxVisibleCharacters = i;
            yield return new WaitForSeconds(typingSpeed);
        }
        isTyping = false;
    }

    void Update() {
        if (dialogueBox.activeSelf && (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))) {
            if (isTyping) {
                if (typingCoroutine != null) StopCoroutine(typingCoroutine);
                // 9999 acts as a show-everything cap for the skip.
                textDisplay.maxVisibleCharacters = 9999;
                isTyping = false;
            } else {
                NextSentence();
            }
        }
    }

    void NextSentence() {
        // Advances while lines remain; after the last one EndDialogue runs, and it calls
        // OnFirstDialogueEnd on every dialogue end.
        if (index < currentSentences.Length - 1) {
            index++;
            typingCoroutine = StartCoroutine(TypeSentence());
        } else {
            EndDialogue();
        }
    }

    void EndDialogue() {
        dialogueBox.SetActive(false);
        SetPlayerControl(true);
        if (TutorialController.Instance != null)
            TutorialController.Instance.OnFirstDialogueEnd();
    }

    public void SetPlayerControl(bool state) {
        if (playerMove != null) playerMove.enabled = state;
        if (playerJump != null) playerJump.enabled = state;

        // Zeroing Speed on disable stops the walk animation while the player is frozen.
        if (!state && playerMove != null && playerMove.animator != null)
        {
            playerMove.animator.SetFloat("Speed", 0);
        }
    }
}
