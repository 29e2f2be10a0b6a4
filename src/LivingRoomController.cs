/*
 * Plays the living-room intro cutscene. The camera pans to the father and back, dialogue plays,
 * and the human father is swapped for the monster, with more dialogue. Control then returns at a
 * slow sneaking speed. Camera moves ease in with a Lerp until within 0.01. Once the intro has
 * finished, StartBiteSequence can run a single time: it plays the bite animation and sound, then
 * loads the end-of-demo scene 2.5 s later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LivingRoomController : MonoBehaviour
{
    public static LivingRoomController Instance;

    [Header("Настройки Камеры")]
    public Camera mainCamera;
    public float cameraMoveSpeed = 2f;
    public float fatherTargetX = 2.343f;

    [Header("Персонажи")]
    public PlayerMovement playerMove;
    public GameObject fatherHuman;
    public GameObject fatherMonster;
    public Animator monsterAnimator;
    public Sprite bearPortrait;

    [Header("Звук")]
    public AudioSource audioSource;
    public AudioClip biteSound;

    private bool canSneak = false;
    private Vector3 initialCameraPos;

    void Awake() 
    { 
        Instance = this; 
    }

    void Start()
    {
        if (mainCamera == null) mainCamera = Camera.main;
        // Captured after the Camera.main fallback; every return pan goes back to this point.
        initialCameraPos = mainCamera.transform.position;

        if (fatherMonster != null) fatherMonster.SetActive(false);
        if (fatherHuman != null) fatherHuman.SetActive(true);

        StartCoroutine(PlayLivingRoomIntro());
    }

    IEnumerator PlayLivingRoomIntro()
    {
        if (DialogueManager.Instance != null) DialogueManager.Instance.SetPlayerControl(false);

        // The pan target keeps the camera's current height and forces depth to -10.
        Vector3 targetToFather = new Vector3(fatherTargetX, mainCamera.transform.position.y, -10f);
        
        yield return StartCoroutine(MoveCameraTo(targetToFather));
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(MoveCameraTo(initialCameraPos));

        string[] msgs1 = new string[] { "Uh-oh... this isn’t good. That’s not our dad anymore, Annelin... that’s a monster!" };
        DialogueManager.Instance.StartDialogue(msgs1, bearPortrait);
        while (DialogueManager.Instance.dialogueBox.activeSelf) yield return null;

        yield return StartCoroutine(MoveCameraTo(targetToFather));
        yield return new WaitForSeconds(0.5f); 

        fatherHuman.SetActive(false);
        fatherMonster.SetActive(true);
        yield return new WaitForSeconds(1.5f);

        string[] msgs2 = new string[] { "Yikes, that’s creepy. But... he seems calm... maybe we can sneak past him?" };
        DialogueManager.Instance.StartDialogue(msgs2, bearPortrait);
        while (DialogueManager.Instance.dialogueBox.activeSelf) yield return null;
        
        yield return StartCoroutine(MoveCameraTo(initialCameraPos));

        if (DialogueManager.Instance != null) DialogueManager.Instance.SetPlayerControl(true);
        // Walking speed is lowered to 0.8 for the sneaking section.
        playerMove.speed = 0.8f; 
        canSneak = true; 
    }

    IEnumerator MoveCameraTo(Vector3 target)
    {
        while (Vector3.Distance(mainCamera.transform.position, target) > 0.01f)
        {
            // Each frame covers cameraMoveSpeed * deltaTime of the remaining distance, about 3% at
            // 60 fps with speed 2. The approach is therefore exponential, and the final snap below
            // finishes it.
            mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, target, cameraMoveSpeed * Time.deltaTime);
            yield return null;
        }
        mainCamera.transform.position = target;
    }

    public void StartBiteSequence()
    {
        // canSneak is set only at the end of the intro and cleared here, so the bite runs a single
        // time.
        if (!canSneak) return;
        canSneak = false;

        if (DialogueManager.Instance != null) DialogueManager.Instance.SetPlayerControl(false);

        if (monsterAnimator != null) monsterAnimator.SetTrigger("Bite");
        if (audioSource != null && biteSound != null) audioSource.PlayOneShot(biteSound);

        // Invoke calls the private loader by name after 2.5 s of scaled time.
        Invoke("LoadFinalScene", 2.5f);
    }

    private void LoadFinalScene()
    {
        SceneManager.LoadScene("EndOfTheDemo");
    }
}
