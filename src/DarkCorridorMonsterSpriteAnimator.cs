/*
 * Animates the monster by swapping sprites on its SpriteRenderer from frame arrays, one coroutine
 * at a time. currentAnimation names what is playing: PlayIdle and PlayRunning return early if it
 * already matches, while PlayPointing and PlayAttack restart on every call. StartLoop and
 * StartOnce make the renderer visible, stop the running coroutine and start a new one, so a new
 * animation always replaces the old one. Pointing returns to idle when it ends, while attack stays
 * on its last frame.
 */
using System.Collections;
using UnityEngine;

public class DarkCorridorMonsterSpriteAnimator : MonoBehaviour
{
    [Header("Renderer")]
    public SpriteRenderer spriteRenderer;

    [Header("Idle")]
    public Sprite[] idleFrames;
    public float idleFrameTime = 0.12f;

    [Header("Pointing Animation")]
    public Sprite[] pointingFrames;
    public float pointingFrameTime = 0.08f;

    [Header("Running Animation")]
    public Sprite[] runningFrames;
    public float runningFrameTime = 0.08f;

    [Header("Attack Animation")]
    public Sprite[] attackFrames;
    public float attackFrameTime = 0.05f;

    private Coroutine animationCoroutine;
    /// <summary>
    /// An empty name means nothing is playing, which lets PlayIdle and PlayRunning past their
    /// guards.
    /// </summary>
    private string currentAnimation = "";

    private void Awake()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }

    private void OnEnable()
    {
        ForceVisible();
        // Clearing the name lets PlayIdle start again on every enable rather than returning on a
        // stale "Idle".
        currentAnimation = "";
        PlayIdle();
    }

    public void ForceVisible()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        if (spriteRenderer == null)
        {
            Debug.LogError("MonsterSpriteAnimator: SpriteRenderer не найден.");
            return;
        }

        spriteRenderer.enabled = true;

        Color color = spriteRenderer.color;
        color.a = 1f;
        spriteRenderer.color = color;

        // Besides turning the renderer on and making it opaque, this draws the monster above
        // sprites on the same sorting layer that have a lower order.
        spriteRenderer.sortingOrder = 999;
    }

    public void PlayIdle()
    {
        if (currentAnimation == "Idle")
        {
            return;
        }

        if (idleFrames != null && idleFrames.Length > 0)
        {
            StartLoop("Idle", idleFrames, idleFrameTime);
            return;
        }

        // Without idle frames, the playing animation stops and a still first frame stands in, still
        // marked "Idle" so the guard above applies.
        if (pointingFrames != null && pointingFrames.Length > 0)
        {
            StopCurrentAnimation();
            SetSprite(pointingFrames[0]);
            currentAnimation = "Idle";
            return;
        }

        if (runningFrames != null && runningFrames.Length > 0)
        {
            StopCurrentAnimation();
            SetSprite(runningFrames[0]);
            currentAnimation = "Idle";
        }
    }

    public void PlayPointing()
    {
        if (pointingFrames == null || pointingFrames.Length == 0)
        {
            Debug.LogWarning("MonsterSpriteAnimator: Pointing Frames пустые.");
            return;
        }

        // Always restarts from the first frame, even mid-pointing, and falls back to idle when
        // done.
        StartOnce("Pointing", pointingFrames, pointingFrameTime, true);
    }

    public void PlayRunning()
    {
        if (currentAnimation == "Running")
        {
            return;
        }

        if (runningFrames == null || runningFrames.Length == 0)
        {
            Debug.LogWarning("MonsterSpriteAnimator: Running Frames пустые.");
            return;
        }

        StartLoop("Running", runningFrames, runningFrameTime);
    }

    public void PlayAttack()
    {
        if (attackFrames == null || attackFrames.Length == 0)
        {
            Debug.LogWarning("MonsterSpriteAnimator: Attack Frames пустые. Использую первый кадр.");
            return;
        }

        // Ends without returning to idle, so the last attack frame stays on screen until another
        // Play call.
        StartOnce("Attack", attackFrames, attackFrameTime, false);
    }

    public void StopAnimation()
    {
        StopCurrentAnimation();
        currentAnimation = "";
    }

    private void StartLoop(string animationName, Sprite[] frames, float frameTime)
    {
        ForceVisible();
        StopCurrentAnimation();

        currentAnimation = animationName;
        animationCoroutine = StartCoroutine(PlayLoop(frames, frameTime));
    }

    private void StartOnce(
        string animationName,
        Sprite[] frames,
        float frameTime,
        bool returnToIdle
    )
    {
        ForceVisible();
        StopCurrentAnimation();

        currentAnimation = animationName;
        animationCoroutine = StartCoroutine(PlayOnce(frames, frameTime, returnToIdle));
    }

    private IEnumerator PlayLoop(Sprite[] frames, float frameTime)
    {
        while (true)
        {
            // Repeats until stopped. With four idle frames at 0.12 s, one cycle takes 0.48 s.
            for (int i = 0; i < frames.Length; i++)
            {
                SetSprite(frames[i]);
                yield return new WaitForSeconds(frameTime);
            }
        }
    }

    private IEnumerator PlayOnce(
        Sprite[] frames,
        float frameTime,
        bool returnToIdle
    )
    {
        for (int i = 0; i < frames.Length; i++)
        {
            SetSprite(frames[i]);
            yield return new WaitForSeconds(frameTime);
        }

        // Cleared before PlayIdle so that StopCurrentAnimation, called on the way into the idle
        // loop, has nothing to stop.
        animationCoroutine = null;

        if (returnToIdle)
        {
            PlayIdle();
        }
    }

    private void SetSprite(Sprite sprite)
    {
        if (spriteRenderer == null)
        {
            return;
        }

        // A null frame is skipped, so the previous sprite stays up for that frame's time.
        if (sprite == null)
        {
            return;
        }

        spriteRenderer.sprite = sprite;
    }

    private void StopCurrentAnimation()
    {
        if (animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);
            animationCoroutine = null;
        }
    }
}
