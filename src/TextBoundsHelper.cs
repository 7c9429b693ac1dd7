using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Linq;

public class TextBoundsHelper : MonoBehaviour {

	/// <summary>
	/// Returns 0 when the mesh or its renderer is missing. Renderer bounds are a world-axis box, so
	/// any rotation would widen or narrow x.
	/// </summary>
	public static float GetTextMeshWidth (TextMesh textMesh) {

		if (textMesh == null)
			return 0;

		Renderer renderer = textMesh.GetComponent<Renderer>();

		// bounds reflect local rotation, so temporarily revert rotation
		if (renderer != null) {
			Quaternion q = renderer.transform.rotation;
			// Rotation is restored before returning, so callers see no change to the transform.
			renderer.transform.rotation = Quaternion.identity;

			float width = textMesh.GetComponent<Renderer> ().bounds.size.x;

			// unrevert rotation
			renderer.transform.rotation = q;
			return width;
		}

		return 0;

	}

	public static string UndoMultilineTransform (string text) {
		if (text == null)
			return text;

		// remove the line breaks that are made for transforms if expolding got interrupted without removing line breaks
		text = text.Replace (" \n", " ");
		return text;
	}

	public static string GetTextInBounds (TextMesh textMesh, string text, float maxWidth) {
		return GetTextInBounds (textMesh, text, maxWidth, -1, false);
	}

	public static string GetTextInBounds (TextMesh textMesh, string text, float maxWidth, int maxLines) {
		return GetTextInBounds (textMesh, text, maxWidth, maxLines, false);
	}

	public static string GetTextInBounds (TextMesh textMesh, string text, float maxWidth, int maxLines, bool addElipses) {
		return GetTextInBounds (textMesh.font, textMesh.transform.lossyScale, textMesh.characterSize, text, maxWidth, maxLines, addElipses);
	}

	/// <summary>
	/// Each glyph's width is advance * characterSize * scale.x * 0.1, e.g. 20 * 1 * 0.5 * 0.1 =
	/// 1.0. A negative maxLines wraps with no line limit. Breaks are inserted as '\n' into a copy
	/// of text.
	/// </summary>
	public static string GetTextInBounds (Font font, Vector3 scale, float characterSize, string text, float maxWidth, int maxLines, bool addElipses) {
		
		StringBuilder textBuilder = new StringBuilder (text);

		float currentWidth = 0;

		float currentTrailingWidth = 0;
		int currentTrailingStart = -1;

		CharacterInfo info;
		int currentLineCounter = 1;
		int trailingCharCount = 0;

		bool isTag = false;
		bool applyInsideTagRule = true;

		// check if tags can actually be applied
		if (applyInsideTagRule) {
			List<int> tagOpenings = text.IndexOfAll ('<');
			List<int> tagClosings = text.IndexOfAll ('>');
			if (tagOpenings.Count != tagClosings.Count || tagOpenings.Count == 0) {
				applyInsideTagRule = false;
			} else {
				for (int i = 0; i < tagOpenings.Count - 1; ++i) {
					if (tagClosings [i] < tagOpenings [i] || tagClosings [i] > tagOpenings [i + 1]) {
						applyInsideTagRule = false;
						break;
					}
				}
				if (tagClosings [tagClosings.Count - 1] < tagOpenings [tagClosings.Count - 1]) {
					applyInsideTagRule = false;
				}
			}
		}

		for (int j = 0; j < textBuilder.Length; ++j) {
			
			// lines full - cut off
			if (currentLineCounter > maxLines && maxLines > 0) {

				// need 3 characters to insert elipses
				if (addElipses) {
					// Room for the ellipsis is three '.' advances. Characters are walked back
					// until that fits and the kept character is not a space.
					float charSpace = 0;
					if (font.GetCharacterInfo ('.', out info)) {
						charSpace = info.advance * 3 * characterSize * scale.x * 0.1f;
					}
					float charDiff = currentWidth + charSpace - maxWidth;

					if (charDiff > 0) {
						for (int i = j; i > 0; --i) {
							if (font.GetCharacterInfo (textBuilder [i], out info)) {
								charDiff -= info.advance * characterSize * scale.x * 0.1f;
							}
							if (charDiff <= 0 && textBuilder [i] != ' ') {
								break;
							}
							j--;
						}
					}

					textBuilder.Insert (j + 1, "...");
					// make shure were outside the line
					j += 3;
				}
				var originalString = textBuilder.ToString ().Substring (0, j);
				return originalString;
			}

			// carriage return - add to line counter, reset width
			if (textBuilder [j] == '\n') {
				currentLineCounter++;
				currentTrailingStart = -1;
				currentTrailingWidth = currentWidth = 0;
			} else {

				// scheck if in a TMPro tag
				if (applyInsideTagRule) {
					if (textBuilder [j] == '<') {
						isTag = true;
						continue;
					} else if (textBuilder [j] == '>') {
						isTag = false;
						continue;
					} else if (isTag) {
						continue;
					}
				}

				// Glyphs missing from the font add no width. '\r' is skipped without a warning.
				if (font.GetCharacterInfo (textBuilder [j], out info)) {
					float width = info.advance * characterSize * scale.x * 0.1f;
					currentWidth += width;
					// Width measured after the last space; it becomes the new line's width if the
					// break moves there.
					if (currentTrailingStart >= 0) {
						currentTrailingWidth += width;
					}
					trailingCharCount++;
				} else if (textBuilder [j] != '\r') {
					// unsupported character in font texture
					Debug.LogWarning ("Can't find character " + textBuilder [j] + " in font texture!");
				}
				// space char?
				if (textBuilder [j] == ' ') {
					currentTrailingStart = j;
					currentTrailingWidth = 0;
				}

				// width overstepped?
				if (currentWidth > maxWidth * 1.000001) {
					currentLineCounter++;

					if (currentLineCounter <= maxLines || maxLines < 0) {
						// create breakline at last space
						if (currentTrailingStart > -1) {
							currentWidth = currentTrailingWidth;
							currentTrailingWidth = 0;
							trailingCharCount = j - currentTrailingStart;
							// The break goes right after the space; j++ keeps j on the same
							// character, now one place later.
							textBuilder.Insert (currentTrailingStart + 1, '\n');
							j++;
						} 
						// create breakline in word
						else {
							// With no space on the line, characters are walked back until the line
							// plus one '-' advance fits.
							if (j > 0) {
								float charSpace = 0;
								if (font.GetCharacterInfo ('-', out info)) {
									charSpace = info.advance * characterSize * scale.x * 0.1f;
								}
								float charDiff = currentWidth + charSpace - maxWidth;

								if (charDiff > 0) {
									for (int i = j; i > 0; --i) {
										if (font.GetCharacterInfo (textBuilder [i], out info)) {
											charDiff -= info.advance * characterSize * scale.x * 0.1f;
										}
										trailingCharCount--;
										if (charDiff <= 0) {
											break;
										}
										j--;
									}
								}
							}

							// If at most one character would remain on the line, the width cannot
							// hold text, and the text wrapped so far is returned.
							if (trailingCharCount <= 1) {
								Debug.LogWarning ("Width to small. Aborting...");
								return textBuilder.ToString ();
							}

							// make shore were outside the line
							j++;
							textBuilder.Insert (j, '\n');
							currentWidth = 0;
							trailingCharCount = 0;
						}
						currentTrailingStart = -1;
					}
				}
			}
		}
		return textBuilder.ToString ();
	}

