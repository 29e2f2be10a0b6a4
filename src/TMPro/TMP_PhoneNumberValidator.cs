/*
 * Formats digits typed into a TMP input field in the form (555) 123-4567. Non-digits return '\0'.
 * For a digit, the loop visits indexes 0 through the current text length, and only the case equal
 * to that length appends the digit with any bracket, space or dash. For lengths 0 to 13, the last
 * case visited leaves pos at the new text length.
 */
using UnityEngine;

namespace TMPro
{

    [System.Serializable]
	public class TMP_PhoneNumberValidator : TMP_InputValidator
	{
		public override char Validate(ref string text, ref int pos, char ch)
		{
            Debug.Log("Trying to validate...");
            if (ch < '0' || ch > '9') return '\0';

			int length = text.Length;

			for (int i = 0; i < length + 1; i++)
			{
				switch (i)
				{
					case 0:
                        if (i == length) { text = "(" + ch; }
						pos = 2;
						break;
					case 1:
						if (i == length) { text += ch; }
						pos = 2;
						break;
					case 2:
						if (i == length) { text += ch; }
						pos = 3;
						break;
					case 3:
						// For example, "(55" plus '5' becomes "(555) ", with pos 6 just past the
						// space.
						if (i == length) { text += ch + ") "; }
						pos = 6;
						break;
					case 4:
						if (i == length) { text += ") " + ch; }
						pos = 7;
						break;
                    case 5:
						if (i == length) { text += " " + ch; }
						pos = 7;
						break;
					case 6:
						if (i == length) { text += ch; }
						pos = 7;
						break;
					case 7:
						if (i == length) { text += ch; }
						pos = 8;
						break;
					case 8:
						if (i == length) { text += ch + "-"; }
						pos = 10;
						break;
					case 9:
						if (i == length) { text += "-" + ch; }
						pos = 11;
						break;
                    case 10:
						if (i == length) { text += ch; }
						pos = 11;
						break;
					case 11:
						if (i == length) { text += ch; }
						pos = 12;
						break;
					case 12:
						if (i == length) { text += ch; }
						pos = 13;
						break;
					// Case 13 completes the 14-character form. At length 14 or more, no case
					// appends, pos ends at 14 and ch is still returned.
					case 13:
						if (i == length) { text += ch; }
						pos = 14;
						break;
				}
			}
			return ch;
		}
	}
}
