/*
 * Shows one line in a cloud with a typewriter reveal. Space or a click first completes the text;
 * the next press hides the cloud and calls TutorialController's ShowFinalBearMessage.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class GrandmaPopup : MonoBehaviour
{
    public static GrandmaPopup Instance;
    public GameObject cloudObject; // Твой объект GrandmaPopup
    public TextMeshProUGUI textDisplay; // Сам текст
    private bool isTyping;

    void Awake() { Instance = this; }
    void Start() { cloudObject.SetActive(false); }

    public void ShowCloud(string text)
    {
        cloudObject.SetActive(true);
        StartCoroutine(TypeLine(text));
    }

    IEnumerator TypeLine(string text)
    {
        isTyping = true;
        textDisplay.text = text;
        textDisplay.maxVisibleCharacters = 0;
        textDisplay.ForceMeshUpdate();

        // characterCount is read again on each step; the reveal goes from 0 through the full count
        // at a fixed 0.04 s per step.
        for (int i = 0; i <= textDisplay.textInfo.characterCount; i++)
        {
            textDisplay.maxVisibleCharacters = i;
            yield return new WaitForSeconds(0.04f);
        }
        isTyping = false;
    }

    void Update()
    {
        if (cloudObject.activeSelf && (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0)))
        {
            if (isTyping)
            {
                // StopAllCoroutines stops every coroutine on this behaviour, not only the typing
                // one.
                StopAllCoroutines();
                textDisplay.maxVisibleCharacters = 9999;
                isTyping = false;
            }
            else
            {
                cloudObject.SetActive(false);
                TutorialController.Instance.ShowFinalBearMessage();
            }
        }
    }
}
