/*
 * Runs the living-room intro cutscene, the bite-and-respawn sequence, and the return from panic.
 * During the intro, camera following and depth zoom are switched off while the camera pans between
 * the player and the father. Dialogue plays and the father turns into the monster before both
 * camera scripts are re-enabled. A bite fades to black, moves the player to the respawn point,
 * sets a panic animation and starts the calm-down mini game. FinishCalmingDown clears the panic
 * and re-arms the bite. Other managers read bearPortrait through Instance.
 */
using System.Collections;
using UnityEngine;

public class LivingRoomIntro : MonoBehaviour
{
    public static LivingRoomIntro Instance;

    [Header("Ссылки на объекты")]
    public Camera mainCamera;
    public PlayerMovement playerMove;
    public Sprite bearPortrait;
    
    [Header("Персонажи")]
    public GameObject fatherHuman;
    public GameObject fatherMonster;
    public Animator monsterAnimator;

    [Header("Скрипты Камеры")]
    public CameraFollow followScript;   
    public CameraDepthZoom zoomScript; // Ссылка на зум камеры

    [Header("Настройки Катсцены")]
    public float startX = -0.686f;
    public float targetX = 2.343f;   
    public float panSpeed = 2.5f;    

    [Header("Укус и Респаун")]
    public CanvasGroup fadeCanvasGroup;
    public Transform respawnPoint;
    public AudioSource sfxSource;
    public AudioClip biteSound;

    private bool canSneak = false;

    void Awake() 
    { 
        Instance = this; 

        // Visibility and fade are set in Awake so the scene's first frame already shows the human
        // father and no black overlay.
        if (fatherHuman != null) fatherHuman.SetActive(true);
        if (fatherMonster != null) fatherMonster.SetActive(false);
        if (fadeCanvasGroup != null) fadeCanvasGroup.alpha = 0f;
    }

    void Start()
    {
        if (mainCamera == null) mainCamera = Camera.main;
        // Missing camera scripts are looked up on the camera object itself.
        if (followScript == null) followScript = mainCamera.GetComponent<CameraFollow>();
        if (zoomScript == null) zoomScript = mainCamera.GetComponent<CameraDepthZoom>();

        StartCoroutine(PlayFullIntro());
    }

    IEnumerator PlayFullIntro()
    {
        DialogueManager.Instance.SetPlayerControl(false);

        // Both camera scripts write the camera position every frame, so they are disabled to keep
        // them from fighting the scripted pans.
        if (followScript != null) followScript.enabled = false;
        if (zoomScript != null) zoomScript.enabled = false; // ВЫКЛЮЧАЕМ ЗУМ НА СТАРТЕ

        mainCamera.transform.position = new Vector3(startX, mainCamera.transform.position.y, -10f);
        yield return new WaitForSeconds(0.5f);

        // Both pan targets are built after the snap to startX, sharing its height and a depth of
        // -10.
        Vector3 fatherPos = new Vector3(targetX, mainCamera.transform.position.y, -10f);
        Vector3 playerPos = new Vector3(startX, mainCamera.transform.position.y, -10f);

        yield return StartCoroutine(MoveCamera(fatherPos));
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(MoveCamera(playerPos));

        string[] msgs1 = new string[] 
        {
            "Uh-oh... this isn’t good. That’s not our dad anymore, Annelin... that’s a monster!"
        };
        DialogueManager.Instance.StartDialogue(msgs1, bearPortrait);
        while (DialogueManager.Instance.dialogueBox.activeSelf) yield return null;

        yield return StartCoroutine(MoveCamera(fatherPos));
        yield return new WaitForSeconds(0.3f); 

        fatherHuman.SetActive(false);
        fatherMonster.SetActive(true);
        yield return new WaitForSeconds(1.5f);

        string[] msgs2 = new string[] 
        {
            "Yikes, that’s creepy. But... he seems calm... maybe we can sneak past him?"
        };
        DialogueManager.Instance.StartDialogue(msgs2, bearPortrait);
        while (DialogueManager.Instance.dialogueBox.activeSelf) yield return null;
        
        yield return StartCoroutine(MoveCamera(playerPos));

        DialogueManager.Instance.SetPlayerControl(true);
        if (followScript != null) followScript.enabled = true;
        if (zoomScript != null) zoomScript.enabled = true; // ВКЛЮЧАЕМ ЗУМ

        // Sneaking speed is 0.8 once the cutscene ends.
        if (playerMove != null) playerMove.speed = 0.8f; 
        canSneak = true; 
    }

