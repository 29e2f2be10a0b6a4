// Stand-in for the Unity engine's UI, events and TextMeshPro: values only, nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public Vector4 margin;
        public int maxVisibleCharacters = 99999;
        public TMP_TextInfo textInfo = new TMP_TextInfo();

        /// <summary>The text with its rich-text tags such as &lt;color=#FFFFFF&gt; taken out.</summary>
        public string GetParsedText()
        {
            return Regex.Replace(text ?? "", "<[^<>]+>", "");
        }

        /// <summary>
        /// This only sets characterCount from the tag-stripped text. TextMeshPro rebuilds the mesh
        /// and fills textInfo for each character.
        /// </summary>
        public void ForceMeshUpdate()
        {
            textInfo.characterCount = GetParsedText().Length;
        }
    }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }

    public abstract class TMP_InputValidator
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
