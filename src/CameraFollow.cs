using UnityEngine;

/// <summary>
/// Follows the player on X only, inside [minX, maxX], at a fixed height.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    [Header("Настройки слежения")]
    public Transform player;

    [Header("Ограничения по X")]
    public float minX = -100f; // Крайняя точка, где камера замирает
    public float maxX = -5f;   // Крайний правый кадр

    [Header("Фиксированный Y")]
    public float fixedY = 0.157f; // Камера всегда будет смотреть на уровне этой высоты

    /// <summary>
    /// LateUpdate runs after the player has moved this frame, so the camera does not lag one frame
    /// behind.
    /// </summary>
    private void LateUpdate()
    {
        if (player != null)
        {
            // Получаем текущую позицию камеры (чтобы не сбивать Z)
            Vector3 currentPos = transform.position;

            // Считаем целевой X игрока, но строго блокируем его в пределах minX и maxX
            float targetX = Mathf.Clamp(player.position.x, minX, maxX);

            // Устанавливаем финальную позицию: 
            // X — идет за игроком (с ограничениями)
            // Y — жестко фиксирован (чтобы горизонт не гулял)
            // Z — не трогаем
            transform.position = new Vector3(targetX, fixedY, currentPos.z);
        }
    }
}
