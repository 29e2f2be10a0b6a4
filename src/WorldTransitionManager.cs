using UnityEngine;
using System.Collections;

public class WorldTransitionManager : MonoBehaviour
{
    [Header("Настройки вспышки")]
    public CanvasGroup flashCanvasGroup;
    /// <summary>
    /// Alpha change per second; at 3, each half of the flash takes about a third of a second.
    /// </summary>
    public float flashSpeed = 3f;
    
    [Header("Миры (Родительские объекты)")]
    public GameObject normalWorld;
    public GameObject imaginationWorld;

    [Header("Ссылка на Монстра (НОВОЕ)")]
    [Tooltip("Перетащи сюда Father_Monster из Иерархии")]
    public MonsterAI monsterAI; // Ссылка на скрипт монстра

    /// <summary>
    /// True while the imagination world is shown; it is toggled once per transition, while the
    /// overlay is fully raised.
    /// </summary>
    private bool isImaginationActive = false;
    private bool isTransitioning = false;

    void Start()
    {
        if (flashCanvasGroup != null) flashCanvasGroup.alpha = 0f;
        if (normalWorld != null) normalWorld.SetActive(true);
        if (imaginationWorld != null) imaginationWorld.SetActive(false);
    }

    void Update()
    {
        // Use 'I' to toggle worlds
        if (Input.GetKeyDown(KeyCode.I) && !isTransitioning)
        {
            StartCoroutine(TransitionRoutine());
        }
    }

    IEnumerator TransitionRoutine()
    {
        isTransitioning = true;

        // 1. Затемнение экрана
        while (flashCanvasGroup.alpha < 1f)
        {
            flashCanvasGroup.alpha += flashSpeed * Time.deltaTime;
            yield return null;
        }

        // 2. Переключаем миры
        isImaginationActive = !isImaginationActive;

        // The two roots always get opposite active states, so exactly one world is shown when both
        // are assigned.
        if (normalWorld != null) normalWorld.SetActive(!isImaginationActive);
        
        if (imaginationWorld != null)
        {
            imaginationWorld.SetActive(isImaginationActive);
        }

        // 3. Управляем монстром
        if (monsterAI != null)
        {
            if (isImaginationActive)
            {
                // Если зашли в Лаву
                monsterAI.EnterLavaWorld();
            }
            else
            {
                // Если вышли из Лавы
                monsterAI.ExitLavaWorld();
            }
        }

        // Небольшая пауза для эффекта
        yield return new WaitForSeconds(0.1f);

        // 4. Просветление экрана
        while (flashCanvasGroup.alpha > 0f)
        {
            flashCanvasGroup.alpha -= flashSpeed * Time.deltaTime;
            yield return null;
        }

        isTransitioning = false;
    }

    // --- ПУБЛИЧНЫЕ ФУНКЦИИ ДЛЯ ПЕРЕКЛЮЧЕНИЯ ---
    public void ForceExitLava()
    {
        // Starts a transition only while in the imagination world, so this call can only return to
        // the normal world, never enter the other one.
        if (isImaginationActive && !isTransitioning)
        {
            StartCoroutine(TransitionRoutine());
        }
    }
}
