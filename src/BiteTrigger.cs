using UnityEngine;
using LivingRoom; // чтобы скрипт видел нашу статистику

/// <summary>
/// Drains sanity while the player touches this trigger on the floor, unless some exemption applies.
/// </summary>
public class BiteTrigger : MonoBehaviour
{
    [Header("Настройки урона")]
    public float sanityDamage = 30f;

    [Header("Безопасная зона (Дверь)")]
    [Tooltip("Перетащи сюда объект двери или пустой объект. Если игрок рядом с ним - монстр не кусает!")]
    public Transform safeZonePoint;
    [Tooltip("Радиус безопасной зоны вокруг двери")]
    public float safeZoneRadius = 1.5f;

    // Добавляем OnTriggerStay2D, чтобы он никуда не мог уйти, а укусил первый раз, как только коснется пола!
    private void OnTriggerStay2D(Collider2D other)
    {
        // OnTriggerStay2D runs every physics step, so without invincibility from the damage effect
        // the bite repeats each step.
        if (other.CompareTag("Player"))
        {
            // === ПРОВЕРКА БЕЗОПАСНОЙ ЗОНЫ ===
            if (safeZonePoint != null)
            {
                // Считаем дистанцию от игрока до двери
                float distanceToSafeZone = Vector2.Distance(other.transform.position, safeZonePoint.position);

                // Если игрок подошел к двери ближе радиуса - монстр его не укусит
                if (distanceToSafeZone <= safeZoneRadius)
                {
                    // Measured in 2D between the player's pivot and the point, so the player's
                    // collider size does not count.
                    return; // Безопасно: ничего не делаем
                }
            }
            // =================================

            // === ИММУНИТЕТ ОТ МОНСТРА ===
            if (LivingRoom.PlayerDamageEffect.Instance != null && LivingRoom.PlayerDamageEffect.Instance.IsInvincible)
            {
                return; // Безопасно: ничего не делаем
            }
            // ============================

            // Проверка на платформу
            PlayerFakeJump jumpScript = other.GetComponentInChildren<PlayerFakeJump>();
            if (jumpScript != null)
            {
                // Если он прыгает (не стоит на земле) ИЛИ честно стоит на платформе — пропускаем !
                if (!jumpScript.isGrounded || jumpScript.IsActuallyOnPlatform())
                {
                    return; // На платформе безопасно, не наносим урон
                }
            }

            Debug.Log("Контакт с монстром на полу! Минус " + sanityDamage + " рассудка.");

            // === Запускаем анимацию кусания ===
            if (LivingRoomIntro.Instance != null)
            {
                LivingRoomIntro.Instance.TriggerMonsterBiteAnim();
            }
            // ================================================

            // 1. Отнимаем рассудок
            if (LivingRoom.PlayerStatsUI.Instance != null)
            {
                // Damage runs before the effect, which is expected to grant the invincibility
                // checked above.
                LivingRoom.PlayerStatsUI.Instance.DecreaseSanity(sanityDamage);
            }

            // 2. Включаем визуальный эффект урона (покраснение и тряску камеры)
            if (LivingRoom.PlayerDamageEffect.Instance != null)
            {
                LivingRoom.PlayerDamageEffect.Instance.TakeDamageEffect();
            }
        }
    }
    
        private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.3f); // Полупрозрачный красный цвет
        BoxCollider2D col = GetComponent<BoxCollider2D>();
        if (col != null)
        {
            // The cube uses the collider size without its offset or the object's scale.
            Gizmos.DrawCube(transform.position, col.size);
        }

        // Рисуем безопасную зону (зеленым кружком)
        if (safeZonePoint != null)
        {
            Gizmos.color = new Color(0, 1, 0, 0.4f); // Полупрозрачный зеленый цвет
            Gizmos.DrawWireSphere(safeZonePoint.position, safeZoneRadius);
        }

    }
}
