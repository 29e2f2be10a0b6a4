/*
 * Zooms an orthographic camera in, and pans it part of the way toward the player, when the
 * player's feet drop below a floor baseline; otherwise it eases back to its starting size and
 * position. Start records the starting position and resets the size. Each Update then computes a
 * target size and position and moves toward both with a frame-rate-scaled Lerp.
 */
using UnityEngine;

public class CameraDepthZoom : MonoBehaviour
{
    [Header("Ссылки")]
    [Tooltip("Перетащи сюда объект Player_Root (ноги девочки)")]
    public Transform playerRoot;
    private Camera cam;
    private Vector3 defaultPosition;

    [Header("Настройки Зума")]
    [Tooltip("Y-координата пола (Baseline). Ниже этой линии камера начнет наезжать.")]
    public float baselineY = 0.157f;
    [Tooltip("Стандартный размер камеры (исходное положение).")]
    public float defaultOrthoSize = 1.38662f;
    [Tooltip("Максимальное приближение. Чем меньше цифра, тем крупнее будет девочка.")]
    public float maxZoomInSize = 1.2f;
    [Tooltip("Как сильно камера приближается за каждый метр шага вниз.")]
    public float zoomIntensity = 0.5f;
    [Tooltip("Насколько плавно камера едет (чтобы не было резких рывков).")]
    public float smoothSpeed = 5f;

    [Header("Смещение Позиции")]
    [Tooltip("Насколько камера 'тянется' за игроком при зуме (0 = стоит на месте, 1 = точно на игроке)")]
    [Range(0f, 1f)]
    public float panToPlayer = 0.5f;

    void Start()
    {
        cam = GetComponent<Camera>();

        // Сбрасываем камеру в исходный размер
        if (cam != null && cam.orthographic)
        {
            cam.orthographicSize = defaultOrthoSize;
        }
        // The rest point is captured once here, so every pan is measured from where the camera sat
        // at Start.
        defaultPosition = transform.position;
    }

    void Update()
    {
        // Perspective cameras and a missing player or camera skip the whole update, leaving the
        // camera untouched.
        if (playerRoot == null || cam == null || !cam.orthographic) return;

        float playerY = playerRoot.position.y;
        float targetSize = defaultOrthoSize;
        Vector3 targetPosition = defaultPosition;

        if (playerY < baselineY)
        {
            float depth = baselineY - playerY;
            // Worked example with the defaults: a player at y = -0.143 is 0.3 below the 0.157
            // baseline, so the size becomes 1.38662 - 0.3 * 0.5 = 1.23662.
            targetSize = defaultOrthoSize - depth * zoomIntensity;
            // The clamp expects maxZoomInSize to be below defaultOrthoSize.
            targetSize = Mathf.Clamp(targetSize, maxZoomInSize, defaultOrthoSize);

            // Continuing the example, progress is (1.38662 - 1.23662) / (1.38662 - 1.2) ≈ 0.80, so
            // with panToPlayer 0.5 the camera targets about 40% of the way to the focus point.
            float zoomProgress = Mathf.InverseLerp(defaultOrthoSize, maxZoomInSize, targetSize);
            // The focus point sits 0.5 units above the player's root and keeps the camera's own
            // depth.
            Vector3 playerFocus = new Vector3(playerRoot.position.x, playerRoot.position.y + 0.5f, defaultPosition.z);
            targetPosition = Vector3.Lerp(defaultPosition, playerFocus, zoomProgress * panToPlayer);
        }

        // This moves a fixed fraction of the remaining gap each frame, for example about 0.083 at
        // 60 fps with speed 5, so motion slows as it nears the target. Lerp clamps factors above
        // 1, so very long frames snap straight to the target.
        cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, targetSize, Time.deltaTime * smoothSpeed);
        transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * smoothSpeed);
    }
}
