/*
 * A collectible checked by distance: when the player is within interactionDistance and presses the
 * interact key, it notifies the tutorial and destroys itself.
 */
using UnityEngine;

public class KeyItem : MonoBehaviour
{
    public float interactionDistance = 1.2f;
    public KeyCode interactKey = KeyCode.E;

    private Transform player;

    void Start()
    {
        // The player is found once, through its PlayerMovement; if none exists, Update returns
        // early and the item cannot be collected.
        PlayerMovement movement = FindFirstObjectByType<PlayerMovement>();
        if (movement != null)
        {
            player = movement.transform;
        }
    }

    void Update()
    {
        if (player == null) return;

        // Example: with the default 1.2, a player 1.0 unit away can collect it, and one 1.5 units
        // away cannot.
        float dist = Vector2.Distance(transform.position, player.position);

        if (dist <= interactionDistance && Input.GetKeyDown(interactKey))
        {
            TutorialController.Instance.NotifyKeysCollected();
            Destroy(gameObject);
        }
    }
}
