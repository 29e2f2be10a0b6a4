/*
 * Runs a one-time cutscene when the player enters this 2D trigger, but only once the corridor
 * sequence controller allows it. Player input and camera following are switched off and the door
 * sound plays. The hidden monster is then forced visible at its spawn point, and the camera jumps
 * to it for a fixed hold before returning to the player. The reveal dialogue plays next, and its
 * completion callback starts the chase and hands control back; with no dialogue manager, both
 * happen at once. Start fills in any missing references and hides the monster, so the reveal is
 * the first time it appears.
 */
using System.Collections;
using UnityEngine;

public class DarkCorridorCaretakerReveal : MonoBehaviour
{
    [Header("Dialogue Manager")]
    public StreetDialogueManager dialogueManager;

    [Header("Speaker")]
    public Sprite plushBearSprite;

    [Header("Player")]
    public Transform playerRoot;
    public PlayerMovement playerMovement;
    public PlayerFakeJump playerJump;
    public Rigidbody2D playerRb;

    [Header("Camera")]
    public Camera mainCamera;
    public MonoBehaviour cameraFollowScript;
    public Transform monsterCameraPoint;
    public Transform playerCameraPoint;
    public float holdOnMonsterTime = 1.2f;

    [Header("Monster")]
    public GameObject monsterObject;
    public Transform monsterSpawnPoint;
    public Animator monsterAnimator;
    public string pointTrigger = "Point";

    [Header("Dialogue")]
    [TextArea(2, 8)]
    public string[] revealLines =
    {
        "Plush Bear: Oh no, it’s the caretaker! He’s turned into a monster, just like our Dad! Run, quickly, don’t let him catch you!"
    };

    [Header("Audio")]
    public AudioSource doorOpenAudio;

    [Header("Chase")]
    public DarkCorridorFakeChase chaseScript;

    /// <summary>
    /// Set once the reveal begins and never cleared, so re-entering the trigger cannot replay the
    /// sequence while this component lives.
    /// </summary>
    private bool played;

