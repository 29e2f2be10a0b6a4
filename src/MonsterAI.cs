using UnityEngine;

/// <summary>
/// The father-monster: calm where it stands in the normal world, hostile in the lava world, where it
/// goes after the player along X, eased by smoothSpeed.
/// </summary>
public class MonsterAI : MonoBehaviour
{
    [Header("Погоня")]
    public float smoothSpeed = 2f;

    private bool isHostile = false;
    private Transform player;

    public void EnterLavaWorld()
    {
        isHostile = true;
    }

    public void ExitLavaWorld()
    {
        isHostile = false;
    }

    void Update()
    {
        if (!isHostile) return;

        if (player == null)
        {
            GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
            if (playerObject != null) player = playerObject.transform;
        }

        if (player == null) return;

        Vector3 pos = transform.position;
        pos.x = Mathf.Lerp(pos.x, player.position.x, smoothSpeed * Time.deltaTime);
        transform.position = pos;
    }
}