	/// <summary>
	/// Returns the widest line and a height where every line uses the tallest glyph in the whole
	/// text. For example, glyph height 0.5, 3 lines and lineSpacing 1 give 1.5 + 1.0 = 2.5.
	/// </summary>
	public static Vector2 GetTextBounds (TextMesh textMesh, string text) {
		Font font = textMesh.font;
		Vector3 scale = textMesh.transform.lossyScale;

		// check if tags can actually be applied
		bool applyInsideTagRule = true;
		List<int> tagOpenings = text.IndexOfAll ('<');
		List<int> tagClosings = text.IndexOfAll ('>');
		if (tagOpenings.Count != tagClosings.Count || tagOpenings.Count == 0) {
			applyInsideTagRule = false;
		} else {
			for (int i = 0; i < tagOpenings.Count - 1; ++i) {
				if (tagClosings [i] < tagOpenings [i] || tagClosings [i] > tagOpenings [i + 1]) {
					applyInsideTagRule = false;
					break;
				}
			}
			if (tagClosings [tagClosings.Count - 1] < tagOpenings [tagClosings.Count - 1]) {
				applyInsideTagRule = false;
			}
		}

		CharacterInfo info;
		bool isTag = false;
		int lineNumber = 1;
		float maxWidth = 0;
		float maxHeight = 0;
		float currentWidth = 0;
		int length = 0;
		for (int i = 0; i < text.Length; ++i) {
			if (text [i] == '\n') {
				if (currentWidth > maxWidth) {
					maxWidth = currentWidth;
				}
				currentWidth = 0;
				lineNumber++;
				continue;
			} else {
				if (applyInsideTagRule) {
					if (text [i] == '<') {
						isTag = true;
						continue;
					} else if (text [i] == '>') {
						isTag = false;
						continue;
					} else if (isTag) {
						continue;
					}
				}
			}
			if (font.GetCharacterInfo (text [i], out info)) {
				float width = info.advance * textMesh.characterSize * scale.x * 0.1f;
				currentWidth += width;
				float height = Mathf.Abs (info.maxY - info.minY) * textMesh.characterSize * scale.y * 0.1f;
				if (height > maxHeight) {
					maxHeight = height;
				}
				length++;
			} else if (text [i] != '\r') {
				// unsupported character in font texture
				Debug.LogWarning ("Can't find character " + text [i] + " in font texture!");
			}
		}
		if (currentWidth > maxWidth) {
			maxWidth = currentWidth;
		}

		// adding line spacing which is not multiplied
		return new Vector2 (maxWidth, maxHeight * lineNumber + maxHeight * textMesh.lineSpacing * (lineNumber - 1));
	}

