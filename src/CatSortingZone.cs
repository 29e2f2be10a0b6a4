/*
 * Swaps the draw order of the player and cat sprites while a Player-tagged collider is inside this
 * object's 2D trigger. Entering pushes the player behind the cat, and leaving restores the normal
 * orders. Start looks up any renderer that was left unassigned: the player's by tag, the cat's by
 * object name. Either lookup can leave its field null, and the setters then skip that renderer.
 */
using UnityEngine;

public class CatSortingZone : MonoBehaviour
{
    [Header("Renderers")]
    public SpriteRenderer playerRenderer;
    public SpriteRenderer catRenderer;

    [Header("Sorting Orders")]
    public int playerBehindCatOrder = 486;
    public int catInFrontOrder = 488;
    public int playerNormalOrder = 488;
    public int catNormalOrder = 486;

    private bool playerInside;

    void Start()
    {
        if (playerRenderer == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");

            if (player != null)
            {
                playerRenderer = player.GetComponentInChildren<SpriteRenderer>();
            }
        }

        if (catRenderer == null)
        {
            GameObject cat = GameObject.Find("Cat");

            if (cat != null)
            {
                catRenderer = cat.GetComponent<SpriteRenderer>();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        playerInside = true;
        SetPlayerBehindCat();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        playerInside = false;
        SetNormalSorting();
    }

    void SetPlayerBehindCat()
    {
        if (playerRenderer != null)
        {
            playerRenderer.sortingOrder = playerBehindCatOrder;
        }

        if (catRenderer != null)
        {
            catRenderer.sortingOrder = catInFrontOrder;
        }
    }

    void SetNormalSorting()
    {
        if (playerRenderer != null)
        {
            playerRenderer.sortingOrder = playerNormalOrder;
        }

        if (catRenderer != null)
        {
            catRenderer.sortingOrder = catNormalOrder;
        }
    }
}
