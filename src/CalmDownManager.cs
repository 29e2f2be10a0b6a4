/*
 * Runs a timed typing mini-game. StartMiniGame lays out the letters of targetWord on an arc inside
 * the container, and Update counts the timer down and checks key presses in order. currentIndex
 * marks the next letter to type and indexes both targetWord and spawnedLetters, which SpawnLetters
 * fills in the same order. The game ends in WinMiniGame once every letter is typed, or in
 * FailMiniGame when the timer reaches zero. Both clear the letters, hide the timer and call
 * FinishCalmingDown on LivingRoomIntro. Only a win restores sanity, and only a loss takes a life.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class CalmDownManager : MonoBehaviour
{
    public static CalmDownManager Instance;

    [Header("Настройки слова и таймера")]
    public string targetWord = "SAFE";
    public float timeLimit = 5f; // Сколько секунд на ввод всех букв

     [Header("Расположение букв")]
    public float circleRadius = 120f;     // Расстояние от центра до букв
    public float arcSpread = 140f;         // Угол разворота дуги

    [Header("UI элементы")]
    public GameObject letterPrefab;       // Сюда перетащим префаб буквы
    public Transform container;           // Сюда перетащим контейнер на Canvas
    public TMPro.TextMeshProUGUI timerText; // Текст таймера на экране

    public bool isActive = false;

    private int currentIndex = 0;
    private float currentTimer;
    private List<GameObject> spawnedLetters = new List<GameObject>();

    void Awake() { Instance = this; }

    // Вызывается, когда Маша упала в панику
    public void StartMiniGame()
    {
        // Resetting the index and the timer lets the same component start again after a win or a
        // loss.
        isActive = true;
        currentIndex = 0;
        currentTimer = timeLimit;

        if (timerText != null) timerText.gameObject.SetActive(true);

        SpawnLetters();
        Debug.Log("<color=cyan>Мини-игра началась! У тебя есть " + timeLimit + " секунд.</color>");
    }

    void SpawnLetters()
    {
        // Очищаем контейнер
        foreach (Transform child in container) Destroy(child.gameObject);
        // Destroy is deferred to the end of the frame, so the loop above can walk the container
        // while marking its children. The list is emptied so indexes start again at zero.
        spawnedLetters.Clear();

        /*
        Буквы идут по дуге вокруг Мэри.
        */

        int wordLength = targetWord.Length;

        for (int i = 0; i < wordLength; i++)
        {
            GameObject newLetter = Instantiate(letterPrefab, container);
            newLetter.transform.localScale = Vector3.one;

            TextMeshProUGUI textComp = newLetter.GetComponent<TextMeshProUGUI>();

            if (textComp != null)
            {
                textComp.text = targetWord[i].ToString();
            }

            /*
            Начальный угол для первой буквы.

            90 градусов = вверх.
            */

            float angleDeg = 90f;

            if (wordLength > 1)
            {
                /*
                Делаем так, чтобы первая буква была выше,
                а последняя буква была ниже.
                */

                float firstAngle = 90f + arcSpread / 2f;
                // Letters are spread evenly and symmetrically about 90 degrees. With arcSpread 140
                // and four letters the step is about 46.7, giving 160, 113.3, 66.7 and 20 degrees,
                // so with circleRadius 120 the word runs from near (-112.8, 41.0) over the top to
                // near (112.8, 41.0). A single letter keeps 90 and sits straight above the center.
                float angleStep = arcSpread / (wordLength - 1);

                angleDeg = firstAngle - i * angleStep;
            }

            float angleRad = angleDeg * Mathf.Deg2Rad;

            float x = Mathf.Cos(angleRad) * circleRadius;
            float y = Mathf.Sin(angleRad) * circleRadius;

            newLetter.transform.localPosition = new Vector3(
                x,
                y,
                0f
            );

            spawnedLetters.Add(newLetter);
        }
    }

    void Update()
    {
        if (!isActive) return;

        // Обновляем таймер
        currentTimer -= Time.deltaTime;
        if (timerText != null)
        {
            // Rounds up, so 4.2 seconds left shows as 5, and 0 appears only on the frame the time
            // runs out.
            timerText.text = Mathf.CeilToInt(currentTimer).ToString();
        }

        // Если время вышло — проигрыш
        if (currentTimer <= 0)
        {
            // The timer is checked before input, so a key pressed on the frame the time runs out
            // does not count.
            FailMiniGame();
            return;
        }

        // Проверка ввода
        if (Input.anyKeyDown)
        {
            char requiredChar = targetWord[currentIndex];
            // The letter is parsed case-insensitively as a KeyCode name, so 'S' maps to KeyCode.S,
            // and a character with no such name is never accepted. Presses of any other key are
            // ignored without penalty.
            if (System.Enum.TryParse(requiredChar.ToString(), true, out KeyCode targetKey))
            {
                if (Input.GetKeyDown(targetKey))
                {
                    // Закрашиваем текущую букву
                    PanicLetter pl = spawnedLetters[currentIndex].GetComponent<PanicLetter>();
                    if (pl != null) pl.SetSolved();

                    currentIndex++;
                    // Reaching the word length ends the game here. WinMiniGame clears isActive, so
                    // currentIndex is never used past the end on later frames.
                    if (currentIndex >= targetWord.Length) WinMiniGame();
                }
            }
        }
    }

    void WinMiniGame()
    {
        isActive = false;
        foreach (var letter in spawnedLetters) Destroy(letter);
        if (timerText != null) timerText.gameObject.SetActive(false);
        Debug.Log("<color=green>Успех! Рассудок восстановлен.</color>");
        
        // --- Восстановление рассудка в шкале ---
        if (LivingRoom.PlayerStatsUI.Instance != null)
        {
            LivingRoom.PlayerStatsUI.Instance.RestoreFullSanity();
        }

        // --- Возвращаем отсчет продолжения Интро ---
        if (LivingRoomIntro.Instance != null)
        {
            LivingRoomIntro.Instance.FinishCalmingDown();
        }
        // ---------------------------------------------------------
    }

    void FailMiniGame()
    {
        isActive = false;
        foreach (var letter in spawnedLetters) Destroy(letter);
        if (timerText != null) timerText.gameObject.SetActive(false);
        
        Debug.Log("<color=red>Не успел! Минус жизнь.</color>");
        
        // --- Отнимаем жизнь ---
        if (LivingRoom.PlayerStatsUI.Instance != null)
        {
            LivingRoom.PlayerStatsUI.Instance.LoseLife();
        }

        // --- Возвращаем отсчет продолжения Интро (даже если проиграли, чтобы игра не заморозилась) ---
        if (LivingRoomIntro.Instance != null)
        {
            LivingRoomIntro.Instance.FinishCalmingDown();
        }
        // --------------------------------------------------------------------------------------------------------------
    }
}
