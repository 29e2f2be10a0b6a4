using UnityEngine;

/// <summary>
/// A fake jump for the side view: Space lifts only the sprite child, while the root keeps its floor
/// line (the depth). Landing over a platform (a trigger tagged "Platform") keeps the sprite up on it;
/// walking off the platform brings the player back down.
/// </summary>
public class PlayerFakeJump : MonoBehaviour
{
    [Header("Спрайт")]
    [Tooltip("Дочерний объект со спрайтом (Player_Sprite). Поднимается только он.")]
    public Transform spriteTransform;

    [Header("Прыжок")]
    public float jumpSpeed = 3f;
    public float gravity = 9f;

    [Header("Платформы")]
    [Tooltip("Высота спрайта, когда игрок стоит на платформе (комод, стол, шкаф).")]
    public float platformHeight = 0.35f;

    public bool isGrounded = true;

    private float height;
    private float verticalSpeed;
    private float spriteBaseY;
    private int platformsBelow;
    private bool onPlatform;

    void Start()
    {
        if (spriteTransform != null) spriteBaseY = spriteTransform.localPosition.y;
    }

    void Update()
    {
        if (isGrounded && Input.GetKeyDown(KeyCode.Space))
        {
            isGrounded = false;
            onPlatform = false;
            verticalSpeed = jumpSpeed;
        }
        else if (onPlatform && platformsBelow == 0)
        {
            // Walked off the edge: fall from the platform height.
            isGrounded = false;
            onPlatform = false;
            verticalSpeed = 0f;
        }

        if (!isGrounded)
        {
            float heightBefore = height;
            verticalSpeed -= gravity * Time.deltaTime;
            height += verticalSpeed * Time.deltaTime;

            // A platform only catches a player coming down onto it from above.
            float floor = platformsBelow > 0 && heightBefore >= platformHeight ? platformHeight : 0f;
            if (verticalSpeed <= 0f && height <= floor)
            {
                height = floor;
                verticalSpeed = 0f;
                isGrounded = true;
                onPlatform = floor > 0f;
            }
        }

        if (spriteTransform != null)
        {
            Vector3 local = spriteTransform.localPosition;
            spriteTransform.localPosition = new Vector3(local.x, spriteBaseY + height, local.z);
        }
    }

    public bool IsActuallyOnPlatform()
    {
        return isGrounded && onPlatform;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Platform")) platformsBelow++;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Platform")) platformsBelow--;
    }
}