	public static int GetTextCursorPosition (TextMesh textMesh, string text, Vector2 absPos, float lineHeight, List<char> toExclude) {
		Font font = textMesh.font;
		Vector3 scale = textMesh.transform.lossyScale;

		// check if local position is possible
		Vector3 tempScale = textMesh.transform.localScale;
		// With local scale at one, the local point stays in world units, matching glyph widths
		// that already include lossyScale.
		textMesh.transform.localScale = Vector3.one;
		Vector2 localPos = textMesh.transform.InverseTransformPoint (absPos);
		// y is flipped so it grows downward through the lines.
		localPos.y = -localPos.y;
		textMesh.transform.localScale = tempScale;

		// check if tags are used correctly
		bool applyInsideTagRule = true;
		List<int> tagOpenings = text.IndexOfAll ('<');
		List<int> tagClosings = text.IndexOfAll ('>');
		if (tagOpenings.Count != tagClosings.Count || tagOpenings.Count == 0) {
			applyInsideTagRule = false;
		} else {
			for (int i = 0; i < tagOpenings.Count - 1; ++i) {
				if (tagClosings [i] < tagOpenings [i] || tagClosings [i] > tagOpenings [i + 1]) {
					applyInsideTagRule = false;
					break;
				}
			}
			if (tagClosings [tagClosings.Count - 1] < tagOpenings [tagClosings.Count - 1]) {
				applyInsideTagRule = false;
			}
		}

		CharacterInfo info;
		bool isTag = false;
		float currentWidth = 0;

		// add lineheight as offset
		float currentHeight = (lineHeight) * 0.3f;

		int ignoredCharsCount = 0;
		int length = 0;

		for (int i = 0; i < text.Length; ++i) {
			// Excluded characters add neither width nor index.
			if (toExclude.Contains (text [i])) {
				continue;
			}
			if (text [i] == '\n') {
				// A lone '\n' is not counted in the index; one at the start or after a '\r' is.
				if (i == 0 || text [i - 1] == '\r') {
					length++;
				}
				ignoredCharsCount++;
				// check if caretPos lays in this line
				// when caretPosY is negative, it is above the text - need to decrement index
				if (localPos.y < currentHeight) {
					if (textMesh.alignment == TextAlignment.Center) {
						// Centered text starts half the line width right of center and moves left
						// glyph by glyph. It returns the first glyph whose left edge is left of
						// the point.
						float currentWidthCenter = currentWidth * 0.5f;

						// cutting off "\n" or "\r" before processing the line
						for (; length >= 0 && (text [length] == '\n' || text [length] == '\r'); length--)
							;

						// now stepping single line backwards, left to right
						for (; length >= 0 && text [length] != '\n'; length--) {
							if (font.GetCharacterInfo (text [length], out info)) {
								float width = info.advance * textMesh.characterSize * scale.x * 0.1f;
								currentWidthCenter -= width;
								// if abs position lays in this char
								if (localPos.x > currentWidthCenter) {
									return length;
								}
							}
						}
						return (length + 1);
					}
					// is negativ, either undo range or carriage return is counted, previous iteration was maybe a letter - so abs text was higher
					return (length - 1);
				} else {
					// shift height - reset width
					currentHeight += lineHeight;
					currentWidth = 0;
				}
			} else {
				if (applyInsideTagRule) {
					if (text [i] == '<') {
						isTag = true;
						continue;
					} else if (text [i] == '>') {
						isTag = false;
						continue;
					} else if (isTag) {
						continue;
					}
				}
				if (font.GetCharacterInfo (text [i], out info)) {
					float width = info.advance * textMesh.characterSize * scale.x * 0.1f;
					currentWidth += width;
					// x Pos is inside text bound
					if (textMesh.alignment == TextAlignment.Left && localPos.x < currentWidth && localPos.y < currentHeight) {
						return length;
					}
				} else if (text [i] != '\r') {
					// unsupported character in font texture
					Debug.LogWarning ("Can't find character " + text [i] + " in font texture!");
				}
				length++;
			}
		}

		// A point below every line is matched against the last line.
		if (textMesh.alignment == TextAlignment.Center) {
			// start from text end
			length = text.Length - 1;
			float currentWidthCenter = currentWidth * 0.5f;

			// cutting off "\n" or "\r" before processing the line
			for (; length >= 0 && (text [length] == '\n' || text [length] == '\r'); length--)
				;

			// now stepping single line backwards, left to right
			for (; length >= 0 && text [length] != '\n'; length--) {
				if (font.GetCharacterInfo (text [length], out info)) {
					float width = info.advance * textMesh.characterSize * scale.x * 0.1f;
					currentWidthCenter -= width;
					// if abs position lays in this char
					if (localPos.x > currentWidthCenter) {
						return length;
					}
				}
			}
			return (length + 1);
		}

		// out of bounds - not exactly end of string, cause neglecting carriage returns
		return length;
	}
}
