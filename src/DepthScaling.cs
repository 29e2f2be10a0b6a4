/*
 * Scales the player's sprite child by how far this object's Y lies from a baseline. Below the
 * baseline the sprite grows by growIntensity per unit, and above it the sprite shrinks by
 * shrinkIntensity per unit. The multiplier is clamped to a min/max range and applied to baseScale.
 * The sign of the current X scale is kept so the facing direction survives.
 */
using UnityEngine;

public class DepthScaling : MonoBehaviour
{
    [Header("Ссылки")]
    [Tooltip("Ссылка на дочерний объект со спрайтом (Player_Sprite)")]
    public Transform playerSpriteTransform;

    [Header("Настройки Масштаба")]
    public Vector3 baseScale = new Vector3(3.561541f, 6.677889f, 6.677889f);

    [Tooltip("Как сильно спрайт УВЕЛИЧИВАЕТСЯ, когда идет ВНИЗ к камере")]
    public float growIntensity = 0.1f;

    [Tooltip("Как сильно спрайт УМЕНЬШАЕТСЯ, когда идет ВВЕРХ к стене")]
    public float shrinkIntensity = 0.05f;

    [Header("Динамическая Глубина")]
    [Tooltip("Y-координата пола, на которой спрайт будет ровно 100% размера (baseScale)")]
    public float baselineY = 0f;

    [Header("Ограничители (чтобы не сломалось)")]
    [Tooltip("Минимальный размер (например, 0.7 = 70% от стандарта)")]
    public float minMultiplier = 0.7f;
    [Tooltip("Максимальный размер (например, 1.4 = 140% от стандарта)")]
    public float maxMultiplier = 1.4f;

    void Start()
    {
        if (playerSpriteTransform == null)
        {
            // When no sprite transform is assigned, the first SpriteRenderer found among this
            // object's children is used. If none is found, Update does nothing.
            SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
            if (sr != null) playerSpriteTransform = sr.transform;
        }
    }

    void Update()
    {
        if (playerSpriteTransform == null) return;

        // Depth is read from this object's position, not from the sprite child's.
        float currentY = transform.position.y;
        float depthOffset = baselineY - currentY;
        float multiplier = 1f;

        if (depthOffset > 0f)
        {
            // Example: with baselineY 0, a y of -2 gives an offset of 2, so the multiplier is 1 +
            // 2 * 0.1 = 1.2.
            multiplier += depthOffset * growIntensity;
        }
        else if (depthOffset < 0f)
        {
            // Example: a y of 3 gives an offset of -3, so the multiplier is 1 - 3 * 0.05 = 0.85.
            // Above about y = 6 the 0.7 floor takes over.
            multiplier += depthOffset * shrinkIntensity;
        }

        multiplier = Mathf.Clamp(multiplier, minMultiplier, maxMultiplier);

        Vector3 newScale = baseScale * multiplier;

        // Сохраняем направление взгляда (отражение по X)
        if (playerSpriteTransform.localScale.x < 0f)
        {
            // The whole scale is rewritten every frame, so this copies the sign the x scale had
            // before the write and keeps a mirrored sprite mirrored.
            newScale.x = -Mathf.Abs(newScale.x);
        }
        else
        {
            newScale.x = Mathf.Abs(newScale.x);
        }

        playerSpriteTransform.localScale = newScale;
    }
}
