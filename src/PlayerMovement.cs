using UnityEngine;

/// <summary>
/// Walks the player with the arrow keys or WASD through its Rigidbody2D; x is left/right, y is the
/// depth of the floor. Disabled, it moves nothing.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class PlayerMovement : MonoBehaviour
{
    [Header("Движение")]
    public float speed = 1.5f;

    [Header("Анимация")]
    public Animator animator;

    private Rigidbody2D rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        Vector2 input = Vector2.zero;

        if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) input.x -= 1f;
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) input.x += 1f;
        if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) input.y -= 1f;
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) input.y += 1f;

        rb.linearVelocity = input.normalized * speed;

        if (animator != null)
        {
            animator.SetFloat("Speed", input.magnitude > 0f ? 1f : 0f);

            // LastX keeps the last horizontal facing, so standing still keeps looking the same way.
            if (input.x != 0f) animator.SetFloat("LastX", input.x > 0f ? 1f : -1f);
        }
    }

    void OnDisable()
    {
        if (rb != null) rb.linearVelocity = Vector2.zero;
    }
}
