using UnityEngine;

public class CabinetTrigger : MonoBehaviour
{
    // Переменная, чтобы запомнить, находится ли игрок сейчас на шкафу
    private bool playerIsOnTop = false;

    void Update()
    {
        // Если игрок на шкафу И нажал клавишу 'I'
        if (playerIsOnTop == true && Input.GetKeyDown(KeyCode.I))
        {
            // Fires on every press while on top; whether repeats matter is left to
            // ImaginationManager.
            ImaginationManager.Instance.ActivateLavaWorld();
        }
    }

    // Срабатывает, когда игрок встает на триггерный слой шкафа
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            playerIsOnTop = true;
        }
    }

    // Срабатывает, когда игрок слезает со шкафа
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            playerIsOnTop = false;
        }
    }
}
