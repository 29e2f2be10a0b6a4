using UnityEngine;
using TMPro;

/// <summary>
/// One letter of the calm-down word; CalmDownManager marks it solved when it is typed.
/// </summary>
public class PanicLetter : MonoBehaviour
{
    [Header("Цвет")]
    public Color solvedColor = new Color(0.3f, 1f, 0.3f);

    public void SetSolved()
    {
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        if (text != null) text.color = solvedColor;
    }
}
