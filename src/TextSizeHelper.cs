/*
 * Wraps text to the configured font, scale and line width through TextBoundsHelper.
 * TruncateTextToOneLine keeps only the part of the wrapped result before its first line break.
 */
using UnityEngine;

public class TextSizeHelper : MonoBehaviour {
    public Font Font;
    public float LineWidth;
    public Vector3 Scale;

    public string GetTextInBounds(string text, int maxLines = -1)
    {
        return TextBoundsHelper.GetTextInBounds(Font, Scale, 1f, text, LineWidth, maxLines, false);
    }
    
    public string TruncateTextToOneLine(string text)
    {
        string strOut = TextBoundsHelper.GetTextInBounds(Font, Scale, 1f, text, LineWidth, -1, false);
        int indexOfEndOfLine = strOut.IndexOf("\n");
        
        if (indexOfEndOfLine == -1)
            return strOut;

        // For example, a wrapped result of "ab\ncd" returns "ab"; text that fits on one line is
        // returned whole.
        return strOut.Substring(0, indexOfEndOfLine);
    }
}
