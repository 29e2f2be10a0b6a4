/*
 * Runs a typed dialogue cutscene. After a click or a delay, it shows each sentence with its
 * matching name, colors and optional portrait, revealing the characters one by one. Space or a
 * left click either finishes the current line at once or advances to the next. After the last
 * line, the alarm fades out and the next scene loads. index, isTyping and typingCoroutine are
 * shared between the typing coroutine and the input handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class IntroCutscene : MonoBehaviour
{
    [Header("UI Элементы")]
    public GameObject dialogueBox;
    public TextMeshProUGUI textDisplay;
    public Image fader;
    public Image portraitImage;

    [Header("Настройки текста")]
    [TextArea(3, 10)]
    public string[] sentences;
    public string[] characterNames;
    public Color[] nameColors;
    public Color[] textColors;    // Цвета текста по каждому предложению
    public Sprite[] portraits;
    public float typingSpeed = 0.04f;

    [Header("Настройки динамического отступа")]
    public float marginLeftWithPortrait = 200f;
    public float marginLeftNoPortrait = 20f;

    [Header("Звук и Переход")]
    public AudioSource alarmSource;
    public string nextSceneName = "Corridor";

    [Header("Старт катсцены")]
    [Tooltip("Если включено, первая фраза появится только после клика. Если выключено — через задержку.")]
    public bool startByClick = true;
    public float startDelay = 1.5f;

    /// <summary>
    /// Position in sentences; the name, color and portrait arrays are read at the same index.
    /// </summary>
    private int index;
    private bool isTyping = false;
    private bool hasStarted = false;
    private Coroutine typingCoroutine;

    void Start()
    {
        fader.gameObject.SetActive(true);
        dialogueBox.SetActive(false);
        textDisplay.text = "";

        // Without click start, the first line appears after startDelay seconds. Clicks before that
        // do nothing, since hasStarted and isTyping are both false.
        if (!startByClick)
        {
            Invoke(nameof(StartDialogue), startDelay);
        }
    }

    void StartDialogue()
    {
        if (hasStarted)
            return;

        hasStarted = true;
        dialogueBox.SetActive(true);
        typingCoroutine = StartCoroutine(TypeSentence());
    }

    string ColorToHex(Color color)
    {
        // ToHtmlStringRGB drops alpha and gives six hex digits for a TextMeshPro color tag; pure
        // red becomes #FF0000.
        return "#" + ColorUtility.ToHtmlStringRGB(color);
    }

    IEnumerator TypeSentence()
    {
        isTyping = true;

        if (portraits.Length > index && portraits[index] != null)
        {
            portraitImage.gameObject.SetActive(true);
            portraitImage.sprite = portraits[index];
            // Only the left margin changes, to make room for the portrait; the other three margins
            // are kept.
            textDisplay.margin = new Vector4(marginLeftWithPortrait, textDisplay.margin.y, textDisplay.margin.z, textDisplay.margin.w);
        }
        else
        {
            portraitImage.gameObject.SetActive(false);
            textDisplay.margin = new Vector4(marginLeftNoPortrait, textDisplay.margin.y, textDisplay.margin.z, textDisplay.margin.w);
        }

        // Missing color entries fall back to white.
        string hexName = nameColors.Length > index ? ColorToHex(nameColors[index]) : "#FFFFFF";
        string hexText = textColors.Length > index ? ColorToHex(textColors[index]) : "#FFFFFF";

        textDisplay.text = $"<color={hexName}>{characterNames[index]}</color>: <color={hexText}>{sentences[index]}</color>";

        textDisplay.maxVisibleCharacters = 0;
        // The mesh is rebuilt now so that textInfo counts the parsed characters, without the color
        // tags, before revealing starts.
        textDisplay.ForceMeshUpdate();
        int totalVisibleCharacters = textDisplay.textInfo.characterCount;

        // Runs count+1 steps, from none shown to all shown; 10 characters at 0.04 s take about
        // 0.44 s.
        for (int i = 0; i <= totalVisibleCharacters; i++)
        {
            textDisplay.maxVisibleCharacters = i;
            yield return new WaitForSeconds(typingSpeed);
        }

        isTyping = false;
        typingCoroutine = null;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            // The starting click returns here so it does not also skip or advance the first line.
            if (!hasStarted && startByClick)
            {
                StartDialogue();
                return;
            }

            if (isTyping)
            {
                FinishSentenceInstantly();
            }
            else if (hasStarted)
            {
                NextSentence();
            }
        }
    }

    void FinishSentenceInstantly()
    {
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
            typingCoroutine = null;
        }

        // A large cap that shows the whole sentence for any line under 9999 characters.
        textDisplay.maxVisibleCharacters = 9999;
        isTyping = false;
    }

    public void NextSentence()
    {
        if (index < sentences.Length - 1)
        {
            index++;
            typingCoroutine = StartCoroutine(TypeSentence());
        }
        else if (dialogueBox.activeSelf)
        {
            // LoadNextScene hides the box, so a click during the fade starts no second one.
            StartCoroutine(LoadNextScene());
        }
    }

    IEnumerator LoadNextScene()
    {
        dialogueBox.SetActive(false);

        float startVolume = alarmSource.volume;
        while (alarmSource.volume > 0)
        {
            // Volume drops by the starting volume per second, so the fade lasts about one second
            // whatever the start value. For example, 0.8 with 0.02 s frames loses 0.016 per frame.
            alarmSource.volume -= startVolume * Time.deltaTime;
            yield return null;
        }

        SceneManager.LoadScene(nextSceneName);
    }
}