    /// <summary>
    /// Plays only the bite animation and sound, without touching control, fading or canSneak.
    /// </summary>
    public void TriggerMonsterBiteAnim()
    {
        if (monsterAnimator != null) monsterAnimator.SetTrigger("Bite");
        if (sfxSource != null && biteSound != null) sfxSource.PlayOneShot(biteSound);
    }

    public void StartBiteSequence()
    {
        // The coroutine clears canSneak before its first yield, so a second call in the same frame
        // is already rejected.
        if (!canSneak) return;
        StartCoroutine(BiteAndResetRoutine());
    }

    IEnumerator BiteAndResetRoutine()
    {
        canSneak = false;
        DialogueManager.Instance.SetPlayerControl(false);

        yield return new WaitForSeconds(0.5f);

        // The player and camera are moved only once the screen is fully black, so the jump is
        // hidden.
        yield return StartCoroutine(Fade(1f));
        playerMove.transform.position = respawnPoint.position;
        mainCamera.transform.position = new Vector3(startX, mainCamera.transform.position.y, -10f);

        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(Fade(0f));

        Animator playerAnim = playerMove.GetComponentInChildren<Animator>();
        if (playerAnim != null) playerAnim.SetBool("isPanicking", true);

        string[] msgs = new string[] 
        {
            "She's panicking! Type the word to help her calm down."
        };
        DialogueManager.Instance.StartDialogue(msgs, bearPortrait);
        while (DialogueManager.Instance.dialogueBox.activeSelf) yield return null;

        // The mini game starts only after the panic dialogue has been closed.
        if (CalmDownManager.Instance != null) CalmDownManager.Instance.StartMiniGame();
    }

    public void FinishCalmingDown()
    {
        StartCoroutine(StopPanicRoutine());
    }

    IEnumerator StopPanicRoutine()
    {
        Animator playerAnim = playerMove.GetComponentInChildren<Animator>();
        if (playerAnim != null) playerAnim.SetBool("isPanicking", false);

        yield return new WaitForSeconds(1.5f);

        // Movement is enabled here, but full control returns through SetPlayerControl only after
        // the dialogue below.
        if (playerMove != null) playerMove.enabled = true;

        string[] msgs = new string[] 
        {
            "We need to get past that monster somehow... oh, I’ve got it!",
            "Let’s use your imagination again! It’ll help us find another way out.",
            "Jump onto that cabinet and press I - the world will change!"
        };
        DialogueManager.Instance.StartDialogue(msgs, bearPortrait);
        while (DialogueManager.Instance.dialogueBox.activeSelf) yield return null;
        
        DialogueManager.Instance.SetPlayerControl(true);
        // Re-arming canSneak lets another bite restart the whole reset cycle.
        canSneak = true;
    }

    IEnumerator MoveCamera(Vector3 target)
    {
        // Only X moves, at a constant panSpeed. For example, startX to targetX is 3.029 units,
        // which takes about 1.2 s at 2.5. The final line then snaps to the full target.
        while (Mathf.Abs(mainCamera.transform.position.x - target.x) > 0.01f)
        {
            float newX = Mathf.MoveTowards(mainCamera.transform.position.x, target.x, panSpeed * Time.deltaTime);
            mainCamera.transform.position = new Vector3(newX, mainCamera.transform.position.y, -10f);
            yield return null;
        }
        mainCamera.transform.position = target;
    }

    IEnumerator Fade(float targetAlpha)
    {
        if (fadeCanvasGroup == null) yield break;
        while (!Mathf.Approximately(fadeCanvasGroup.alpha, targetAlpha))
        {
            // Alpha changes by 2 per second, so a full fade takes about 0.5 s. MoveTowards lands
            // exactly on the target, which ends the loop.
            fadeCanvasGroup.alpha = Mathf.MoveTowards(fadeCanvasGroup.alpha, targetAlpha, Time.deltaTime * 2f);
            yield return null;
        }
    }
}
