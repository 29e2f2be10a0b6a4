/*
 * Plays a meow sound, or logs a message when no AudioSource is set, each time the player presses
 * the interact key inside this object's 2D trigger after the bedroom intro has finished.
 */
using UnityEngine;

public class BedroomCatInteraction : MonoBehaviour
{
    [Header("Input")]
    public KeyCode interactKey = KeyCode.E;

    [Header("Audio")]
    public AudioSource meowAudio;

    /// <summary>
    /// Set and cleared only by trigger callbacks for colliders tagged Player.
    /// </summary>
    private bool playerInside = false;

    private void Update()
    {
        if (!BedroomSceneState.IntroFinished)
            return;

        if (!playerInside)
            return;

        if (Input.GetKeyDown(interactKey))
        {
            if (meowAudio != null)
            {
                meowAudio.Play();
            }
            else
            {
                Debug.Log("Cat meow!");
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        playerInside = true;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        playerInside = false;
    }
}
