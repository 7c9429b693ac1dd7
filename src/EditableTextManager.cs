/*
 * Keeps one editable text buffer and a cursor index for a single registered object at a time, fed
 * by KeyboardManager through OnKeyDown and OnSpecialKeyDown. Line breaks are stored as the two
 * chars "\r\n", and edits and cursor moves step over both together. Typed characters and new lines
 * are kept only while TxtSizeHelper reports the text within MaxLines lines. OnStartEdit must run
 * before the getters return anything; GetFormattedString adds a blinking cursor for display.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class EditableTextManager : MonoBehaviour
{
    public KeyboardInputManager KeyboardManager;
    public TextSizeHelper TxtSizeHelper;

    public float BlinkTime;
    public int MaxLines;
    public float LineHeight;

    private GameObject registeredObj;

    /// <summary>
    /// '|' is the cursor glyph GetFormattedString inserts; this list goes to the cursor-position
    /// lookup in OnStartEdit.
    /// </summary>
    private static readonly List<char> charsToExclude = new List<char>() { '|' };

    private StringBuilder text;
    /// <summary>
    /// Index into text where the next character goes: 0 is before the first char, text.Length after
    /// the last.
    /// </summary>
    private int cursorPos;

    /// <summary>
    /// Scratch buffer reused by OnKeyDown to try an insertion before committing it.
    /// </summary>
    StringBuilder temp;

    private void Awake()
    {
        text = new StringBuilder(1024);
        temp = new StringBuilder(1024);
    }

    private string GetCursor()
    {
        // Alternates every BlinkTime seconds: with BlinkTime 0.5, t = 1.2 gives 2.4 % 2 = 0.4, so
        // "|"; t = 1.6 gives 1.2, so a space, which keeps the string length the same in both
        // phases.
        if (Time.realtimeSinceStartup / BlinkTime % 2 < 1)
            return "|";
        else
            return " ";
    }

    public bool IsEditing()
    {
        return registeredObj != null;
    }

    public string GetFormattedString()
    {
        if (registeredObj == null)
            return string.Empty;

        StringBuilder formattedText = new StringBuilder(text.ToString());

        // The cursor is drawn only while the keyboard manager holds this object; it goes into the
        // copy, so text is untouched.
        if (KeyboardManager.IsRegistered(registeredObj))
        {
            if (cursorPos > formattedText.Length)
                cursorPos = formattedText.Length;    //this should never be needed...

            formattedText.Insert(cursorPos, GetCursor());
        }

        return formattedText.ToString();
    }

    public string GetString()
    {
        if (registeredObj == null)
            return string.Empty;

        return text.ToString();
    }

    public void OnKeyDown()
    {
        if (KeyboardManager.LastKey == '\b')    // backspace
        {
            if (cursorPos > 0)
            {
                text = text.Remove(--cursorPos, 1);

                //we need to see if we removed a newline which is actually two chars
                if (cursorPos > 0 && cursorPos <= text.Length)
                {
                    // For example "ab\r\n" with cursor 4: removing index 3 leaves cursor 3 just
                    // after '\r', which is removed too, ending at 2.
                    if (text[cursorPos - 1] == '\r')
                        text = text.Remove(--cursorPos, 1);
                }
            }
        }
        else if (KeyboardManager.LastKey == '\r' || KeyboardManager.LastKey == '\n')  // enter
        {
            // A single-line field treats Enter as finishing the edit instead of adding a line.
            if (MaxLines == 1)
                StopEdit();
            else if (TxtSizeHelper.GetTextInBounds(text.ToString(), -1).GetLines() < MaxLines)
            {
                // Added only while the measured text has fewer than MaxLines lines; the cursor
                // moves past both chars.
                text.Insert(cursorPos, "\r\n");
                cursorPos += 2;
            }
        }
        else
        {
            // The candidate is built in temp so text stays as it was if the new char would push
            // the text past MaxLines.
            temp.Length = 0;
            temp.Append(text);
            temp.Insert(cursorPos, KeyboardManager.LastKey);

            string truncatedText = TxtSizeHelper.GetTextInBounds(temp.ToString(), -1);

            if (truncatedText.GetLines() <= MaxLines)
            {
                text.Length = 0;
                text.Append(temp);

                cursorPos++;
            }
        }
    }


	/// <summary>
	/// Returns the index of the nearest line break before the cursor, ahead of its '\r', or 0. The column is not kept.
	/// </summary>
	private int GetCursorToPreviousLine(StringBuilder text)
	{	
		for(int it = cursorPos-1; it >= 0; it--)
		{
			if(text[it] == '\n')
				return (it > 0 && text[it-1] == '\r') ? it-1 : it;
		}
		
		return 0;
	}
	
	private int GetCursorToNextLine(StringBuilder text)
	{
		// Starts one past the cursor and returns the index after the first '\n', the start of the
		// next line, or text.Length; "ab\r\ncd" with cursor 0 gives 4. The column is not kept.
		for(int it = cursorPos+1; it < text.Length-1; it++)
		{
			if(text[it] == '\n')
				return it+1;
		}
		
		return text.Length;
	}
    public void OnSpecialKeyDown()
    {
        switch (KeyboardManager.LastSpecialKey)
        {
            case KeyCode.LeftArrow:
                if (cursorPos > 0)
                {
                    cursorPos--;

                    //we need to see if we removed a newline which is actually two chars
                    if (cursorPos > 0)
                    {
                        // Landing on either half of a line break steps once more: in "ab\r\ncd",
                        // moving left from 4 lands on 3 ('\n') and ends at 2, after 'b'.
                        if (text[cursorPos] == '\r' || text[cursorPos] == '\n')
                            cursorPos--;
                    }
                }

                break;
            case KeyCode.RightArrow:
                if (cursorPos < text.Length)
                {
                    cursorPos++;

                    if (cursorPos < text.Length)
                    {
                        // Stepping onto the '\n' of a pair skips it, so from 2 in "ab\r\ncd" the
                        // cursor ends at 4, the start of "cd".
                        if (text[cursorPos] == '\n')
                            cursorPos++;
                    }
                }

                break;
            case KeyCode.UpArrow:
                cursorPos = GetCursorToPreviousLine(text);
                break;
            case KeyCode.DownArrow:
                cursorPos = GetCursorToNextLine(text);
                break;
            case KeyCode.Delete:
                if (cursorPos < text.Length)
                {
                    text = text.Remove(cursorPos, 1);

                    if (cursorPos < text.Length)
                    {
                        // Deleting a '\r' also deletes the '\n' now under the cursor, so a line
                        // break goes as one unit.
                        if (text[cursorPos] == '\n')
                            text = text.Remove(cursorPos, 1);
                    }
                }

                break;
        }

    }

    public void OnStartEdit(GameObject obj, TextMesh textMesh)
    {
        // Switching to another object first releases the old one's keyboard registration; editing
        // the same object again keeps its registration and only moves the cursor.
        if (registeredObj != null && registeredObj != obj)
        {
            KeyboardManager.Unregister(registeredObj);
            registeredObj = null;
        }

        if (registeredObj == null)
        {
            KeyboardManager.Register(obj);
        }

        registeredObj = obj;

        // An empty buffer puts the cursor at 0; otherwise it is looked up from the mouse position
        // against the mesh's displayed text.
        cursorPos = (text.Length == 0)?0:TextBoundsHelper.GetTextCursorPosition(textMesh, textMesh.text, Singleton<ColliderManager>.Instance.MousePosition, LineHeight, charsToExclude);
    }

    public void StopEdit()
    {
        // Does nothing when no object is registered, so repeated calls are fine.
        if (registeredObj == null)
            return;

        KeyboardManager.Unregister(registeredObj);
        registeredObj = null;
    }
	
	/// <summary>
	/// Clears the text to empty.
	/// </summary>
	public void ClearText()
	{
        text.Length = 0;
	}	
		
	    /// <summary>
    /// Clears the text and replaces it with a string
    /// </summary>
    /// <param name="defaultText">The string to be the default</param>
    public void ClearText(string defaultText)
    {
        text.Length = 0;
        text.Append(defaultText);
    }
}
