/*
 * Gives the player's sprite a short invincibility window after a hit, shown by blinking its alpha.
 * Awake publishes the component as the static Instance and caches the renderer, and
 * TakeDamageEffect starts InvincibilityRoutine, which holds the IsInvincible flag for the window.
 */
using UnityEngine;
using System.Collections;

namespace LivingRoom
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class PlayerDamageEffect : MonoBehaviour
    {
        public static PlayerDamageEffect Instance;

        [Header("Настройки неуязвимости")]
        public float invincibilityDuration = 1.5f;
        public float flashInterval = 0.15f;

        public bool IsInvincible => _isInvincible;

        private SpriteRenderer _spriteRenderer;
        private bool _isInvincible = false;
        private Coroutine _effectCoroutine;

        private void Awake()
        {
            Instance = this;
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public void TakeDamageEffect()
        {
            // Hits during an active window are ignored, so the window is never extended or
            // restarted.
            if (_isInvincible) return;

            if (_effectCoroutine != null)
            {
                StopCoroutine(_effectCoroutine);
            }
            _effectCoroutine = StartCoroutine(InvincibilityRoutine());
        }

        private IEnumerator InvincibilityRoutine()
        {
            _isInvincible = true;

            // The colour is captured once, so every opaque phase and the final restore return to
            // it; only alpha changes, to 0.5.
            Color originalColor = _spriteRenderer.color;

            float timer = 0f;
            
            // Each pass is a half-transparent phase and then, if time remains, an opaque one, each
            // adding flashInterval; with 1.5 and 0.15 that is about ten phases.
            while (timer < invincibilityDuration)
            {
                _spriteRenderer.color = new Color(originalColor.r, originalColor.g, originalColor.b, 0.5f);
                yield return new WaitForSeconds(flashInterval);
                
                timer += flashInterval;

                if (timer < invincibilityDuration)
                {
                    _spriteRenderer.color = originalColor;
                    yield return new WaitForSeconds(flashInterval);
                    timer += flashInterval;
                }
            }

            _spriteRenderer.color = originalColor;
            _isInvincible = false;
        }
    }
}