    private void Start()
    {
        played = false;

        // Inspector references take priority; each lookup below only fills a field left empty.
        if (dialogueManager == null)
        {
            dialogueManager = FindFirstObjectByType<StreetDialogueManager>();
        }

        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        if (playerRoot == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");

            if (player != null)
            {
                playerRoot = player.transform;
            }
        }

        if (playerRoot != null)
        {
            // Movement and the rigidbody must sit on the root object itself, while the jump
            // component may be on any child.
            if (playerMovement == null)
            {
                playerMovement = playerRoot.GetComponent<PlayerMovement>();
            }

            if (playerJump == null)
            {
                playerJump = playerRoot.GetComponentInChildren<PlayerFakeJump>();
            }

            if (playerRb == null)
            {
                playerRb = playerRoot.GetComponent<Rigidbody2D>();
            }
        }

        if (monsterObject != null)
        {
            // Hidden at startup so that the activation in ShowMonster is what makes the monster
            // appear.
            monsterObject.SetActive(false);
        }
        else
        {
            Debug.LogError("CaretakerReveal: Monster Object не назначен.");
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        if (played)
        {
            return;
        }

        // A missing controller aborts before played is set, so a later entry can still trigger the
        // reveal.
        if (DarkCorridorSequenceController.Instance == null)
        {
            Debug.LogError("CaretakerReveal: нет DarkCorridorSequenceController в сцене.");
            return;
        }

        // An early entry is ignored without using up played, so walking back in after the stage
        // advances still starts the reveal.
        if (!DarkCorridorSequenceController.Instance.CanRevealCaretaker())
        {
            Debug.Log("Caretaker trigger ignored. Stage is too early.");
            return;
        }

        // Marked before the coroutine starts, so a second overlap in the same frame cannot start a
        // duplicate sequence.
        played = true;

        StartCoroutine(RevealSequence());
    }

    private IEnumerator RevealSequence()
    {
        Debug.Log("CaretakerReveal: sequence started.");

        // Control is cut first and stays off until the dialogue callback, or the no-dialogue
        // branch, re-enables it.
        DisablePlayerControl();

        // Following is paused while the camera is placed by hand below. It is resumed only after
        // the camera is put back on the player point.
        if (cameraFollowScript != null)
        {
            cameraFollowScript.enabled = false;
        }

        if (doorOpenAudio != null)
        {
            doorOpenAudio.Play();
        }

        ShowMonster();

        /*
         Один кадр ждём,
         чтобы Animator точно проснулся
         и увидел новый Trigger.
        */
        yield return null;

        PlayMonsterPointAnimation();

        // An instant snap in x and y, not a pan. If the point or camera is missing, the camera
        // simply stays where it was for the hold.
        MoveCameraToPoint(monsterCameraPoint);

        yield return new WaitForSeconds(holdOnMonsterTime);

        // The camera is moved back before following resumes, so the follow script starts from the
        // player point.
        MoveCameraToPoint(playerCameraPoint);

        if (cameraFollowScript != null)
        {
            cameraFollowScript.enabled = true;
        }

        if (dialogueManager != null)
        {
            // Starting the chase and returning control are deferred to the callback given to the
            // dialogue manager, and StartChase always runs before EnablePlayerControl.
            dialogueManager.ShowDialogue(
                revealLines,
                plushBearSprite,
                () =>
                {
                    StartChase();
                    EnablePlayerControl();
                },
                true
            );
        }
        else
        {
            StartChase();
            EnablePlayerControl();
        }
    }

    /// <summary>
    /// Forces the whole monster hierarchy visible, however it was left in the scene. Every
    /// descendant is activated and the object is placed at the spawn point. Every sprite renderer
    /// is then enabled at full alpha with sorting order 999, so it draws over lower-ordered sprites
    /// in its sorting layer.
    /// </summary>
    private void ShowMonster()
    {
        if (monsterObject == null)
        {
            Debug.LogError("CaretakerReveal: Monster Object NULL.");
            return;
        }

        monsterObject.SetActive(true);
        ActivateChildren(monsterObject.transform);

        if (monsterSpawnPoint != null)
        {
            // Only x and y come from the spawn point; the monster keeps its own z.
            monsterObject.transform.position = new Vector3(
                monsterSpawnPoint.position.x,
                monsterSpawnPoint.position.y,
                monsterObject.transform.position.z
            );
        }

        // Passing true also includes inactive objects, so no renderer is missed even if activation
        // above did not reach it.
        SpriteRenderer[] renderers =
            monsterObject.GetComponentsInChildren<SpriteRenderer>(true);

        foreach (SpriteRenderer r in renderers)
        {
            r.gameObject.SetActive(true);
            r.enabled = true;

            Color c = r.color;
            c.a = 1f;
            r.color = c;

            r.sortingOrder = 999;
        }

        if (monsterAnimator == null)
        {
            // Falls back to the first Animator anywhere under the monster, including inactive
            // ones, when none was assigned.
            monsterAnimator = monsterObject.GetComponentInChildren<Animator>(true);
        }

        if (monsterAnimator != null)
        {
            monsterAnimator.gameObject.SetActive(true);
        }

        Debug.Log("CaretakerReveal: Monster activated at " + monsterObject.transform.position);
    }

    /// <summary>
    /// Depth-first recursion over the hierarchy. Each child is activated here and again at the
    /// start of its own call, so the recursion depth equals the hierarchy depth.
    /// </summary>
    private void ActivateChildren(Transform parent)
    {
        parent.gameObject.SetActive(true);

        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);

            child.gameObject.SetActive(true);

            ActivateChildren(child);
        }
    }

    private void PlayMonsterPointAnimation()
    {
        // Each missing piece (animator, controller or trigger parameter) is logged and skips only
        // the animation; the cutscene carries on.
        if (monsterAnimator == null)
        {
            Debug.LogError("CaretakerReveal: Monster Animator не назначен.");
            return;
        }

        if (monsterAnimator.runtimeAnimatorController == null)
        {
            Debug.LogError("CaretakerReveal: у Monster Animator нет Animator Controller.");
            return;
        }

        if (!HasAnimatorTrigger(monsterAnimator, pointTrigger))
        {
            Debug.LogError("CaretakerReveal: в Animator нет Trigger '" + pointTrigger + "'.");
            return;
        }

        // Clearing any leftover trigger first leaves exactly one pending Point trigger.
        monsterAnimator.ResetTrigger(pointTrigger);
        monsterAnimator.SetTrigger(pointTrigger);

        Debug.Log("CaretakerReveal: Point animation triggered.");
    }

    /// <summary>
    /// Scans the controller's parameters for a matching name whose type is Trigger, so a Bool or
    /// Float with the same name gives false. A null animator or an empty name returns false before
    /// the scan.
    /// </summary>
    private bool HasAnimatorTrigger(Animator animator, string triggerName)
    {
        if (animator == null)
        {
            return false;
        }

        if (string.IsNullOrEmpty(triggerName))
        {
            return false;
        }

        foreach (AnimatorControllerParameter p in animator.parameters)
        {
            if (p.name == triggerName && p.type == AnimatorControllerParameterType.Trigger)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Does nothing if either the camera or the target point is missing; the camera keeps its own
    /// z.
    /// </summary>
    private void MoveCameraToPoint(Transform point)
    {
        if (mainCamera == null || point == null)
        {
            return;
        }

        mainCamera.transform.position = new Vector3(
            point.position.x,
            point.position.y,
            mainCamera.transform.position.z
        );
    }

    private void StartChase()
    {
        // The stage is set on the controller before the chase script is told to start. A missing
        // chase script is logged, but the stage change still happens.
        if (DarkCorridorSequenceController.Instance != null)
        {
            DarkCorridorSequenceController.Instance.SetStage(4);
        }

        if (chaseScript != null)
        {
            chaseScript.StartChase();
        }
        else
        {
            Debug.LogError("CaretakerReveal: Chase Script не назначен.");
        }
    }

    private void DisablePlayerControl()
    {
        if (playerMovement != null)
        {
            playerMovement.enabled = false;
        }

        if (playerJump != null)
        {
            playerJump.enabled = false;
        }

        // Velocity is zeroed so the body does not keep sliding once the input scripts are off.
        if (playerRb != null)
        {
            playerRb.linearVelocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Re-enables only the two scripts disabled earlier; the zeroed velocity needs no restoring.
    /// </summary>
    private void EnablePlayerControl()
    {
        if (playerMovement != null)
        {
            playerMovement.enabled = true;
        }

        if (playerJump != null)
        {
            playerJump.enabled = true;
        }
    }
}
