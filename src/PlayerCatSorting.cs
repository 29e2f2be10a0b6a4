/*
 * Each frame, after movement has run, orders the player and cat sprites by vertical position so
 * the one higher up draws behind. Start fills in missing references: the player root by tag, and
 * each renderer from its transform. LateUpdate does nothing until all four references are present.
 * It runs after Update, so it sees positions already changed this frame.
 */
using UnityEngine;

public class PlayerCatSorting : MonoBehaviour
{
    [Header("References")]
    public Transform playerRoot;
    public SpriteRenderer playerRenderer;

    public Transform catTransform;
    public SpriteRenderer catRenderer;

    [Header("Sorting Orders")]
    public int playerFrontOrder = 490;
    public int playerBackOrder = 486;

    public int catFrontOrder = 490;
    public int catBackOrder = 486;

    [Header("Y Check")]
    public float yOffset = 0.05f;

    void Start()
    {
        if (playerRoot == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");

            if (player != null)
            {
                playerRoot = player.transform;
            }
        }

        if (playerRenderer == null && playerRoot != null)
        {
            playerRenderer = playerRoot.GetComponentInChildren<SpriteRenderer>();
        }

        if (catRenderer == null && catTransform != null)
        {
            catRenderer = catTransform.GetComponent<SpriteRenderer>();
        }
    }

    void LateUpdate()
    {
        if (playerRoot == null)
        {
            return;
        }

        if (playerRenderer == null)
        {
            return;
        }

        if (catTransform == null)
        {
            return;
        }

        if (catRenderer == null)
        {
            return;
        }

        // The player goes behind only when more than yOffset above the cat. For example, with the
        // cat at y 1.00: a player at 1.06 gets 486 and the cat 490, while a player at 1.03 gets
        // 490 and the cat 486.
        if (playerRoot.position.y > catTransform.position.y + yOffset)
        {
            catRenderer.sortingOrder = catFrontOrder;
            playerRenderer.sortingOrder = playerBackOrder;
        }
        else
        {
            playerRenderer.sortingOrder = playerFrontOrder;
            catRenderer.sortingOrder = catBackOrder;
        }
    }
}
