/*
 * Each physics step that a Player-tagged collider stays in this trigger, the player loses a life
 * and the damage effect plays. This is skipped while the player's fake jump is airborne or
 * standing on a platform, and while the damage effect reports invincibility.
 */
using UnityEngine;
using LivingRoom;

public class LavaDamage : MonoBehaviour
{
    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerFakeJump jump = other.GetComponentInChildren<PlayerFakeJump>();
            if (jump != null)
            {
                // If the player has no PlayerFakeJump, this check is skipped and lava always
                // hurts.
                if (!jump.isGrounded || jump.IsActuallyOnPlatform()) return;
            }

            // OnTriggerStay2D repeats every physics step, so this invincibility check is what
            // keeps one touch from costing a life per step.
            if (PlayerDamageEffect.Instance != null && PlayerDamageEffect.Instance.IsInvincible)
            {
                return;
            }

            if (PlayerStatsUI.Instance != null)
            {
                Debug.Log("<color=red>Упала в лаву! Минус жизнь.</color>");
                PlayerStatsUI.Instance.LoseLife(); // Гибель в лаве
            }

            if (PlayerDamageEffect.Instance != null)
            {
                PlayerDamageEffect.Instance.TakeDamageEffect(); // Мигание и неуязвимость
            }
        }
    }
}
