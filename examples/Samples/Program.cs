using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The TextMeshPro samples' screen, doing the user's part. It reads one step a line from standard input:
///   type 12a3-4567890              each character typed into an input field with TMP_PhoneNumberValidator
///   pick DropdownWithPlaceholder 2 the option the user chooses in that dropdown
///   click Button                   the button's On Click, which calls DropdownSample.OnButtonClick
/// </summary>
public static class Program
{
    private static readonly TMP_PhoneNumberValidator validator = new TMP_PhoneNumberValidator();
    private static string field = "";
    private static int caret;

    public static void Main()
    {
        EngineHost.AddScene("Samples", Build);
        EngineHost.LoadScene("Samples");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2)
                continue;

            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "type":
                    // The field hands each character to its custom validator, which edits the text and caret itself.
                    foreach (char ch in words[1])
                    {
                        bool taken = validator.Validate(ref field, ref caret, ch) != '\0';
                        Console.WriteLine("  '" + ch + "' " + (taken ? "taken" : "refused") + ": " + field);
                    }
                    break;
                case "pick":
                    TMP_Dropdown dropdown = GameObject.Find(words[1])?.GetComponent<TMP_Dropdown>();
                    if (dropdown != null)
                        dropdown.value = int.Parse(words[2]);
                    else
                        Console.WriteLine("no dropdown " + words[1]);
                    break;
                case "click":
                    Button button = GameObject.Find(words[1])?.GetComponent<Button>();
                    if (button != null)
                        button.onClick.Invoke();
                    else
                        Console.WriteLine("no button " + words[1]);
                    Console.WriteLine("  Text: " + GameObject.Find("Text").GetComponent<TextMeshProUGUI>().text.Replace("\n", " / "));
                    break;
            }
        }
    }

    /// <summary>The sample's objects, with the inspector values its screen gives them.</summary>
    private static void Build()
    {
        DropdownSample sample = new GameObject("DropdownSample").AddComponent<DropdownSample>();
        TMP_Dropdown withPlaceholder = new GameObject("DropdownWithPlaceholder").AddComponent<TMP_Dropdown>();
        withPlaceholder.value = -1;
        Inspector(sample, "text", new GameObject("Text").AddComponent<TextMeshProUGUI>());
        Inspector(sample, "dropdownWithoutPlaceholder", new GameObject("Dropdown").AddComponent<TMP_Dropdown>());
        Inspector(sample, "dropdownWithPlaceholder", withPlaceholder);
        new GameObject("Button").AddComponent<Button>().onClick.AddListener(sample.OnButtonClick);
    }

    private static void Inspector(DropdownSample sample, string name, object value)
    {
        typeof(DropdownSample).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sample, value);
    }
}
