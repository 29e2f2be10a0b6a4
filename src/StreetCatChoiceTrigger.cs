/*
 * Runs a one-time yes/no choice about stroking a cat when the player walks in, then clears the way
 * past it. Entry asks the question through the street dialogue manager, and either answer records
 * the choice in GameFlags. Yes walks the player to petPosition, plays the petting animation, waits
 * fullPetSequenceTime and shows yesText; No shows noText straight away. Both end in OpenPath,
 * which removes the blocker, returns control and switches this trigger off.
 */
using System.Collections;
using UnityEngine;

public class StreetCatChoiceTrigger : MonoBehaviour
{
    [Header("Speaker")]
    public Sprite plushBearSprite;

    [Header("Move To Pet Position")]
    public Vector2 petPosition = new Vector2(-1.171f, -0.675f);
    public float moveSpeed = 1.3f;
    public float stopDistance = 0.03f;

    [Header("Objects")]
    public GameObject catBlocker;
    public Animator playerAnimator;
    public Transform playerRoot;

    [Header("Animation")]
    public string petCatTrigger = "PetCat";
    [Tooltip("Общее время: Squatting + Petting_Cat + Standing_Up")]
    public float fullPetSequenceTime = 3.0f;

    [Header("Dialogue")]
    [TextArea(2, 5)]
    public string questionText = "Plush Bear: Look, there’s a cat! He looks friendly. Shall we stroke him?";

    [TextArea(2, 5)]
    public string yesText = "Plush Bear: He’s so sweet and fluffy!";

    [TextArea(2, 5)]
    public string noText = "Plush Bear: Well, I think that’s for the best. We won’t frighten him.";

    private bool started;
    private bool finished;

    private void Start()
    {
        if (playerRoot == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");

            if (player != null)
                playerRoot = player.transform;
        }

        if (playerAnimator == null && playerRoot != null)
        {
            playerAnimator = playerRoot.GetComponentInChildren<Animator>();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // started blocks re-entry while the question is open; finished covers the time after an
        // answer until OpenPath turns the object off.
        if (started || finished)
            return;

        if (!other.CompareTag("Player"))
            return;

        started = true;

        StreetDialogueManager.Instance.ShowChoice(
            questionText,
            plushBearSprite,
            OnYesChosen,
            OnNoChosen
        );
    }

    private void OnYesChosen()
    {
        finished = true;
        GameFlags.SetCatPetted(true);

        StartCoroutine(MoveToCatAndPetSequence());
    }

    private void OnNoChosen()
    {
        finished = true;
        GameFlags.SetCatPetted(false);

        StreetDialogueManager.Instance.ShowDialogue(
            new string[]
            {
                noText
            },
            plushBearSprite,
            () =>
            {
                OpenPath();
            },
            true
        );
    }

    private IEnumerator MoveToCatAndPetSequence()
    {
        // The choice button has just returned control, so it is taken away again for the scripted
        // walk and animation.
        StreetDialogueManager.Instance.SetPlayerControl(false);

        yield return StartCoroutine(MovePlayerToPetPosition());

        if (playerAnimator != null)
        {
            playerAnimator.SetFloat("Speed", 0f);

            // Resetting first drops a trigger left pending from earlier, so only this call's
            // request is queued.
            playerAnimator.ResetTrigger(petCatTrigger);
            playerAnimator.SetTrigger(petCatTrigger);
        }

        // The dialogue waits a fixed time instead of watching the animator, so fullPetSequenceTime
        // must be kept equal to the clips' total length or the line appears early or late.
        yield return new WaitForSeconds(fullPetSequenceTime);

        StreetDialogueManager.Instance.ShowDialogue(
            new string[]
            {
                yesText
            },
            plushBearSprite,
            () =>
            {
                OpenPath();
            },
            true
        );
    }

    private IEnumerator MovePlayerToPetPosition()
    {
        if (playerRoot == null)
            yield break;

        // Distance is measured in x and y only, since the position is turned into a Vector2; the
        // loop ends once within stopDistance, 0.03 by default.
        while (Vector2.Distance(playerRoot.position, petPosition) > stopDistance)
        {
            Vector3 current = playerRoot.position;
            Vector3 target = new Vector3(petPosition.x, petPosition.y, current.z);

            Vector3 direction = target - current;

            if (playerAnimator != null)
            {
                playerAnimator.SetFloat("Speed", 1f);

                // A dead zone of 0.01 keeps the last facing when the remaining move is almost
                // straight up or down.
                if (direction.x > 0.01f)
                    playerAnimator.SetFloat("LastX", 1f);
                else if (direction.x < -0.01f)
                    playerAnimator.SetFloat("LastX", -1f);
            }

            // MoveTowards never passes the target; at moveSpeed 1.3 and 60 frames per second each
            // step is about 0.022 units.
            playerRoot.position = Vector3.MoveTowards(
                current,
                target,
                moveSpeed * Time.deltaTime
            );

            yield return null;
        }

        // Snaps the last few hundredths onto the exact spot, keeping the current z.
        playerRoot.position = new Vector3(petPosition.x, petPosition.y, playerRoot.position.z);

        if (playerAnimator != null)
        {
            playerAnimator.SetFloat("Speed", 0f);
        }
    }

    private void OpenPath()
    {
        if (catBlocker != null)
            catBlocker.SetActive(false);

        StreetDialogueManager.Instance.SetPlayerControl(true);
        gameObject.SetActive(false);
    }
}
