/*
 * Plays a scripted corridor entrance. Controls are switched off and the player is placed at the
 * first point. A full-screen Image fades from opaque to clear, then the player walks to two more
 * points with the walk animation. Afterwards control returns and the tutorial starts if a
 * TutorialController instance exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CorridorIntro : MonoBehaviour
{
    public Image fader;
    public GameObject playerObject;
    public PlayerMovement movementScript;
    public PlayerFakeJump jumpScript;
    public Animator animator;
    public float fadeDuration = 1.5f;

    //  КООРДИНАТЫ
    private Vector2 point1 = new Vector2(-2.866f, -0.358f);
    private Vector2 point2 = new Vector2(-2.843f, -0.781f);
    private Vector2 point3 = new Vector2(-0.864f, -0.781f);
    public float walkSpeed = 1.2f;

    void Start()
    {
        // Disabled before the coroutine so player input cannot interfere with the scripted walk.
        movementScript.enabled = false;
        jumpScript.enabled = false;
        playerObject.transform.position = point1;
        StartCoroutine(PlayCutscene());
    }

    IEnumerator PlayCutscene()
    {
        if (fader != null)
        {
            fader.gameObject.SetActive(true);
            Color temp = fader.color;
            // Example: with fadeDuration 1.5, at t = 0.75 the alpha is 0.5; the fader is then
            // deactivated instead of being left at a final alpha.
            for (float t = 0; t < fadeDuration; t += Time.deltaTime)
            {
                temp.a = Mathf.Lerp(1f, 0f, t / fadeDuration);
                fader.color = temp;
                yield return null;
            }
            fader.gameObject.SetActive(false);
        }

        yield return StartCoroutine(MovePlayerTo(point2));
        yield return StartCoroutine(MovePlayerTo(point3));
        animator.SetFloat("Speed", 0);
        movementScript.enabled = true;
        jumpScript.enabled = true;

        
        if (TutorialController.Instance != null)
        {
            TutorialController.Instance.StartTutorial();
        }
    }

    IEnumerator MovePlayerTo(Vector2 target)
    {
        animator.SetFloat("Speed", 1f);
        // LastX is set once per leg from the sign of the x difference; an equal x gives -1.
        float dirX = (target.x > playerObject.transform.position.x) ? 1f : -1f;
        animator.SetFloat("LastX", dirX);

        // MoveTowards never overshoots; the loop stops within 0.05 units and snaps to the target,
        // so the next leg starts from the exact point.
        while (Vector2.Distance(playerObject.transform.position, target) > 0.05f)
        {
            playerObject.transform.position = Vector2.MoveTowards(playerObject.transform.position, target, walkSpeed * Time.deltaTime);
            yield return null;
        }
        playerObject.transform.position = target;
    }
}
