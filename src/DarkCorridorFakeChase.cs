/*
 * Drives a scripted chase in which the monster follows the player along X while staying behind it.
 * StartChase finds the player if needed, records the monster's height, sets the gap to
 * startDistanceBehindPlayer and fires the run trigger. From then on, Update shrinks the gap toward
 * minimumDistanceBehindPlayer at catchUpRate and moves the monster at chaseSpeed toward the spot
 * that far to the player's left. It can also clamp the monster so it never gets closer than the
 * minimum. StopChase only halts movement and leaves the monster where it is.
 */
using UnityEngine;

public class DarkCorridorFakeChase : MonoBehaviour
{
    [Header("Monster")]
    public Transform monster;
    public Animator monsterAnimator;

    [Header("Player")]
    public Transform player;

    [Header("Chase Movement")]
    public float chaseSpeed = 1.6f;

    [Tooltip("С какого расстояния за игроком монстр начинает погоню.")]
    public float startDistanceBehindPlayer = 3f;

    [Tooltip("Минимальная дистанция между монстром и игроком. Монстр НЕ подойдёт ближе этого расстояния.")]
    public float minimumDistanceBehindPlayer = 1f;

    [Tooltip("Как быстро монстр сокращает дистанцию до минимальной. Чем больше — тем быстрее догоняет.")]
    public float catchUpRate = 0.18f;

    [Tooltip("Если true, монстр будет держать свою Y-позицию, а не повторять Y игрока.")]
    public bool keepMonsterY = true;

    [Tooltip("Если true, монстр не сможет пересечь минимальную дистанцию даже при высокой скорости.")]
    public bool clampDistance = true;

    [Header("Animation")]
    public string runTrigger = "Run";

    public bool chaseActive = false;

    /// <summary>
    /// Gap the monster aims for this frame. StartChase sets it to startDistanceBehindPlayer, and
    /// Update only moves it toward the minimum.
    /// </summary>
    private float currentDistanceBehindPlayer;
    private float monsterStartY;

    private void Start()
    {
        // Both Start and StartChase look up the player by the Player tag when none is assigned.
        if (player == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");

            if (playerObj != null)
            {
                player = playerObj.transform;
            }
        }

        if (monster != null)
        {
            monsterStartY = monster.position.y;
        }
    }

    private void Update()
    {
        if (!chaseActive)
        {
            return;
        }

        if (monster == null || player == null)
        {
            return;
        }

        /*
        currentDistanceBehindPlayer уменьшается от startDistanceBehindPlayer
        до minimumDistanceBehindPlayer.

        Это создаёт эффект:
        медленный старт → постепенное ускорение → догоняет почти вплотную.
        */

        currentDistanceBehindPlayer = Mathf.MoveTowards(
            currentDistanceBehindPlayer,
            minimumDistanceBehindPlayer,
            catchUpRate * Time.deltaTime
        );

        // With the defaults, the gap closes from 3 to 1 at 0.18 units per second, which takes
        // about 11 seconds. After that the target sits 1 unit to the player's left, so behind
        // means lower X.
        float targetX = player.position.x - currentDistanceBehindPlayer;

        // monsterStartY is the Y recorded in StartChase, so with keepMonsterY the monster stays on
        // its own line while the player moves vertically.
        float targetY = keepMonsterY
            ? monsterStartY
            : player.position.y;

        Vector3 target = new Vector3(
            targetX,
            targetY,
            monster.position.z
        );

        /*
        Даже MoveTowards из visible position в target застрянет на минимальной дистанции,
        потому что target создаётся от текущей currentDistanceBehindPlayer.
        */

        Vector3 nextPosition = Vector3.MoveTowards(
            monster.position,
            target,
            chaseSpeed * Time.deltaTime
        );

        // chaseSpeed caps how far the monster moves each frame, so a player moving faster than 1.6
        // units per second makes the real gap grow beyond the target gap.
        monster.position = nextPosition;

        if (clampDistance)
        {
            ClampMonsterDistance();
        }
    }

    public void StartChase()
    {
        if (monster == null)
        {
            Debug.LogError("FakeChase: Monster не назначен.");
            return;
        }

        if (player == null)
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");

            if (playerObj != null)
            {
                player = playerObj.transform;
            }
        }

        if (player == null)
        {
            Debug.LogError("FakeChase: Player не найден.");
            return;
        }

        chaseActive = true;
        monsterStartY = monster.position.y;

        currentDistanceBehindPlayer = startDistanceBehindPlayer;

        PlayRunAnimation();
    }

    public void StopChase()
    {
        chaseActive = false;
    }

    private void ClampMonsterDistance()
    {
        // Hard limit applied after movement. With minimumDistanceBehindPlayer 1 and the player at
        // x = 5, any monster X above 4 is pulled back to 4, and Y and Z are kept.
        float maximumAllowedMonsterX = player.position.x - minimumDistanceBehindPlayer;

        if (monster.position.x > maximumAllowedMonsterX)
        {
            monster.position = new Vector3(
                maximumAllowedMonsterX,
                monster.position.y,
                monster.position.z
            );
        }
    }

    private void PlayRunAnimation()
    {
        if (monsterAnimator == null)
        {
            Debug.LogError("FakeChase: Monster Animator не назначен.");
            return;
        }

        if (monsterAnimator.runtimeAnimatorController == null)
        {
            Debug.LogError("FakeChase: у Monster Animator нет Controller.");
            return;
        }

        // Each check logs an error and returns, so a missing Animator, controller or parameter
        // leaves the monster moving without the run animation.
        if (!HasTrigger(monsterAnimator, runTrigger))
        {
            Debug.LogError("FakeChase: в Animator нет Trigger '" + runTrigger + "'.");
            return;
        }

        monsterAnimator.ResetTrigger(runTrigger);
        monsterAnimator.SetTrigger(runTrigger);
    }

    private bool HasTrigger(Animator animator, string triggerName)
    {
        // Matches on both name and type, so a Bool or Float parameter with the same name does not
        // count.
        foreach (AnimatorControllerParameter parameter in animator.parameters)
        {
            if (parameter.name == triggerName &&
                parameter.type == AnimatorControllerParameterType.Trigger)
            {
                return true;
            }
        }

        return false;
    }
}
