/*
 * When a Player-tagged collider is inside the trigger and the interaction key is pressed, freezes
 * the player through DialogueManager, fades a full-screen Image to opaque and loads nextSceneName
 * by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class DoorExit : MonoBehaviour
{
    [Header("Настройки перехода")]
    public string nextSceneName = "LivingRoom";
    public KeyCode interactionKey = KeyCode.F;
    public float fadeSpeed = 1.5f;

    [Header("UI Ссылки")]
    public Image fader;
    private bool canExit = false;

    void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player")) {
            canExit = true;
        }
    }

    void OnTriggerExit2D(Collider2D other) {
        if (other.CompareTag("Player")) {
            canExit = false;
        }
    }

    void Update() {
        if (canExit && Input.GetKeyDown(interactionKey)) {
            // Cleared so a second press during the fade does not start another LeaveScene.
            canExit = false;
            StartCoroutine(LeaveScene());
        }
    }

    IEnumerator LeaveScene() {
        if (DialogueManager.Instance != null) {
            // Without a DialogueManager instance the player keeps control during the fade.
            DialogueManager.Instance.SetPlayerControl(false);
        }

        if (fader != null) {
            fader.gameObject.SetActive(true);
            Color tempColor = fader.color;
            float alpha = 0f;

            // Example: at fadeSpeed 1.5 the alpha reaches 1 after about 0.67 s; Clamp01 keeps the
            // colour alpha at 1 on the overshooting last frame.
            while (alpha < 1f) {
                alpha += Time.deltaTime * fadeSpeed;
                tempColor.a = Mathf.Clamp01(alpha);
                fader.color = tempColor;
                yield return null;
            }
        }

        // Also reached with no fader, in which case the scene loads immediately without a fade.
        SceneManager.LoadScene(nextSceneName);
    }
}
