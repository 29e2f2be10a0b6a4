/*
 * Tracks the player's hearts and a sanity bar. Sanity drains each frame outside tutorial mode.
 * When it reaches zero, through the drain or through DecreaseSanity, the panic flag is set and
 * LivingRoomIntro.Instance.StartBiteSequence runs. Drain and decreases then stop until
 * RestoreFullSanity clears the flag. LoseLife spends a heart and flashes it, then either reloads
 * the active scene when none remain or refills sanity.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

namespace LivingRoom
{
    public class PlayerStatsUI : MonoBehaviour
    {
        public static PlayerStatsUI Instance;

        [Header("Tutorial Settings")]
        public bool isTutorial = false;

        [Header("Health (Three Hearts)")]
        public Image[] heartImages;
        public Sprite ui1Full;
        public Sprite ui2Damaged;

        [Header("Sanity (Bar)")]
        public Image sanityFillImage;
        public float maxSanity = 100f;
        public float currentSanity;
        public float dropSpeed = 0.5f;

        public int currentHealth;
        private bool _isFlashing = false;
        private bool _isPanicTriggered = false;

        private void Awake()
        {
            Instance = this;
            currentSanity = maxSanity;
            // Health starts at one per heart image, so heartImages must be set before Awake runs.
            currentHealth = heartImages.Length; 
        }

        private void Update()
        {
            if (isTutorial || _isPanicTriggered) return;

            if (currentSanity > 0)
            {
                // The drain is per second: with maxSanity 100 and dropSpeed 0.5, a full bar
                // empties in 200 s. The value can dip slightly below zero, and the next frame
                // takes the else branch.
                currentSanity -= dropSpeed * Time.deltaTime;
                UpdateSanityUI();
            }
            else if (currentSanity <= 0 && !_isPanicTriggered)
            {
                TriggerPanicFromLowSanity();
            }
        }

        private void UpdateSanityUI()
        {
            if (sanityFillImage != null)
            {
                // The fill is the fraction left; for example, 50 of 100 gives 0.5.
                sanityFillImage.fillAmount = currentSanity / maxSanity;
            }
        }

        public void SetSanityForTutorial(float value)
        {
            currentSanity = value;
            UpdateSanityUI();
        }

        public void RecoverSanity(float amount)
        {
            // MoveTowards caps the result at maxSanity, so 95 plus 10 gives 100. Unlike
            // DecreaseSanity, this is not gated by tutorial mode or panic.
            currentSanity = Mathf.MoveTowards(currentSanity, maxSanity, amount);
            UpdateSanityUI();
        }

        public void DecreaseSanity(float amount)
        {
            if (isTutorial || _isPanicTriggered) return;

            currentSanity -= amount;
            if (currentSanity <= 0)
            {
                // Clamped to zero so the bar reads empty and a later RecoverSanity starts from 0.
                currentSanity = 0;
                TriggerPanicFromLowSanity();
            }
            UpdateSanityUI();
        }

        private void TriggerPanicFromLowSanity()
        {
            _isPanicTriggered = true; 
            if (LivingRoomIntro.Instance != null)
            {
                LivingRoomIntro.Instance.StartBiteSequence();
            }
        }

        public void RestoreFullSanity()
        {
            currentSanity = maxSanity;
            _isPanicTriggered = false; 
            UpdateSanityUI();
        }

        public void LoseLife()
        {
            // _isFlashing blocks further losses until the current heart finishes flashing, about 2
            // s.
            if (currentHealth > 0 && !_isFlashing)
            {
                // After the decrement, currentHealth indexes the heart to flash: with three
                // hearts, the first loss flashes heartImages[2].
                currentHealth--;
                StartCoroutine(HeartFlashEffect(heartImages[currentHealth]));
                if (currentHealth <= 0)
                {
                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                }
                else
                {
                    RestoreFullSanity();
                }
            }
        }

        private IEnumerator HeartFlashEffect(Image targetHeart)
        {
            _isFlashing = true;

            // The heart keeps the damaged sprite after flashing. Only enabled toggles, every 0.15
            // s until t reaches 2, and then it is forced back on.
            targetHeart.sprite = ui2Damaged;

            float flashTime = 2f; 
            for (float t = 0; t < flashTime; t += 0.15f)
            {
                targetHeart.enabled = !targetHeart.enabled;
                yield return new WaitForSeconds(0.15f);
            }

            targetHeart.enabled = true;

            _isFlashing = false;
        }
    }
}
