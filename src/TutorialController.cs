/*
 * Drives the opening tutorial's dialogue beats as a scene singleton. Public methods let other code
 * start the tutorial, report that the first dialogue has ended, report collected keys and request
 * the final message. Update polls the jump component each frame. Once after the first dialogue, it
 * shows the pickup hint when the player is on the platform; once keys are held, it fires the
 * grandma popup as the grounded player passes grandmaTriggerX. Each Update-driven beat is latched
 * by a bool, so it fires at most once.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour {
    public static TutorialController Instance;
    public Sprite bearPortrait;
    
    [Header("Настройки триггера бабушки")]
    public float grandmaTriggerX = -0.5f; 

    private bool firstDialogueDone = false;
    private bool itemCollectDialogueDone = false;
    private bool keysInInventory = false; 
    private bool grandmaMessageTriggered = false;

    private PlayerFakeJump playerJump;
    private PlayerMovement playerMove;

    /// <summary>
    /// Each Awake overwrites Instance, so the last instance to wake is the one other code reaches.
    /// </summary>
    void Awake() { Instance = this; }

    void Start() {
        playerJump = FindFirstObjectByType<PlayerFakeJump>();
        playerMove = FindFirstObjectByType<PlayerMovement>();
    }

    public void StartTutorial() {
        string[] lines = { "Alright, good. Now we just need to grab the house keys. They’re on that dresser over there.", 
                          "When you get there, press SPACE to jump up." };
        DialogueManager.Instance.StartDialogue(lines, bearPortrait);
    }

    public void OnFirstDialogueEnd() { firstDialogueDone = true; }

    public void NotifyKeysCollected() {
        keysInInventory = true; // Флаг для триггера бабушки
    }

    void Update() {
        // 1. Проверяем, что игрок действительно стоит на платформе
        if (firstDialogueDone && !itemCollectDialogueDone && playerJump != null && playerJump.IsActuallyOnPlatform()) {
            ShowCollectionHint();
        }

        // 2. Тригер бабушки (ОДИН РАЗ после сбора)
        if (keysInInventory && !grandmaMessageTriggered && playerJump != null && playerJump.isGrounded && playerJump.transform.position.x > grandmaTriggerX) {
            TriggerGrandmaSequence();
        }
    }

    void ShowCollectionHint() {
        itemCollectDialogueDone = true;
        string[] lines = { "Perfect! Now stand near the keys and press 'E' to pick them up." };
        DialogueManager.Instance.StartDialogue(lines, bearPortrait);
    }

    void TriggerGrandmaSequence() {
        grandmaMessageTriggered = true; // Блокируем, чтобы сработало только 1 раз навсегда
        // Player control is taken away through the dialogue manager before the popup appears.
        DialogueManager.Instance.SetPlayerControl(false);

        // Разворачиваем Нюсю влево
        if (playerMove != null && playerMove.animator != null) {
            playerMove.animator.SetFloat("LastX", -1f);
        }

        if (GrandmaPopup.Instance != null) {
            GrandmaPopup.Instance.ShowCloud("Anna, be careful around your father... he’s drunk again, that fool. Just stay out of his way.");
        }
    }

    public void ShowFinalBearMessage() {
        string[] lines = { "...Let’s go. When you reach the door, press F to move on." };
        DialogueManager.Instance.StartDialogue(lines, bearPortrait);
    }
}
